using CarriedAway.Lang;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CarriedAway.Tooltip
{
    /// <summary>
    /// Shows a text while the pointer is over this UI element: overrideText if set, otherwise the
    /// string of languageKey in the current language.
    /// </summary>
    public class MouseOverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool isEnabled = true;
        public string overrideText;
        public StringSet.LanguageKey languageKey;

        /// <summary>
        /// The tooltip's text; its object is switched on while the tooltip shows.
        /// </summary>
        public Text tooltipText;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isEnabled)
            {
                return;
            }
            tooltipText.text = string.IsNullOrEmpty(overrideText) ? languageKey.Get() : overrideText;
            tooltipText.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            tooltipText.gameObject.SetActive(false);
        }
    }
}
