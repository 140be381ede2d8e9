using CarriedAway.Cursors;
using CarriedAway.InputControls;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CarriedAway.UI
{
   /// <summary>
   /// While an input field is selected, uiPanelHasFocus is set so game input can tell typing is
   /// happening.
   /// </summary>
   public class InputFieldFocus : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler,IPointerExitHandler
   {
      public void OnSelect(BaseEventData eventData)
      {
         InputManager.uiPanelHasFocus = true;
      }

      public void OnDeselect(BaseEventData eventData)
      {
         InputManager.uiPanelHasFocus = false;
      }

      public void OnPointerEnter(PointerEventData eventData)
      {
         // Subscribes only while hovered, so the writing cursor is requested every input tick
         // until the pointer leaves or the field is disabled.
         InputManager.Subscribe(hovering, ActionPriority.Low);
      }

      public void OnPointerExit(PointerEventData eventData)
      {
         InputManager.UnSubscribe(hovering, ActionPriority.Low);
      }

      // A field hidden or destroyed under the pointer gets no exit event; the next enter subscribes again.
      void OnDisable()
      {
         InputManager.UnSubscribe(hovering, ActionPriority.Low);
      }

      void hovering()
      {
         CursorManager.AddWritingCursor();
      }
   }
}
