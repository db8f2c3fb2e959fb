/*
 * Runs a "discard N cards" prompt without changing any collection in place. Refresh takes the
 * current selected and discarded sets, activates the input mode with a per-card state evaluator,
 * updates the label and OK button, and rebuilds the three closures behind SelectCard, DiscardCard
 * and Done. Every change goes through cardSystem.RefreshInputMode with a new Refresh call that
 * carries the new sets. Initialize starts with both sets empty. onOk receives the discarded cards
 * together with the selected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DiscardCardInputMode : MonoBehaviour
{
    public QualeniaInputMode inputMode;
    public AnchorScript anchor;
    public Text descriptionText;
    public Text okText;
    public GameObject okButton;
    public QualeniaBaseScroller discardScroller;

    Action<GameObject> mSelectCardAction;
    Action<GameObject> mDiscardCardAction;
    Action mOkAction;

    /// <summary>
    /// Works on a copy: src is never changed, only the first equal item is removed, and if the item
    /// is absent the copy comes back whole.
    /// </summary>
    private static IEnumerable<T> without<T>(IEnumerable<T> src, T toremove)
    {
        var res = new List<T>(src);
        res.Remove(toremove);
        return res;
    }

 public IDisposable Refresh(QualeniaCardSystem cardSystem, IEnumerable<GameCard> validTargets, int count, IEnumerable<GameCard> selected, IEnumerable<GameCard> discarded, Action<IEnumerable<GameCard>> onOk)
    {
        inputMode.Activate(
            cardSystem,
            go =>
            {
                // The discarded check runs first, so a discarded card gets no state even if it is
                // still selected or a valid target.
                var c = CardScriptGameObject.GetGameCard(go);
                if (discarded.Contains(c)) { return null; }
                if (selected.Contains(c)) { return "Selected"; }
                if (validTargets.Contains(c)) { return "Selectable"; }
                return null;
            }
        );
        // left is how many cards are still to be chosen: count 3 with 1 already discarded gives 2,
        // so the text reads "Discard 2 cards" and OK appears only when exactly 2 are selected.
        var left = count - discarded.Count();
        descriptionText.text = left == 1 ? "Discard a card" : "Discard " + left + " cards";
        okButton.SetActive(left == selected.Count());
        // Shows "-" for no selection, the coloured card name for one (using origDef when present),
        // or else the count.
        okText.text = selected.Count() == 0 ?
            "-" :
            selected.Count() == 1 ?
            ("Discard " + (GameLogScript.ColorCardString(selected.First().origDef ?? selected.First().def))) :
            ("Discard " + selected.Count());

        mOkAction = () =>
        {
            onOk(selected.Concat(discarded));
        };
        mSelectCardAction = (o) =>
        {
            var gc = CardScriptGameObject.GetGameCard(o);
            
            if (selected.Contains(gc))
            {
                cardSystem.RefreshInputMode(() => Refresh(cardSystem, validTargets, count, without(selected, gc), discarded, onOk));
            }
            else
            {
                if (left == selected.Count())
                {
                    // With the selection full, the new card replaces the first selected card: left
                    // 2, selected [A,B], clicking C gives [B,C].
                    var newsel = without(selected, selected.First(x => x != gc)).Concat(new[] { gc });
                    cardSystem.RefreshInputMode(() => Refresh(cardSystem, validTargets, count, newsel, discarded, onOk));
                }
                else
                {
                    cardSystem.RefreshInputMode(() => Refresh(cardSystem, validTargets, count, selected.Concat(new[] { gc }), discarded, onOk));
                }
            }
        };
        // Discarding drops the card from the selection, adds it to discarded and queues its move
        // to the discard scroller. With count 2, selected [A] and discarding B, the total reaches
        // 2, so onOk([B,A]) is queued after the move animation instead of refreshing.
        mDiscardCardAction = (o) => {
            var c = CardScriptGameObject.GetGameCard(o); 
            var newsel = selected.Contains(c) ? without(selected, c) : selected;
            var newdiscard = discarded.Concat(new[] { c });
            var anim = new MoveCardAnim();
            anim.AddMove(o, discardScroller, -1, cardSystem);
            cardSystem.animController.Add(anim);
            if (newdiscard.Count() + newsel.Count() == count)
                cardSystem.animController.Add(() => onOk(newdiscard.Concat(newsel)));
            else
                cardSystem.RefreshInputMode(() => Refresh(cardSystem, validTargets, count, newsel, newdiscard, onOk));
        };
        // The activated input mode is returned as the disposable handle for this prompt.
        return inputMode;
    }

    public IDisposable Initialize(QualeniaCardSystem cardSystem, IEnumerable<GameCard> validTargets, int count, Action<IEnumerable<GameCard>> onOk)
    {
        return Refresh(cardSystem, validTargets, count, new GameCard[] { }, new GameCard[] { }, onOk);
    }

    public void SelectCard(GameObject o)
    {
        mSelectCardAction(o);
    }

    public void DiscardCard(GameObject o)
    {
        mDiscardCardAction(o);
    }
    

    public void Done()
    {
        mOkAction();
    }
}
