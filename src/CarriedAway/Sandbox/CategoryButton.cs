using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// A tab of the map editor's item catalogue bar. Turning it on shows its category's item
    /// buttons in the shared scroll view and hides the other categories' buttons.
    /// </summary>
    public class CategoryButton : MonoBehaviour
    {
        public Toggle toggleComp;
        public Text labelText;
        public Image iconImage;

        [HideInInspector]
        public MapItemCategory category;
        [HideInInspector]
        public Transform thisItemsParent;
        [HideInInspector]
        public Transform thisScrollView;

        private bool mSelecting = false;

        public string label { set { labelText.text = value; } }
        public Sprite image { set { iconImage.sprite = value; } }

        private void Awake()
        {
            // A player's click on the tab counts as a click with sound.
            toggleComp.onValueChanged.AddListener(isOn =>
            {
                if (isOn && !mSelecting)
                {
                    OnButtonClick(true);
                }
            });
        }

        /// <summary>
        /// Turns the tab on and shows its items. The first selection, made by the bar itself,
        /// passes false so no click sound plays.
        /// </summary>
        public void OnButtonClick(bool playSound)
        {
            mSelecting = true;
            toggleComp.isOn = true;
            mSelecting = false;

            if (playSound)
            {
                AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);
            }

            // Every category's item container sits under the same parent, the scroll view's
            // content, and only this one stays shown.
            foreach (Transform items in thisItemsParent.parent)
            {
                items.gameObject.SetActive(items == thisItemsParent);
            }
        }

        /// <summary>
        /// Sizes the item container to its buttons, the same way the bar sizes the category row
        /// (count times (cell plus spacing) plus one spacing), and to the scroll view's height.
        /// </summary>
        public void SetTemplateSize()
        {
            GridLayoutGroup grid = thisItemsParent.GetComponent<GridLayoutGroup>();
            RectTransform rect = thisItemsParent.GetComponent<RectTransform>();
            float height = thisScrollView.GetComponent<RectTransform>().sizeDelta.y;
            int count = thisItemsParent.childCount;
            rect.sizeDelta = new Vector2(count * (grid.cellSize.x + grid.spacing.x) + grid.spacing.x, height);
        }
    }
}
