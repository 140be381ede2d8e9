using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// A button of the map editor's item catalogue bar. Turning it on picks its map item for
    /// placing; cancelling the placement turns it off again.
    /// </summary>
    public class ItemButton : MonoBehaviour
    {
        public Toggle toggle;
        public Text labelText;
        public Image iconImage;

        [HideInInspector]
        public MapItem item;

        public string label { set { labelText.text = value; } }
        public Sprite image { set { iconImage.sprite = value; } }

        private void Awake()
        {
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    BuildEditMode.BuildItemSelected(item, () => toggle.isOn = false);
                }
            });
        }
    }
}
