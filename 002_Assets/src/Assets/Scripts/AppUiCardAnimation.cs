/*
 * Links a card-move reason and a player to an animation, serialized by Unity.
 */
using com.belvaro;
using UnityEngine;
using DG.Tweening;
using System;



[Serializable]
public class AppUiCardAnimation
{
    public CardMovedReason reason;
    public SrScrollerPlayer player;
    public QualeniaSeqAnim anim;

    public AppUiCardAnimation()
    {
    }
}
