using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.UI
{
    /// <summary>
    /// Asks for a file name, with two buttons.
    /// </summary>
    public class SaveDialog : UIPopup
    {
        public string initFilename;
        public string button1Label;
        public string button2Label;
        public UnityAction button1Callback;
        public UnityAction button2Callback;

        public InputField fileNameInput;
        public Text button1Text;
        public Text button2Text;
        public Button button1;
        public Button button2;

        /// <summary>
        /// The name typed so far.
        /// </summary>
        public string fileName
        {
            get { return fileNameInput.text; }
        }

        public override void OnShow()
        {
            base.OnShow();
            fileNameInput.text = initFilename;
            button1Text.text = button1Label;
            button2Text.text = button2Label;
            // The dialog is reused, so the listeners of an earlier use are cleared first.
            button1.onClick.RemoveAllListeners();
            button2.onClick.RemoveAllListeners();
            button1.onClick.AddListener(button1Callback);
            button2.onClick.AddListener(button2Callback);
        }
    }
}
