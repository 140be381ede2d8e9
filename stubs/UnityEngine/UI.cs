// Stand-in for the Unity engine: UnityEngine.UI. The widgets keep their values and fire their UnityEvents as in Unity; nothing is drawn.
using System;
using System.Collections.Generic;
namespace UnityEngine.UI
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public abstract class MaskableGraphic : Graphic
    {
    }
    public class Text : MaskableGraphic
    {
        string shown = "";
        public string text
        {
            get => shown;
            set => shown = value ?? "";
        }
    }
    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
        // The sprite's size in pixels, one canvas unit a pixel.
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Only the interactable flag is read here; Unity's IsInteractable is also false when a
        /// parent CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() => interactable;
        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
        // As in Unity, pressing an interactable selectable selects it.
        public virtual void OnPointerDown(PointerEventData e)
        {
            if (IsInteractable())
                Select();
        }
        public virtual void OnSelect(BaseEventData e)
        {
        }
        public virtual void OnDeselect(BaseEventData e)
        {
        }
    }
    // The widgets' events are read-only (Instantiate leaves read-only fields alone), so a clone starts without the
    // listeners added at run time, as in Unity.
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData e)
        {
            // Unity ignores clicks by any mouse button but the left; this stub takes every click,
            // since its pointer data carries no button.
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }
        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();
        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup = value;
                if (value != null && on && IsActive())
                    value.NotifyToggleOn(this);
            }
        }
        // As in Unity: turning on turns the rest of the group off, and in a group that may not be all off the last one stays on.
        // onValueChanged fires whenever the value is set to something new.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive() && (on || !toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(on);
            }
        }
        public void OnPointerClick(PointerEventData e)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        // The group's toggles are the active, enabled toggles that name it, as Unity registers them.
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in FindObjectsOfType<Toggle>())
                if (t.group == this && t != toggle)
                    t.isOn = false;
        }
        public bool AnyTogglesOn() => Array.Exists(FindObjectsOfType<Toggle>(), t => t.group == this && t.isOn);
    }
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }
        float current, min, max = 1;
        public SliderEvent onValueChanged { get; private set; } = new SliderEvent();
        // Kept within the range (also when the range changes); onValueChanged fires when the value changes.
        public float value
        {
            get => current;
            set => Set(value);
        }
        public float minValue
        {
            get => min;
            set
            {
                min = value;
                Set(current);
            }
        }
        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                Set(current);
            }
        }
        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current)
                return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
    public class Scrollbar : Selectable
    {
        float current;
        public float value
        {
            get => current;
            // Only clamped to 0..1 here; Unity's Scrollbar also rounds to numberOfSteps and fires
            // onValueChanged when the value changes.
            set => current = Mathf.Clamp01(value);
        }
    }
    public class ScrollRect : UIBehaviour
    {
        public Scrollbar verticalScrollbar { get; set; }
    }
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard, Autocorrected, IntegerNumber
        }
        public class SubmitEvent : UnityEvent<string>
        {
        }
        public class OnChangeEvent : UnityEvent<string>
        {
        }
        string current = "";
        public SubmitEvent onEndEdit { get; private set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; private set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public Graphic placeholder { get; set; }
        public Text textComponent { get; set; }
        public bool isFocused { get;
            private set; }
        // As in Unity: cut to the character limit, integer fields keep digits and a leading '-'; onValueChanged fires.
        public string text
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                string v = value ?? "";
                if (contentType == ContentType.IntegerNumber)
                {
                    string kept = "";
                    for (int i = 0; i < v.Length && (characterLimit <= 0 || i < characterLimit); i++)
                        if (Accepts(kept, v[i]))
                            kept += v[i];
                    v = kept;
                }
                else if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                Show(v);
            }
        }
        bool Accepts(string before, char c) => contentType != ContentType.IntegerNumber || c >= '0' && c <= '9' || c == '-' && before.Length == 0;
        // The text component shows the text; the placeholder shows while it is empty.
        void Show(string v)
        {
            current = v;
            if (textComponent != null)
                textComponent.text = v;
            if (placeholder != null)
                placeholder.enabled = v.Length == 0;
            onValueChanged.Invoke(v);
        }
        public void ActivateInputField()
        {
            // The focus is taken at once here; Unity's ActivateInputField only marks the field to
            // activate on its next LateUpdate, so isFocused turns true a frame later there.
            if (IsActive() && IsInteractable())
                isFocused = true;
        }
        public void DeactivateInputField()
        {
            if (!isFocused)
                return;
            isFocused = false;
            onEndEdit.Invoke(current);
        }
        // Typed characters go in one by one (each fires onValueChanged); '\n' or '\r' is Enter, which ends the edit.
        internal void Type(string typed)
        {
            foreach (char c in typed)
            {
                if (!isFocused)
                    return;
                if (c == '\n' || c == '\r')
                    DeactivateInputField();
                else if ((characterLimit <= 0 || current.Length < characterLimit) && Accepts(current, c))
                    Show(current + c);
            }
        }
        public void OnPointerClick(PointerEventData e) => ActivateInputField();
        public override void OnSelect(BaseEventData e) => ActivateInputField();
        public override void OnDeselect(BaseEventData e) => DeactivateInputField();
        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string t)
            {
                text = t;
            }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int>
        {
        }
        int current;
        public List<OptionData> options { get; private set; } = new List<OptionData>();
        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; private set; } = new DropdownEvent();
        // As in Unity: kept within the options; when it changes the caption shows the chosen option and onValueChanged fires.
        public int value
        {
            get => current;
            set
            {
                if (value == current || options.Count == 0)
                    return;
                current = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }
        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(current, 0, options.Count - 1)].text ?? "" : "";
        }
        public void AddOptions(List<string> o)
        {
            foreach (string s in o)
                options.Add(new OptionData(s));
            RefreshShownValue();
        }
        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            RefreshShownValue();
        }
    }
    public class GridLayoutGroup : UIBehaviour
    {
        /// <summary>
        /// Cell size and spacing are only stored in this stub; Unity's GridLayoutGroup places and
        /// sizes its children by them.
        /// </summary>
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
}
