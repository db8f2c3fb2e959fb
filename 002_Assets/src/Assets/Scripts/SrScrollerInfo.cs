/*
 * Links a card location and a player to a scroller, serialized by Unity.
 */
using System;
using UnityEngine;
using com.belvaro;
using qualenia.Functional;

[Serializable]
public class SrScrollerInfo
{
    public CardLoc Loc;
    public SrScrollerPlayer Player;
    public QualeniaBaseScroller Scroller;
}
