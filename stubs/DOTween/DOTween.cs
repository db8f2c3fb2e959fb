// Stand-in for DOTween: a tween moves a value from where its getter finds it to an end value over its
// duration, stepped by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening {
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween {
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;

        internal Tween(float duration, Action<float> apply) {
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        // steps the tween; true when it has ended
        internal bool Step(float dt) {
            elapsed += dt;
            var t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(t);
            return t >= 1f;
        }
    }

    public class Tweener : Tween {
        internal Tweener(float duration, Action<float> apply) : base(duration, apply) {
        }
    }

    public static class DOTween {
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
            var start = getter();
            return new TweenerCore<Color, Color, ColorOptions>(duration, t => setter(Color.Lerp(start, endValue, t)));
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

        void Update() {
            mTweens.RemoveAll(t => t.Step(Time.deltaTime));
        }
    }
}

namespace DG.Tweening.Core {
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
        internal TweenerCore(float duration, Action<float> apply) : base(duration, apply) {
        }
    }
}

namespace DG.Tweening.Plugins.Options {
    public struct ColorOptions {
    }
}
