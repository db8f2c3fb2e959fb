// Stand-in for DOTween: a tween moves a value from where its getter finds it when the tween starts to an
// end value over its duration, stepped by the frame loop. A sequence plays the tweens and callbacks put in
// it at their places on its own timeline.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening {
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public class Tween {
        internal float duration;
        internal float elapsed;
        Action<float> apply;
        readonly Func<Action<float>> begin;

        internal Tween(float duration, Action<float> apply) {
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        // begin is called when the tween starts: it reads the start value and returns the step
        internal Tween(float duration, Func<Action<float>> begin) {
            this.duration = duration;
            this.begin = begin;
            TweenRunner.Add(this);
        }

        // steps the tween; true when it has ended
        internal bool Step(float dt) {
            return Goto(elapsed + dt);
        }

        // moves the tween to this time from its start; true when it has ended
        internal virtual bool Goto(float time) {
            elapsed = time;
            if (apply == null) { apply = begin(); }
            var t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(t);
            return t >= 1f;
        }
    }

    public class Tweener : Tween {
        internal Tweener(float duration, Action<float> apply) : base(duration, apply) {
        }

        internal Tweener(float duration, Func<Action<float>> begin) : base(duration, begin) {
        }
    }

    public sealed class Sequence : Tween {
        class Item {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence() : base(0f, (Action<float>)(t => { })) {
        }

        // the tween plays after everything in the sequence so far
        public Sequence Append(Tween t) {
            return Insert(duration, t);
        }

        // the tween plays from this time of the sequence; it leaves the runner and plays as part of the sequence
        public Sequence Insert(float atPosition, Tween t) {
            TweenRunner.Remove(t);
            items.Add(new Item { at = atPosition, tween = t });
            duration = Mathf.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        internal override bool Goto(float time) {
            elapsed = time;
            foreach (var item in items.ToArray()) {
                if (item.done || time < item.at) { continue; }
                if (item.callback != null) {
                    item.done = true;
                    item.callback();
                } else {
                    item.done = item.tween.Goto(time - item.at);
                }
            }
            return time >= duration && items.TrueForAll(i => i.done);
        }
    }

    public static class DOTween {
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
            return new TweenerCore<Color, Color, ColorOptions>(duration, () => {
                var start = getter();
                return t => setter(Color.Lerp(start, endValue, t));
            });
        }

        public static Sequence Sequence() {
            return new Sequence();
        }
    }

    // the shortcuts on components
    public static class ShortcutExtensions {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration) {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
            return new TweenerCore<float, float, FloatOptions>(duration, () => {
                var start = target.alpha;
                return t => target.alpha = Mathf.Lerp(start, endValue, t);
            });
        }
    }

    public static class TweenExtensions {
        // tweens play from their creation; Play returns the tween
        public static T Play<T>(this T t) where T : Tween {
            return t;
        }
    }

    internal class TweenRunner : MonoBehaviour {
        static TweenRunner sInstance;
        readonly List<Tween> mTweens = new List<Tween>();

        internal static void Add(Tween t) {
            if (sInstance == null) {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<TweenRunner>();
            }
            sInstance.mTweens.Add(t);
        }

        internal static void Remove(Tween t) {
            if (sInstance != null) { sInstance.mTweens.Remove(t); }
        }

        // a tween that a callback starts is stepped from the next frame
        void Update() {
            foreach (var t in mTweens.ToArray()) {
                if (t.Step(Time.deltaTime)) { mTweens.Remove(t); }
            }
        }
    }
}

namespace DG.Tweening.Core {
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
        internal TweenerCore(float duration, Func<Action<float>> begin) : base(duration, begin) {
        }
    }
}

namespace DG.Tweening.Plugins.Options {
    public struct ColorOptions {
    }

    public struct FloatOptions {
    }
}
