/*
 * Full-screen blocker that pauses time while shown. When it is clicked, or dismissed by the cancel
 * or selection-box input, it runs its toHideEvent and then hides and unpauses. Awake hides it at
 * once, so the scene starts with it inactive and time unpaused.
 */
using CarriedAway.InputControls;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.UI
{
    public class ActionBlocker : SingletonA<ActionBlocker>
    {
        public UnityEvent toHideEvent;

        Button mButton;

        void Awake()
        {
            mButton = GetComponent<Button>();
            mButton.onClick.AddListener(onClick);

            Hide();
        }

        void OnEnable()
        {
            // Input is heard only while the blocker is active, since showing and hiding toggle
            // this object.
            InputManager.Subscribe(inputEvents, ActionPriority.High);
        }

        void OnDisable()
        {
            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
        }

        public static void Show()
        {
            TimeManager.Pause();
            SetState(true);
        }

        public static void Hide()
        {
            TimeManager.UnPause();
            SetState(false);
        }

        public static void SetState(bool state)
        {
            SingletonA<ActionBlocker>.instance.gameObject.SetActive(state);
        }

        void inputEvents()
        {
            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, true)
                || InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, true, true))
            {
                InputManager.UseControl(InputControl.CancelCurrentOperation);
                onClick();
            }
        }

        void onClick()
        {
            // Listeners run before Hide, so they see time still paused.
            toHideEvent.Invoke();
            Hide();
        }
    }
}
