/*
 * Moves start in order once the animation each waits on has ended, and they then glide frame by
 * frame. A move relinks its card between the scrollers' element lists at once. Only the card's
 * visible position lags behind that change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Moves cards into scrollers: each card leaves its scroller for its place in the new one, and glides there.
public class MoveCardAnim : IQualeniaAnim
{
    class Move
    {
        public GameObject card;
        public QualeniaBaseScroller scroller;
        public int idx;
        public IQualeniaAnim after;
        public QualeniaCardSystem cardSystem;
        public bool started;
        public float startTime;
        public TransformStruct from;
        public TransformStruct to;
    }

    readonly List<Move> mMoves = new List<Move>();

    // idx -1 puts the card last; the move waits for after, when given
    public void AddMove(GameObject card, QualeniaBaseScroller scroller, int idx, IQualeniaAnim after)
    {
        mMoves.Add(new Move { card = card, scroller = scroller, idx = idx, after = after });
    }

    // the card takes its state in the card system's input mode when it comes into the scroller
    public void AddMove(GameObject card, QualeniaBaseScroller scroller, int idx, QualeniaCardSystem cardSystem)
    {
        mMoves.Add(new Move { card = card, scroller = scroller, idx = idx, cardSystem = cardSystem });
    }

    void StartMove(Move m)
    {
        m.started = true;
        m.startTime = Time.time;
        var t = m.card.transform;
        m.from = new TransformStruct(t);
        // The card is removed from its current scroller first, so a move within the same scroller
        // reorders the card instead of listing it twice.
        var old = t.parent == null ? null : t.parent.GetComponent<QualeniaBaseScroller>();
        if (old != null)
        {
            old.elements.Remove(m.card);
            old.Refresh();
        }
        var elements = m.scroller.elements;
        // Out-of-range indexes append. With 3 elements, idx -1 or 7 inserts at 3.
        elements.Insert(m.idx < 0 || m.idx > elements.Count ? elements.Count : m.idx, m.card);
        m.scroller.Refresh();
        if (m.cardSystem != null)
            m.cardSystem.ApplyInputMode(m.card);
        // Refresh has already snapped the card to its new place, so that place is taken as the
        // target. The card is then put back where it was, to glide from there.
        m.to = new TransformStruct(t);
        m.from.SetTransform(t);
    }

    public void Start()
    {
        Tick();
    }

    public void Tick()
    {
        foreach (var m in mMoves)
        {
            if (!m.started && (m.after == null || m.after.IsEnded))
                StartMove(m);
            if (m.started && m.card != null)
            {
                var duration = m.scroller.scrollTime;
                // Using the target scroller's scrollTime of 0.25, after 0.1 s f is 0.4. A duration
                // of zero or less jumps straight to the end.
                var f = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - m.startTime) / duration);
                TransformStruct.Lerp(m.from, m.to, f).SetTransform(m.card.transform);
            }
        }
    }

    public void End()
    {
    }

    public void CreateDebug(GameObject o)
    {
    }

    public bool IsEnded
    {
        // A destroyed card counts as arrived. A move still waiting on its after animation keeps
        // this false.
        get { return mMoves.All(m => m.started && (m.card == null || Time.time - m.startTime >= m.scroller.scrollTime)); }
    }
}
