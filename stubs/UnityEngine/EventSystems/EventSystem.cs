// Stand-in for UnityEngine.EventSystems: the event system with its selected object, the pointer event types
// and handler interfaces. Nothing raycasts; a caller (the start delivering input, or a test) calls a handler
// with an event it makes.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    public class EventSystem : MonoBehaviour {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject mSelected;

        // the first enabled event system, as Unity's
        public static EventSystem current {
            get {
                systems.RemoveAll(s => s == null || s.gameObject == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public int pixelDragThreshold { get; set; } = 10;

        public GameObject currentSelectedGameObject {
            get { return mSelected; }
        }

        // the old selection hears OnDeselect, the new one OnSelect
        public void SetSelectedGameObject(GameObject selected) {
            if (selected == mSelected) { return; }
            var data = new BaseEventData();
            if (mSelected != null) {
                // Every handler on the object hears it, enabled or not, whereas Unity's
                // ExecuteEvents skips disabled behaviours. Unity also refuses a new selection made
                // while another one is still being handled; this stub makes no such check.
                foreach (var h in mSelected.GetComponents<IDeselectHandler>()) { h.OnDeselect(data); }
            }
            mSelected = selected;
            if (mSelected != null) {
                foreach (var h in mSelected.GetComponents<ISelectHandler>()) { h.OnSelect(data); }
            }
        }

        void OnEnable() {
            systems.Add(this);
        }

        void OnDisable() {
            systems.Remove(this);
        }
    }

    public class BaseEventData {
    }

    public struct RaycastResult {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData {
        public enum InputButton {
            Left,
            Right,
            Middle
        }

        public GameObject pointerPress { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
