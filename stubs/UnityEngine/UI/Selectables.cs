// Stand-in for uGUI's controls. Nothing raycasts: a click is a call of the method the control is wired to,
// or of its event; setting a value raises the control's change event, as Unity does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    // the sprites a control shows in its states
    public struct SpriteState {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : MonoBehaviour {
        Image mImage;

        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }

        // the image the control shows: the one set, else the Image on its GameObject, as a scene wires it
        public Image image {
            get { return mImage != null ? mImage : GetComponent<Image>(); }
            set { mImage = value; }
        }

        // the control becomes the event system's selected object
        public virtual void Select() {
            if (EventSystem.current == null) { return; }
            EventSystem.current.SetSelectedGameObject(gameObject);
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
    }

    public class InputField : Selectable {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> {
        }

        string mText = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text {
            get { return mText; }
            set {
                var v = value ?? string.Empty;
                if (mText == v) { return; }
                mText = v;
                onValueChanged.Invoke(v);
            }
        }

        // Return in the field that has the focus ends the edit
        void Update() {
            if (Input.GetKeyDown(KeyCode.Return) && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
                onEndEdit.Invoke(text);
            }
        }
    }

    public class ScrollRect : MonoBehaviour {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
