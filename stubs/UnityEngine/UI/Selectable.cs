// Stand-in for the engine's UI controls (Selectable, Button, Slider): they keep their state and raise their events when Engine.ClickUI / Engine.SetSlider or code works them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        Image _image;

        public bool interactable { get; set; } = true;

        /// <summary>The image the control tints: the one set, or else the object's own Image (the engine's editor picks that when the control is added).</summary>
        public Image image { get { return _image != null ? _image : GetComponent<Image>(); } set { _image = value; } }

        internal bool Usable { get { return interactable && isActiveAndEnabled; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float _value;

        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
