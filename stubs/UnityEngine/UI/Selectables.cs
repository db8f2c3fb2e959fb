// Stand-in for uGUI's controls. Nothing raycasts: a click is a call of the method the control is wired to,
// or of its event; setting a value raises the control's change event, as Unity does.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        public bool interactable { get; set; } = true;

        public virtual void Select() {
        }
    }

    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> {
        }

        bool mIsOn;

        public Graphic graphic;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn {
            get { return mIsOn; }
            set {
                if (mIsOn == value) { return; }
                mIsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable {
        [Serializable]
        public class SliderEvent : UnityEvent<float> {
        }

        float mValue;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value {
            get { return mValue; }
            set {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (mValue == v) { return; }
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable {
        public float value { get; set; }
        public float size { get; set; } = 1f;
    }

    public class InputField : Selectable {
        public string text { get; set; } = string.Empty;
    }

    public class ScrollRect : MonoBehaviour {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
