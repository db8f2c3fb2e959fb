/*
 * An input mode built from four animations given when it is made. Activate, Deactivate, OnEnter
 * and OnExit each return the same stored instance on every call, so InputModeManagerV2.Push
 * sequences exactly those objects.
 */
namespace qualenia.cardsystem {
    public class SimpleInputMode : IQualeniaInputMode {
        readonly IQualeniaAnim mActivate;
        readonly IQualeniaAnim mDeactivate;
        readonly IQualeniaAnim mOnEnter;
        readonly IQualeniaAnim mOnExit;

        public SimpleInputMode(IQualeniaAnim activate, IQualeniaAnim deactivate, IQualeniaAnim onEnter, IQualeniaAnim onExit) {
            mActivate = activate;
            mDeactivate = deactivate;
            mOnEnter = onEnter;
            mOnExit = onExit;
        }

        public IQualeniaAnim Activate() { return mActivate; }
        public IQualeniaAnim Deactivate() { return mDeactivate; }
        public IQualeniaAnim OnEnter() { return mOnEnter; }
        public IQualeniaAnim OnExit() { return mOnExit; }
    }
}
