// Stand-in for Unity's UI input (EventSystem + input module + raycasting): the host's typed commands click, drag and set
// send pointer events to an object by path, the way a touch on that object would; `show` asks Describe for each object.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UiCommands
    {
        // A touch on go: pointer down (bubbling up to the first object that handles it), pointer up on that object,
        // then click if the click handler of go is the pressed object.
        internal static string Click(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return go.name + " is not active";
            }
            PointerEventData data = NewEventData(go, go.transform.position);
            int effective = 0;
            GameObject pressed = Send<IPointerDownHandler>(go, true, EventTriggerType.PointerDown, h => h.OnPointerDown(data), ref effective)
                ?? HandlerObject<IPointerClickHandler>(go);
            data.pointerPress = pressed;
            if (pressed != null)
            {
                Send<IPointerUpHandler>(pressed, false, EventTriggerType.PointerUp, h => h.OnPointerUp(data), ref effective);
                if (pressed == HandlerObject<IPointerClickHandler>(go))
                {
                    Send<IPointerClickHandler>(pressed, false, EventTriggerType.PointerClick, h => h.OnPointerClick(data), ref effective);
                }
            }
            if (effective > 0)
            {
                return "";
            }
            return go.GetComponentInParent<Button>(true) != null || go.GetComponentInParent<EventTrigger>(true) != null
                ? go.name + " is not interactable" : "nothing to click on " + go.name;
        }

        // A drag of go (or the first object above it with a drag handler) ending at screen point (x, y):
        // begin-drag, drag, drop on the object under (x, y) if any, end-drag. Input.mousePosition follows the pointer.
        internal static string Drag(GameObject go, float x, float y)
        {
            if (!go.activeInHierarchy)
            {
                return go.name + " is not active";
            }
            GameObject dragged = HandlerObject<IDragHandler>(go);
            if (dragged == null)
            {
                return "nothing to drag on " + go.name;
            }
            Vector2 start = go.transform.position;
            Vector2 end = new Vector2(x, y);
            PointerEventData data = NewEventData(go, end);
            data.pressPosition = start;
            data.delta = new Vector2(end.x - start.x, end.y - start.y);
            data.pointerDrag = dragged;
            Input.mousePosition = new Vector3(x, y, 0f);

            int effective = 0;
            Send<IBeginDragHandler>(dragged, false, EventTriggerType.BeginDrag, h => h.OnBeginDrag(data), ref effective);
            data.dragging = true;
            Send<IDragHandler>(dragged, false, EventTriggerType.Drag, h => h.OnDrag(data), ref effective);
            GameObject target = DropTarget(end, dragged);
            if (target != null)
            {
                data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
                Send<IDropHandler>(target, true, EventTriggerType.Drop, h => h.OnDrop(data), ref effective);
            }
            data.dragging = false;
            Send<IEndDragHandler>(dragged, false, EventTriggerType.EndDrag, h => h.OnEndDrag(data), ref effective);
            return "";
        }

        // What a finger does to a slider or a scroll view: Slider.value, or ScrollRect's vertical position (sends onValueChanged)
        internal static string Set(GameObject go, string value)
        {
            if (!go.activeInHierarchy)
            {
                return go.name + " is not active";
            }
            float number;
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return "not a number: " + value;
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                if (!slider.IsActive() || !slider.IsInteractable())
                {
                    return go.name + " is not interactable";
                }
                slider.value = number;
                return "";
            }
            ScrollRect scroll = go.GetComponent<ScrollRect>();
            if (scroll != null)
            {
                if (!scroll.IsActive())
                {
                    return go.name + " is not enabled";
                }
                scroll.verticalNormalizedPosition = number;
                scroll.SendIfMoved(true);
                return "";
            }
            return "no Slider or ScrollRect on " + go.name;
        }

        // text="...", value=..., sprite=Name, (disabled) for the enabled components of go; "" if nothing to show
        internal static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            foreach (Component component in go.GetComponents<Component>())
            {
                Button button = component as Button;
                if (button != null && !(button.enabled && button.IsInteractable()))
                {
                    parts.Add("(disabled)");
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.enabled)
                {
                    continue;
                }
                Text text = component as Text;
                Image image = component as Image;
                Slider slider = component as Slider;
                if (text != null && text.text.Length > 0)
                {
                    parts.Add("text=\"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
                }
                else if (image != null && image.sprite != null)
                {
                    parts.Add("sprite=" + image.sprite.name);
                }
                else if (slider != null)
                {
                    parts.Add("value=" + slider.value.ToString("0.###", CultureInfo.InvariantCulture));
                }
                else if (component is ScrollRect)
                {
                    parts.Add("value=" + ((ScrollRect)component).verticalNormalizedPosition.ToString("0.###", CultureInfo.InvariantCulture));
                }
                Renderer renderer = component as Renderer;
                Graphic graphic = component as Graphic;
                Material material = renderer != null ? renderer.sharedMaterial : graphic != null ? graphic.material : null;
                if (material != null)
                {
                    foreach (KeyValuePair<string, object> property in material.Properties)
                    {
                        parts.Add(property.Key + "=" + (property.Value is float ? ((float)property.Value).ToString("0.###", CultureInfo.InvariantCulture) : property.Value));
                    }
                }
            }
            return string.Join(" ", parts);
        }

        private static PointerEventData NewEventData(GameObject go, Vector2 position)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = position;
            data.pressPosition = position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
            data.button = PointerEventData.InputButton.Left;
            return data;
        }

        // As Unity's ExecuteEvents: the components of go implementing T (Behaviours only if active and enabled)
        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> handlers = new List<T>();
            foreach (Component component in go.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(component as T);
                }
            }
            return handlers;
        }

        // go or the first parent with a handler of T
        private static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Calls the handlers of T on go (or, bubbling, on the first parent that has some); returns the object that handled it.
        // effective counts calls that do something: game handlers, EventTrigger entries of that type, clickable Buttons.
        private static GameObject Send<T>(GameObject go, bool bubble, EventTriggerType id, Action<T> call, ref int effective) where T : class
        {
            GameObject target = bubble ? HandlerObject<T>(go) : go;
            if (target == null)
            {
                return null;
            }
            foreach (T handler in Handlers<T>(target))
            {
                EventTrigger trigger = handler as EventTrigger;
                Button button = handler as Button;
                if (trigger != null ? trigger.Handles(id)
                    : button != null ? id == EventTriggerType.PointerClick && button.IsActive() && button.IsInteractable()
                    : !(handler is Selectable))
                {
                    effective++;
                }
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return target;
        }

        // The last active object with a drop handler whose rect (position +- sizeDelta / 2) holds the point
        private static GameObject DropTarget(Vector2 point, GameObject dragged)
        {
            GameObject found = null;
            foreach (MonoBehaviour behaviour in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
            {
                RectTransform rect = behaviour.GetComponent<RectTransform>();
                if (behaviour is IDropHandler && behaviour.isActiveAndEnabled && behaviour.gameObject != dragged && rect != null
                    && Math.Abs(point.x - rect.position.x) <= rect.sizeDelta.x / 2 && Math.Abs(point.y - rect.position.y) <= rect.sizeDelta.y / 2)
                {
                    found = behaviour.gameObject;
                }
            }
            return found;
        }
    }
}
