using System.Collections.Generic;

namespace qualenia.cardsystem {
    // A stack of input modes whose changes play as animations.
    public class InputModeManagerV2 {
        readonly Stack<IQualeniaInputMode> mModes = new Stack<IQualeniaInputMode>();

        // leaves the current mode and enters the new one
        public IQualeniaAnim Push(IQualeniaInputMode mode) {
            var steps = new List<IQualeniaAnim>();
            if (mModes.Count > 0) {
                steps.Add(mModes.Peek().Deactivate());
                steps.Add(mModes.Peek().OnExit());
            }
            mModes.Push(mode);
            steps.Add(mode.OnEnter());
            steps.Add(mode.Activate());
            return steps.Sequential();
        }
    }
}
