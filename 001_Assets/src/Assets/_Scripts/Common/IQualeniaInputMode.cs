namespace qualenia.cardsystem {
    // An input mode as animations: what turns it on and off, and what plays on entering and leaving it.
    public interface IQualeniaInputMode {
        IQualeniaAnim Activate();
        IQualeniaAnim Deactivate();
        IQualeniaAnim OnEnter();
        IQualeniaAnim OnExit();
    }
}
