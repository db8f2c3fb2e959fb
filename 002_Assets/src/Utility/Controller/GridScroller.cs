using UnityEngine;

// A scroller whose cards stand in rows of gridWidth: the card above or below is gridWidth away.
public class GridScroller : QualeniaBaseScroller
{
    public int gridWidth = 1;
}
