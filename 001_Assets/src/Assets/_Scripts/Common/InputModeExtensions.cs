/*
 * Builds SimpleInputMode instances from actions, GameObject lists or animations, and substitutes
 * AnimationExtensions.Empty for a null enter or exit animation. Wrap nests one mode inside
 * another. Push adapts a QualeniaInputMode onto InputModeManagerV2.
 */
using System;
using UnityEngine;

namespace qualenia.cardsystem {
    public static class InputModeExtensions {
        /// <summary>
        /// On activation onActivate runs first and then the listed objects are shown; deactivation
        /// only hides those objects.
        /// </summary>
        public static IQualeniaInputMode Create(Action onActivate,
            GameObject[] toActivate = null,
            IQualeniaAnim onEnter = null,
            IQualeniaAnim onExit = null) {
            return new SimpleInputMode(
                AnimationExtensions.Action(() => {
                    onActivate();
                    if (toActivate != null)
                        foreach (var o in toActivate)
                            o.SetActive(true);
                }),
                AnimationExtensions.Action(() => {
                    if (toActivate != null)
                        foreach (var o in toActivate)
                            o.SetActive(false);
                }), (onEnter ?? AnimationExtensions.Empty), (onExit ?? AnimationExtensions.Empty));
        }

        public static IQualeniaInputMode Create(Action onActivate,
            Action onDeactivate,
            IQualeniaAnim onEnter = null,
            IQualeniaAnim onExit = null) {
            return new SimpleInputMode(
                onActivate.Action(),
                onDeactivate.Action(), (onEnter ?? AnimationExtensions.Empty), (onExit ?? AnimationExtensions.Empty));
        }

        public static IQualeniaInputMode Create(IQualeniaAnim onActivate,
            IQualeniaAnim onDeactivate, IQualeniaAnim onEnter, IQualeniaAnim onExit) {
            return new SimpleInputMode(onActivate, onDeactivate, onEnter, onExit);
        }

        /// <summary>
        /// The wrapper activates and enters before src, and src deactivates and exits before the
        /// wrapper, so src is nested inside the wrapper.
        /// </summary>
        public static IQualeniaInputMode Wrap(this IQualeniaInputMode src, IQualeniaInputMode wrapper) {
            return new SimpleInputMode(
                new[] {wrapper.Activate(), src.Activate()}.Sequential(),
                new[] {src.Deactivate(), wrapper.Deactivate()}.Sequential(),
                new[] {wrapper.OnEnter(), src.OnEnter()}.Sequential(),
                new[] {src.OnExit(), wrapper.OnExit()}.Sequential());
        }

        /// <summary>
        /// On activation the mode is applied to each card. The result is whatever animation v2.Push
        /// returns.
        /// </summary>
        public static IQualeniaAnim Push(this InputModeManagerV2 v2, QualeniaInputMode m, QualeniaCardSystem cs) {
            return v2.Push(Create(() => {
                m.Activate();
                cs.EachCard(x => m.Apply(x));
            }, () => {
                m.Deactivate();
            }, AnimationExtensions.Empty, AnimationExtensions.Empty));
        }
    }
}
