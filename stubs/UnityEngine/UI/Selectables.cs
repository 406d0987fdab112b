// Stand-in for Unity's UnityEngine.UI controls: Selectable, Button, Slider and ScrollRect (values and events, no layout).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        // Interactable, and no enabled CanvasGroup on this object or above it (up to one that ignores parent groups) blocks it
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool last = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    last |= group.ignoreParentGroups;
                }
                if (last)
                {
                    break;
                }
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float min = 0f;
        private float max = 1f;
        private float current = 0f;
        private bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Changing the range or wholeNumbers re-clamps the value (and notifies if it changes)
        public float minValue
        {
            get { return min; }
            set { if (min != value) { min = value; Set(current); } }
        }

        public float maxValue
        {
            get { return max; }
            set { if (max != value) { max = value; Set(current); } }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set { if (whole != value) { whole = value; Set(current); } }
        }

        public virtual float value
        {
            get { return whole ? Mathf.Round(current) : current; }
            set { Set(value); }
        }

        protected virtual void Set(float input)
        {
            float next = Mathf.Clamp(input, min, max);
            if (whole)
            {
                next = Mathf.Round(next);
            }
            if (current == next)
            {
                return;
            }
            current = next;
            onValueChanged.Invoke(next);
        }
    }

    // The scroll position is kept as the vertical normalized position (0..1, 1 = top). As in Unity, onValueChanged is sent
    // from LateUpdate (active and enabled only) when the position differs from the one last sent.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private float vertical = 1f;
        private float sent;
        private bool hasSent;

        public RectTransform content;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set { vertical = Mathf.Clamp01(value); }
        }

        protected virtual void LateUpdate()
        {
            SendIfMoved(hasSent);
        }

        // The first check only records the position (a loaded scene starts without an event)
        internal void SendIfMoved(bool send)
        {
            if (hasSent && sent == vertical)
            {
                return;
            }
            hasSent = true;
            sent = vertical;
            if (send)
            {
                onValueChanged.Invoke(new Vector2(0f, vertical));
            }
        }
    }
}
