/*
 * Edits the stored amount of one map item type through a three-digit integer box with plus and
 * minus buttons, sending every change to MapItemResourceManager. The box reads the amount back
 * once at Start and again whenever MapEditorSettingsUpdated is raised, so what it shows is the
 * manager's value, not what was typed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.Sandbox
{
    public class ResourceMapItemTextBox : MonoBehaviour
    {
        public MapItemType resourceType;
        public Image icon;
        public Text label;

        public InputField input;
        public Button plus;
        public Button minus;

        void Awake()
        {
            // Subscribed in Awake and removed only in OnDestroy, so the box keeps refreshing while
            // it is disabled.
            EventManager.StartListening(GameEvent.MapEditorSettingsUpdated, getSetting);

            input.contentType = InputField.ContentType.IntegerNumber;
            // With the integer content type this allows at most 999, or -99 with a sign.
            input.characterLimit = 3;
            input.onEndEdit.AddListener(endEdit);

            plus.onClick.AddListener(increaseResource);
            minus.onClick.AddListener(decreaseResource);
        }

        void OnDestroy()
        {
            EventManager.StopListening(GameEvent.MapEditorSettingsUpdated, getSetting);
        }

        // Use this for initialization
        void Start()
        {
            getSetting();
        }

        /// <summary>
        /// This does not read the amount; that happens at Start and on each settings event.
        /// </summary>
        public void SetResourceType(MapItemType type, Sprite sprite)
        {
            resourceType = type;
            icon.sprite = sprite;
            label.text = MapItemResourceManager.GetMapItem(type).label;
        }

        void setValue(int value)
        {
            // A negative amount is shown as an empty box.
            input.text = (value < 0) ? string.Empty : value.ToString();
        }

        void getSetting()
        {
            setValue(MapItemResourceManager.GetResourceAmount(resourceType));
        }

        void endEdit(string value)
        {
            try
            {
                // A parse failure is logged, and the box shows the kept amount again.
                int val = int.Parse(value);

                MapItemResourceManager.SetResourceAmount(resourceType, val);
            }
            catch (System.Exception)
            {
                Debug.LogFormat("Given value ({0}) for max number of  {1}  was not an integer", value, resourceType);
                getSetting();
            }
        }

        public void increaseResource()
        {
            MapItemResourceManager.IncreaseResource(resourceType);
        }

        public void decreaseResource()
        {
            MapItemResourceManager.DecreaseResource(resourceType);
        }
    }
}
