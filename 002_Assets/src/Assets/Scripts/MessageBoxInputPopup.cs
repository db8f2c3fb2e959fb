/*
 * InitUI fills the title and button texts, records the anchor and shows the popup. A click goes
 * only to the handler fields callers attach, which are independent of InitUI and can be set before
 * or after it. The description label is left as the caller set it.
 */
using System;
using qualenia.Functional;
using TMPro;
using UnityEngine;

// A question with a yes button and an optional no button; its buttons call YesClick and NoClick.
public class MessageBoxInputPopup : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionLabel;
    public TextMeshProUGUI buttonYesText;
    public TextMeshProUGUI buttonNoText;
    public GameObject noButton;
    public MessageBoxInputPopupAnchor anchor;

    public EventHandler onYesClick;
    public EventHandler onNoClick;

    public void InitUI(string title, string yes, Option<string> no, MessageBoxInputPopupAnchor popupAnchor = MessageBoxInputPopupAnchor.CenterAnchor)
    {
        titleText.text = title;
        buttonYesText.text = yes;
        // The no button shows only when the option holds a value; its text is set only then, so a
        // hidden button keeps its previous label.
        noButton.SetActive(no.IsSome);
        no.MatchAction(s => buttonNoText.text = s);
        anchor = popupAnchor;
        gameObject.SetActive(true);
    }

    public void SetAnchor(MessageBoxInputPopupAnchor popupAnchor)
    {
        anchor = popupAnchor;
    }

    public void YesClick()
    {
        // With no handler attached, a click does nothing.
        if (onYesClick != null)
            onYesClick(this, EventArgs.Empty);
    }

    public void NoClick()
    {
        if (onNoClick != null)
            onNoClick(this, EventArgs.Empty);
    }
}
