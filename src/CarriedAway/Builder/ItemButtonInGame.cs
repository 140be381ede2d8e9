using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A build-mode button for one limited map item. Pressing it starts placing that item, while
    /// any of its stock is left.
    /// </summary>
    public class ItemButtonInGame : MonoBehaviour
    {
        public Image icon;
        public Text labelText;

        public Sprite image
        {
            set { icon.sprite = value; }
        }

        public string label
        {
            set { labelText.text = value; }
        }

        public MapItem item { get; set; }

        public void Init()
        {
            GetComponent<Button>().onClick.AddListener(createItem);
        }

        void createItem()
        {
            if (InGameMapItemEditor.MapItemAmount(item) < 1)
            {
                AkSoundEngine.PostEvent("Play_ToolSelect_Error", gameObject);
                return;
            }

            AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);
            InGameMapItemEditor.CreateNewItem(item);
        }
    }
}
