/*
 * A modal popup input mode with a yes button and an optional no button. Setup fills in the popup
 * and stores the handlers. A click plays a sound, pops this input mode and then runs the matching
 * handler.
 */
using System;
using com.belvaro;
using UnityEngine;
using qualenia.Functional;

public class MessageBoxInputMode : QualeniaInputMode
{
    public MessageBoxInputPopup popup;

    private Action YesHandler;
    /// <summary>
    /// Starts as a no-op so NoClicked can run even if no handler was ever given.
    /// </summary>
    private Action NoHandler = () => { };

    public void Setup(string title, string yes, string no, Action yesHandler, Action noHandler, MessageBoxInputPopupAnchor anchor = MessageBoxInputPopupAnchor.CenterAnchor)
    {
        popup.InitUI(title, yes, Option.Some(no), anchor);
        YesHandler = yesHandler;
        NoHandler  = noHandler;
    }

    /// <summary>
    /// Shows a No button but resets its action to a no-op.
    /// </summary>
    public void Setup(string title, string yes, string no, Action yesHandler, MessageBoxInputPopupAnchor anchor = MessageBoxInputPopupAnchor.CenterAnchor)
    {
        popup.InitUI(title, yes, Option.Some(no), anchor);
        YesHandler = yesHandler;
        NoHandler = () => { };
    }
    
    /// <summary>
    /// Passes None, so the popup gets no No text, and NoHandler keeps whatever the previous Setup
    /// stored.
    /// </summary>
    public void Setup(string title, string yes, Action yesHandler, MessageBoxInputPopupAnchor anchor = MessageBoxInputPopupAnchor.CenterAnchor)
    {
        popup.InitUI(title, yes, Option<string>.None, anchor);
        YesHandler = yesHandler;
    }

    public void YesClicked()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);

        PopInputMode();
            //need to do this before calling event handler
        YesHandler();
    }

    public void NoClicked()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);

        PopInputMode();
            //need to do this before calling event handler
        NoHandler();
    }
}
