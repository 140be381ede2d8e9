using CarriedAway.Sandbox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.Builder
{
    /// <summary>
    /// Row in the map editor settings that shows and edits the maximum count of one graph item
    /// resource.
    /// </summary>
    public class ResourceGraphItemMaxTextBox : MonoBehaviour
    {
        public GraphItemType resourceType;
        public Image icon;
        public Text label;

        public InputField input;
        public Button plus;
        public Button minus;

        void OnEnable()
        {
            // Keeps the box in step with the settings whenever they change, for example after plus
            // or minus, and catches up on changes made while it was disabled.
            EventManager.StartListening(GameEvent.MapEditorSettingsUpdated, getSetting);
            getSetting();
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.MapEditorSettingsUpdated, getSetting);
        }

        void Awake()
        {
            // Integer content and a limit of three characters keep typed values within 0 to 999 or
            // a leading minus sign.
            input.contentType = InputField.ContentType.IntegerNumber;
            input.characterLimit = 3;
            input.onEndEdit.AddListener(endEdit);

            plus.onClick.AddListener(increaseResource);
            minus.onClick.AddListener(decreaseResource);
        }

        // Use this for initialization
        void Start()
        {
            getSetting();
        }

        public void SetResourceType(GraphItemType type, Sprite sprite)
        {
            resourceType = type;
            icon.sprite = sprite;
            label.text = ResourceManager.GetResourcePrefab<GraphItem>(type).label.Get();
        }

        void setValue(int value)
        {
            // A negative stored maximum is shown as an empty box rather than a number.
            input.text = (value < 0) ? string.Empty : value.ToString();
        }

        void getSetting()
        {
            setValue(LevelSettingsEditorMode.GetResourceMax(resourceType));
        }

        void endEdit(string value)
        {
            try
            {
                // An empty or non-numeric entry throws here and is logged; the stored value stays
                // unchanged and the box shows it again.
                int val = int.Parse(value);

                LevelSettingsEditorMode.SetResourceMax(resourceType, val);
            }
            catch (System.Exception)
            {
                Debug.LogFormat("Given value ({0}) for max number of  {1}  was not an integer", value, resourceType);
                getSetting();
            }
        }

        public void increaseResource()
        {
            LevelSettingsEditorMode.IncreaseResource(resourceType);
        }

        public void decreaseResource()
        {
            LevelSettingsEditorMode.DecreaseResource(resourceType);
        }
    }
}
