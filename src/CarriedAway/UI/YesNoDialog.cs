using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.UI
{
    /// <summary>
    /// Asks a question with a yes and a no button.
    /// </summary>
    public class YesNoDialog : UIPopup
    {
        public string title;
        public UnityAction yesCallback;
        public UnityAction noCallback;

        public Text titleText;
        public Button yesButton;
        public Button noButton;

        public override void OnShow()
        {
            base.OnShow();
            titleText.text = title;
            // The dialog is reused, so the listeners of an earlier question are cleared first.
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(yesCallback);
            noButton.onClick.AddListener(noCallback);
        }
    }
}
