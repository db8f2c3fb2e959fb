/*
 * Composable animation steps built from delegates, timers and combinators, all driven through
 * IQualeniaAnim: a driver calls Start once, then Tick each frame until IsEnded is true.
 * SequentialAnim runs its children one after another and starts the next one as soon as the
 * current one ends. ParallelAnim starts all of its children together and ticks only those that
 * have not yet ended. The extension helpers wrap actions, timed callbacks, tick functions and
 * deferred factories into these types, so that larger sequences can be assembled declaratively.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using qualenia.Functional;
using com.belvaro;

namespace qualenia.cardsystem {
    public static class AnimationExtensions {
        private static QualeniaLog mLog = QualeniaLogger.GetLog("Animations");

        /// <summary>
        /// A single shared instance, reused by every caller.
        /// </summary>
        public static IQualeniaAnim Empty = Action(() => { });

        public static IQualeniaAnim Action(this Action act) {
            return new DelegateAnim(delegate () { act(); });
        }
        /// <param name="animTime">Time in seconds</param>
        public static IQualeniaAnim Animate(float animTime, Action<float> act) {
            // The callback receives progress that climbs to exactly 1, as computed in
            // TimeActionAnim.
            return new TimeActionAnim(animTime, act);
        }

        public static IQualeniaAnim Animate(Func<bool> tick) {
            return new FunctionAnim(tick);
        }

        public static IQualeniaAnim Defer(Func<IQualeniaAnim> f) {
            return new ExecAnim(f);
        }

        public static void Add(this QualeniaAnimController c, Action act) {
            c.Add(Action(act));
        }

        public static IQualeniaAnim TransformAnim(this GameObject target, float animTime, TransformStruct dest) {
            // The start transform is read inside the factory, so it reflects the object at the
            // moment that factory runs, not when TransformAnim was called.
            return Defer(() => {
                var start = new TransformStruct(target.transform);
                return Animate(animTime, (t) => TransformStruct.Lerp(start, dest, t).SetTransform(target.transform));
            });
        }

        public static IQualeniaAnim Parallel(IEnumerable<IQualeniaAnim> anims) {
            return new ParallelAnim(anims);
        }

        public static IQualeniaAnim Parallel(params IQualeniaAnim[] anims) {
            // The cast selects the IEnumerable overload. Passing the array directly would bind
            // back to this params overload and recurse without end.
            return Parallel(anims as IEnumerable<IQualeniaAnim>);
        }

        public static IQualeniaAnim Sequential(this IEnumerable<IQualeniaAnim> anims) {
            return new SequentialAnim(anims);
        }

        public static IQualeniaAnim Sequential(params IQualeniaAnim[] anims) {
            return Sequential(anims as IEnumerable<IQualeniaAnim>);
        }

        public static IQualeniaAnim Concat(this IQualeniaAnim anim, IQualeniaAnim anim2) {
            return Sequential(anim, anim2);
        }

        public static IQualeniaAnim DebugLog(this IQualeniaAnim anim, string desc) {
            // Wraps the animation between two log actions so the log shows when it starts and when
            // it ends.
            return Sequential(Action(() => mLog.Log("Starting " + desc)), anim, Action(() => mLog.Log("Ended " + desc)));
        }
    }
    class SequentialAnim : IQualeniaAnim {
        private IQualeniaAnim[] mAnims;

        public SequentialAnim(IEnumerable<IQualeniaAnim> anims) {
            // Copying to an array fixes the child list at construction time, even if the source
            // sequence changes later.
            mAnims = anims.ToArray();
        }

        int mCurrentAnimIndex;
        private Option<IQualeniaAnim> CurrentAnim {
            get {
                // Returns None once the index runs past the last child, which is exactly what
                // IsEnded reports.
                return mCurrentAnimIndex >= mAnims.Length
                    ? Option<IQualeniaAnim>.None
                    : Option.Some(mAnims[mCurrentAnimIndex])
                    ;
            }
        }

        private void StartNext(int delta) {
            // Moves the index by delta and starts that child. If the child has already ended after
            // Start, it moves on again at once, so a run of children that finish on Start is
            // passed in a single call. For example, [instant, instant, timed] starts the timed
            // child immediately.
            mCurrentAnimIndex = mCurrentAnimIndex + delta;
            if (CurrentAnim.Match(a => {
                a.Start();
                return a.IsEnded;
            }, () => false))
                StartNext(1);
        }

        public void Start() {
            // Resetting the index lets the sequence be started again. An empty sequence reports
            // ended at once.
            mCurrentAnimIndex = 0;
            StartNext(0);
        }

        public void Tick() {
            CurrentAnim.MatchAction(a => {
                // Only the current child is ticked. When it ends, the next child is started in the
                // same frame but is first ticked on the following Tick.
                a.Tick();
                if (a.IsEnded)
                    StartNext(1);
            });
        }

        public void End() {
        }
        public void CreateDebug(GameObject o) {
        }

        public bool IsEnded { get { return CurrentAnim.IsNone; } }
    }

    class ParallelAnim : IQualeniaAnim {
        private IQualeniaAnim[] mAnims;

        public ParallelAnim(IEnumerable<IQualeniaAnim> anims) {
            mAnims = anims.ToArray();
        }

        public void Start() {
            foreach (var a in mAnims) {
                a.Start();
            }
        }

        public void Tick() {
            // Children that have ended are skipped, so a child is never ticked again after it
            // finishes.
            foreach (var a in mAnims.Where(a2 => !a2.IsEnded)) {
                a.Tick();
            }
        }

        public void End() {
        }
        public void CreateDebug(GameObject o) {
        }


        /// <summary>
        /// With no children, this is true immediately.
        /// </summary>
        public bool IsEnded { get { return mAnims.All(a => a.IsEnded); } }
    }

    class FunctionAnim : IQualeniaAnim {
        Func<bool> mTickFunc;
        bool mEnded;
        public FunctionAnim(Func<bool> tickFunc) {
            mTickFunc = tickFunc;
        }

        public void Start() {
            mEnded = false;
        }

        public void Tick() {
            if (!mEnded) {
                // The function returns true when it is done, and it is not called again until
                // Start clears the flag.
                mEnded = mTickFunc();
            }
        }

        public void End() {
        }
        public void CreateDebug(GameObject o) {
        }
        public bool IsEnded { get { return mEnded; } }
    }
    class TimeActionAnim : IQualeniaAnim {
        private Action<float> mAction;
        private float mAnimTime;
        private float mStartTime;
        private bool mEnded;

        public TimeActionAnim(float animTime, Action<float> action) {
            mAction = action;
            mAnimTime = animTime;
        }

        public void Start() {
            // Progress uses scaled game time, so a Time.timeScale of 0 freezes it. This animation
            // never ends on Start, so inside a sequence it always needs at least one Tick.
            mStartTime = Time.time;
            mEnded = false;
        }

        public void Tick() {
            // Progress is elapsed time divided by duration, so 0.5 s into a 2 s animation gives
            // 0.25. Once it reaches 1, the action receives exactly 1 and the animation ends, so
            // the final state is reached even when a frame overshoots.
            var t = (Time.time - mStartTime) / mAnimTime;
            if (t >= 1) {
                mAction(1);
                mEnded = true;
            } else mAction(t);
        }

        public void End() {
        }
        public void CreateDebug(GameObject o) {
        }

        public bool IsEnded { get { return mEnded; } }
    }
}
