/*
 * Opens a context menu over a chosen card by pushing an input mode onto the card system. When that
 * mode starts, it takes input, schedules a delayed tint of every other card, pins the menu to the
 * card's screen position and optionally schedules a delayed preview image. It then fills in the
 * label text. The disposable it returns ends the mode through Deactivate, which also cancels both
 * delayed routines. The action methods act on the card stored by the last Show.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CardMenuInput : QualeniaInputMode
{
    public GameObject menu;
    public Camera cam;
    public GameObject target;

    public GameCardUiImage uiImage;
    public float delayTime;
    public CanvasGroupFadeScript fadeScript;
    public ZoomCardHandler zoomHandler;

    /// <summary>
    /// Handles to the two delayed routines, kept so that Deactivate can cancel them if the menu
    /// closes before delayTime elapses.
    /// </summary>
    private CancellableCoroutine mShowRoutine;
    private CancellableCoroutine mFadeCardsRoutine;

    public Color fadeColor;
    
    public TextSetter text;
    public string textPrefix;

    public virtual void Setup(GameObject tgt)
    {
        var cs = CardScript.GetScript (tgt);
        var card = cs.card;
        
        text.SetText(string.Format("{0}\n{1}", textPrefix, card.def.DisplayName));
    }

    public void Show(GameObject tgt)
    {
        AppUi.Instance.cardSystem.PushInputMode(() =>
        {
            // Disposing the returned disposable is what ends this mode, because it calls
            // Deactivate.
            Activate(AppUi.Instance.cardSystem, go => "NullInputAssignment");

            // The set of cards is captured now, so cards added after the menu opens are not
            // tinted.
            var otherCards = AppUi.Instance.cardSystem.AllGameObjects.Where(go => go != tgt).ToList();

            mFadeCardsRoutine = CancellableCoroutine.Start(mFadeCardsRoutine, this, otherCards, fadeCards);
            
            target = tgt;

            // Viewport coordinates run from 0 to 1 across the camera view, so setting both anchors
            // to the same point pins the menu to the card: a card in the centre of the view gives
            // anchors of (0.5, 0.5).
            Vector3 pos = cam.WorldToViewportPoint(target.gameObject.transform.position);
            RectTransform menuTransform = menu.GetComponent<RectTransform>();
            menuTransform.anchorMin = new Vector2 (pos.x, pos.y);
            menuTransform.anchorMax = new Vector2 (pos.x, pos.y);
            
            // The preview is cleared and hidden at once and only appears once DelayShow has
            // waited; fadeScript is used without a null check, so it must be set whenever uiImage
            // is.
            if (uiImage != null)
            {
                fadeScript.SetClear();
                uiImage.Hide();
                uiImage.gameObject.SetActive (false);
                mShowRoutine = CancellableCoroutine.Start(mShowRoutine, this, tgt, DelayShow);
            }

            Setup(tgt);

            return new EmptyDisposable (() => { Deactivate(); });
        }, "CardMenuInput");
    }

    public override void Deactivate ()
    {
        base.Deactivate();

        mFadeCardsRoutine = CancellableCoroutine.Cancel(mFadeCardsRoutine);
        mShowRoutine = CancellableCoroutine.Cancel(mShowRoutine);
    }

    /// <summary>
    /// After delayTime, unless cancelled, each card with a CardScript gets fadeColor; objects
    /// without one are skipped.
    /// </summary>
    public IEnumerator fadeCards(CancellableCoroutine r, List<GameObject> toDark)
    {
        yield return new WaitForSeconds(delayTime);

        if (r.IsCancelled) { yield break; }

        foreach (var g in toDark)
        {
            var cs = CardScript.GetScript(g);

            if (cs != null)
            {
                cs.SetMaterialColor(fadeColor);
            }
        }
    }

    /// <summary>
    /// Chooses the portrait layout passed to GameCardUiImage.Show; here it is always 0.
    /// </summary>
    protected virtual int GetShowIndex (GameObject tgt)
    {
        return 0;
    }

    public IEnumerator DelayShow(CancellableCoroutine r, GameObject tgt)
    {
        yield return new WaitForSeconds(delayTime);

        // On cancel the preview stays hidden and the fade is not started.
        if (r.IsCancelled)
        {
            uiImage.gameObject.SetActive (false);
            uiImage.Hide();
            yield break;
        }

        uiImage.gameObject.SetActive (true);
        uiImage.Show(tgt, GetShowIndex (tgt));
        fadeScript.FadeToWhite();
    }

    /// <summary>
    /// These act on the card from the most recent Show; target is null before any Show.
    /// </summary>
    public void AttackTarget ()
    {
        AppUiCardActions.Instance.AttackCard (target);
    }

    public void AcquireTarget ()
    {
        AppUiCardActions.Instance.AcquireCard (target);
    }

    public void PlayTarget ()
    {
        AppUiCardActions.Instance.DragToPlay (target);
    }

    public void ZoomTarget()
    {
        zoomHandler.ZoomCard (target);
    }
}
