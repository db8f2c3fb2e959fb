/*
 * Pairs a card ability with its source card, which may be null.
 */
using Newtonsoft.Json;

public class AbilityEffect
{
    public GameCard Source;
    public CardAbility Effect;

    public AbilityEffect(CardAbility eff, GameCard src = null)
    {
        Effect = eff;
        Source = src;
    }
}
