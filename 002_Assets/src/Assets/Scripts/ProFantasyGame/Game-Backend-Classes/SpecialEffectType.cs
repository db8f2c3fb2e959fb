/// <summary>
/// The kinds of special effect a card can carry: None or FoilCard.
/// </summary>
public enum SpecialEffectType
{
    None,
    FoilCard
}
