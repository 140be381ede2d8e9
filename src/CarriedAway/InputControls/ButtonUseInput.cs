/*
 * Makes a click on the Button on this same object mark the control set in ic as used, through
 * InputManager; the listener is added once in Awake.
 */
using UnityEngine;

namespace CarriedAway.InputControls
{
    public class ButtonUseInput : MonoBehaviour
    {
        public InputControl ic;

        private UnityEngine.UI.Button button;

        void Awake()
        {
            button = GetComponent<UnityEngine.UI.Button>();
            button.onClick.AddListener(UseControl);
        }

        public void UseControl()
        {
            InputManager.UseControl(ic);
        }
    }
}
