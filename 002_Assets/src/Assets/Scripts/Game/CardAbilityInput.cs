/*
 * Carries one player input to an ability: a chosen card, a chosen index, or both, where -1 means
 * no index.
 */
using System;

public class CardAbilityInput
{
    public GameCard SelectedCard = null;
    public int SelectedIndex = -1;

    public CardAbilityInput(GameCard gc)
    {
        if( gc == null ) throw new NullReferenceException("Null card for CardAbilityInput");
        SelectedCard = gc;
    }
    public CardAbilityInput(int idx)
    {
        SelectedIndex = idx;
    }
    public CardAbilityInput(int idx, GameCard gc)
    {
        SelectedIndex = idx;
        SelectedCard = gc;
    }
}
