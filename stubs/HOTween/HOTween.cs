// Stand-in for HOTween: tweens a Color or float property or field of an object, found by name, to an end
// value over time, stepped by the frame loop.
using System.Reflection;
using UnityEngine;
using DG.Tweening;

namespace Holoville.HOTween {
    public static class HOTween {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static Tweener To(object target, float duration, string propName, object endValue) {
            var prop = target.GetType().GetProperty(propName, Flags);
            var field = prop == null ? target.GetType().GetField(propName, Flags) : null;
            var start = prop != null ? prop.GetValue(target) : field.GetValue(target);
            return new Tweener(duration, t => {
                object v = endValue is Color
                    ? (object)Color.Lerp((Color)start, (Color)endValue, t)
                    : Mathf.Lerp(System.Convert.ToSingle(start), System.Convert.ToSingle(endValue), t);
                if (prop != null) { prop.SetValue(target, v); } else { field.SetValue(target, v); }
            });
        }
    }
}
