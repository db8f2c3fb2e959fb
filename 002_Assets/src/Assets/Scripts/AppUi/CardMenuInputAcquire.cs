/*
 * Extends the card menu to show the card's acquire cost. It also picks the second portrait preview
 * layout for cards in the explorer row or in the first two centre-row slots.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
     
public class CardMenuInputAcquire : CardMenuInput
{
    public TextSetter cost;
            
    protected override int GetShowIndex (GameObject tgt)
    {
        var comp = CardScript.GetScript (tgt);
        var state = AppUi.Instance.game;

        // A missing CardScript falls back to layout 0; the centre-row checks need at least two
        // entries.
        if (comp == null) { return 0; }

        var card = comp.card;

        if (state.explorerRow.Contains (card) ||
            state.centerRow[0] == card ||
            state.centerRow[1] == card)
        {
            return 1;
        }

        return 0;
    }

    public override void Setup(GameObject tgt)
    {
        base.Setup (tgt);
        var cs = CardScript.GetScript (tgt);
        var card = cs.card;
        
        // Unlike GetShowIndex, this assumes tgt has a CardScript.
        cost.SetText(AppUi.Instance.game.GetAcquireCost(card).ToString());
    }
}
