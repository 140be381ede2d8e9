using UnityEngine;

namespace CarriedAway.UI
{
    /// <summary>
    /// A dialog that UIPopupManager hands out. The caller fills in its fields, then calls OnShow.
    /// </summary>
    public class UIPopup : MonoBehaviour
    {
        /// <summary>
        /// Shows the popup. Subclasses copy their fields into the UI here.
        /// </summary>
        public virtual void OnShow()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
