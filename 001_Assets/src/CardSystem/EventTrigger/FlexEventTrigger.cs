/*
 * Routes Unity pointer and drag events to handler objects and decides whether a press becomes a
 * left click, a right click, a long press or a drag. Handlers come from the serialized triggers
 * array and from triggersV2 set by SetHandlers, and GetActiveHandlers filters both by interface.
 * On pointer down, the right button fires right-click handlers at once. If only left-click
 * handlers exist, left click fires at once. Otherwise left click waits for pointer up, and if a
 * right-click handler exists, a coroutine fires right click after LongPressTiming. IsProcessed
 * lets only one of these claim each left-button press, and beginning a drag also claims it.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace qualenia.cardsystem
{
    /// <summary>
    /// Hover callbacks, forwarded on pointer enter and exit.
    /// </summary>
    public interface IFlexPointer : IFlexHandler
    {
        void OnPointerEnter(PointerEventData eventData);
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// If any active handler's IsHandlesRightClick returns true, left clicks wait for pointer up
    /// and holding the press becomes a right click.
    /// </summary>
    public interface IFlexClick : IFlexHandler
    {
        void OnLeftClick(PointerEventData eventData);
        void OnRightClick(PointerEventData eventData);

        bool IsHandlesRightClick();
    }

    /// <summary>
    /// Any active drag handler makes left clicks wait for pointer up, and beginning a drag cancels
    /// the pending click.
    /// </summary>
    public interface IFlexDrag : IFlexHandler
    {
        void OnBeginDrag(PointerEventData eventData);
        void OnEndDrag(PointerEventData eventData);
        void OnDrag(PointerEventData eventData);
    }

    public class FlexEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Handlers set from code; they are enumerated after the serialized triggers, so their
        /// callbacks run second.
        /// </summary>
        public IFlexHandler[] triggersV2 = new IFlexHandler[0];
        /// <summary>
        /// Inspector-assigned components; only those implementing the requested Flex interface
        /// receive each event.
        /// </summary>
        [SerializeField]
        public MonoBehaviour[] triggers;
        [SerializeField]
        public bool eventsEnabled = true;
        /// <summary>
        /// Seconds a press must be held before the long-press coroutine fires the right-click
        /// handlers.
        /// </summary>
        [SerializeField]
        private float LongPressTiming = 1f;


        private Coroutine LongPressCoroutine;
        /// <summary>
        /// True once the current left-button press has produced its action; cleared at each pointer
        /// down that is not a right-button press.
        /// </summary>
        private bool IsProcessed;

        /// <summary>
        /// Suppresses every event while the trigger is disabled or the object is inactive in the
        /// hierarchy.
        /// </summary>
        private bool IsEventsEnabled
        {
            get
            {
                return eventsEnabled && gameObject.activeInHierarchy;
            }
        }
        public void SetHandlers(params IFlexHandler[] handlers)
        {
            triggersV2 = handlers;
        }

        public void SetHandlers(IEnumerable<IFlexHandler> handlers)
        {
            triggersV2 = handlers.ToArray();
        }

        /// <summary>
        /// Lazy: each enumeration rechecks the enabled state and walks both arrays again, so
        /// calling Any and then foreach scans twice.
        /// </summary>
        private IEnumerable<T> GetActiveHandlers<T>() where T: class
        {
            if (!IsEventsEnabled)
            {
                yield break;
            }
            foreach (var o in triggers)
            {
                if (o is T)
                {
                    yield return o as T;
                }
            }
            foreach (IFlexHandler o in triggersV2)
            {
                if (o is T)
                {
                    yield return (T) o;
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            foreach(var t in GetActiveHandlers<IFlexPointer>())
            {
                t.OnPointerEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            foreach (var t in GetActiveHandlers<IFlexPointer>())
            {
                t.OnPointerExit(eventData);
            }
        }

        /// <summary>
        /// Example: with one click handler whose IsHandlesRightClick returns false and no drag
        /// handlers, this returns true. Adding any drag handler, or removing every click handler,
        /// makes it false.
        /// </summary>
        private bool IsLeftClickOnly()
        {
            if (GetActiveHandlers<IFlexDrag>().Any())
            {
                return false;
            }

            var clickHandlers = GetActiveHandlers<IFlexClick>();
            return clickHandlers.Any() && clickHandlers.All(c => !c.IsHandlesRightClick());
        }

        private bool IsRightClick()
        {
            var clickHandlers = GetActiveHandlers<IFlexClick>();
            return clickHandlers.Any(c => c.IsHandlesRightClick());
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Fill pointerPress from the raycast hit when the event system left it empty.
            if (eventData.pointerPress == null)
            {
                eventData.pointerPress = eventData.pointerPressRaycast.gameObject;
            }

            // The right button fires right click immediately and leaves IsProcessed unchanged.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                foreach (var t in GetActiveHandlers<IFlexClick>())
                {
                    t.OnRightClick(eventData);
                }
                return;
            }

            IsProcessed = false;
            if (IsLeftClickOnly())
            {
                MarkProcessed();
                foreach (var t in GetActiveHandlers<IFlexClick>())
                {
                    t.OnLeftClick(eventData);
                }

                return;
            }

            // Stop any earlier long-press coroutine first so that only one timer runs.
            if (IsRightClick())
            {
                StopLongPress();
                
                LongPressCoroutine = StartCoroutine(TryLongPress(eventData));
            }
        }

        /// <summary>
        /// Claims the press and cancels any pending long press, so the coroutine cannot fire as
        /// well.
        /// </summary>
        private void MarkProcessed()
        {
            IsProcessed = true;
            StopLongPress();
        }

        private void StopLongPress()
        {
            if (LongPressCoroutine != null)
            {
                StopCoroutine(LongPressCoroutine);
            }
            LongPressCoroutine = null;
        }

        /// <summary>
        /// After the delay, fires right click only if no pointer up, drag or immediate click has
        /// claimed the press.
        /// </summary>
        private IEnumerator TryLongPress(PointerEventData eventData)
        {
            yield return new WaitForSeconds(LongPressTiming);
            if (!IsProcessed)
            {
                MarkProcessed();
                foreach (var t in GetActiveHandlers<IFlexClick>())
                {
                    t.OnRightClick(eventData);
                }
            }
        }

        /// <summary>
        /// Fires the deferred left click on an unclaimed left-button release; releases of other
        /// buttons do nothing here.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (IsProcessed)
            {
                return;
            }

            if (!IsLeftClickOnly() && eventData.button == PointerEventData.InputButton.Left)
            {
                MarkProcessed();
                foreach (var c in GetActiveHandlers<IFlexClick>())
                {
                    c.OnLeftClick(eventData);
                }

                return;
            }
        }

        /// <summary>
        /// Beginning a drag claims the press, which cancels both the long press and the pending
        /// left click; with no drag handlers the press stays open.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            var targets = GetActiveHandlers<IFlexDrag>();
            if (targets.Any())
            {
                MarkProcessed();
                foreach (var t in targets)
                {
                    t.OnBeginDrag(eventData);
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            foreach (var t in GetActiveHandlers<IFlexDrag>())
            {
                t.OnEndDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            foreach (var t in GetActiveHandlers<IFlexDrag>())
            {
                t.OnDrag(eventData);
            }
        }
    }
}
