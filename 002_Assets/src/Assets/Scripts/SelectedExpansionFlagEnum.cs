// whether an expansion is in the game: no, yes, or whichever the other player picks
public enum SelectedExpansionFlagEnum
{
    no,
    yes,
    any
}
