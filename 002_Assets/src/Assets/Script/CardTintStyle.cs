/// <summary>
/// Card tint styles; Normal is the only value and therefore the default.
/// </summary>
public enum CardTintStyle
{
    Normal
}
