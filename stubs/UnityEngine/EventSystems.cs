// Stand-in for the Unity engine: UnityEngine.EventSystems (selection, pointer events, UI raycasts), with the host's side of a pointer click and of typing.
using System;
using System.Collections.Generic;
using UnityEngine.UI;
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }
        protected virtual void OnDisable()
        {
        }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
    public class BaseEventData
    {
        public BaseEventData(EventSystem e)
        {
        }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem e) : base(e) { }
        public Vector2 position { get; set; }
    }
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
    public interface IEventSystemHandler
    {
    }
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData e);
    }
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData e);
    }
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData e);
    }
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData e);
    }
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData e);
    }
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData e);
    }
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData e);
    }
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[0] : null;
        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }
        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }
        bool selecting;
        public GameObject currentSelectedGameObject { get;
            private set; }
        // The old selection gets OnDeselect, the new one OnSelect.
        public void SetSelectedGameObject(GameObject g)
        {
            if (selecting || g == currentSelectedGameObject)
                return;
            selecting = true;
            var data = new BaseEventData(this);
            Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            currentSelectedGameObject = g;
            Send<ISelectHandler>(g, h => h.OnSelect(data));
            selecting = false;
        }
        // As Unity's input module does each frame: a left press where no UI is under the pointer clears the selection.
        void Update()
        {
            if (!Input.GetMouseButtonDown(0))
                return;
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            if (hits.Count == 0)
                SetSelectedGameObject(null);
        }
        // The UI under a screen point: active, enabled graphics that are raycast targets under enabled canvases, whose screen rectangle holds the point.
        public void RaycastAll(PointerEventData data, List<RaycastResult> results)
        {
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (g.raycastTarget && UnderEnabledCanvases(g.transform) && Holds(ScreenRect(g.transform), data.position))
                    results.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
        static bool Holds(Rect r, Vector2 p) => p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
        static bool UnderEnabledCanvases(Transform t)
        {
            bool any = false;
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null)
                {
                    if (!c.enabled)
                        return false;
                    any = true;
                }
            }
            return any;
        }
        // A UI object's rectangle in screen pixels, for overlay canvases: a top canvas fills the screen and each child is placed
        // in its parent's rectangle by its anchors, anchored position, size and pivot, as in Unity (scale and rotation are ignored).
        internal static Rect ScreenRect(Transform t)
        {
            var rt = t as RectTransform;
            Transform parent = t.parent;
            if (rt == null || parent == null || t.GetComponent<Canvas>() != null && parent.GetComponentInParent<Canvas>() == null)
                return new Rect(0, 0, Screen.width, Screen.height);
            Rect p = ScreenRect(parent);
            float x0 = p.x + p.width * rt.anchorMin.x, x1 = p.x + p.width * rt.anchorMax.x, y0 = p.y + p.height * rt.anchorMin.y, y1 = p.y + p.height * rt.anchorMax.y;
            float w = x1 - x0 + rt.sizeDelta.x, h = y1 - y0 + rt.sizeDelta.y;
            return new Rect(x0 + (x1 - x0) * rt.pivot.x + rt.anchoredPosition.x - w * rt.pivot.x, y0 + (y1 - y0) * rt.pivot.y + rt.anchoredPosition.y - h * rt.pivot.y, w, h);
        }
        // Sends an event to the handlers on one GameObject, skipping disabled behaviours, as Unity's ExecuteEvents does
        // (which also logs a handler's exception and goes on).
        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null)
                return;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    try
                    {
                        call(h);
                    }
                    catch (Exception e)
                    {
                        EngineHost.exceptionCount++;
                        Debug.LogException(e);
                    }
        }

        // The host's side: a left click on a UI object, as Unity's input module delivers it: pointer enter, a press (which
        // moves the selection: a Selectable selects itself), release, click, exit. Buttons then fire onClick, toggles flip,
        // input fields take the focus. Returns false when the object is inactive or not interactable.
        public static bool HostClick(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable())
                return false;
            var data = new PointerEventData(current) { position = Input.mousePosition };
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            if (current != null && current.currentSelectedGameObject != go)
                current.SetSelectedGameObject(null);
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            return true;
        }
        // The host's side: clicking a dropdown, then the item at index in its list.
        public static bool HostChooseDropdown(Dropdown d, int index)
        {
            if (d == null || !HostClick(d.gameObject))
                return false;
            d.value = index;
            return true;
        }
        // The host's side: typing into the focused input field; '\n' is Enter, which ends the edit (onEndEdit).
        public static void HostType(string text)
        {
            foreach (InputField f in FindObjectsOfType<InputField>())
                if (f.isFocused)
                {
                    f.Type(text);
                    return;
                }
        }
    }
}
