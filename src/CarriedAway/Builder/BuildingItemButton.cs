/*
 * Drives one build-palette button for a single resource type: it shows how many pieces of that
 * type can still be placed, greys itself out when none remain, and on click, pointer press or its
 * bound key selects that type for placement. The maximum is fetched from level settings on enable,
 * on map load and on entry to build mode, while the remaining count is redrawn on each graph edit.
 * Listeners and the input subscription are added in OnEnable and removed in both OnDisable and
 * OnDestroy.
 */
using CarriedAway.InputControls;
using CarriedAway.Sandbox;
using CarriedAway.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using CarriedAway.UI;

namespace CarriedAway.Builder
{
    public class BuildingItemButton : MonoBehaviour, IPointerDownHandler
    {
        public Color disabledColour;

        public Image icon;
        public Text resourceCountText;
        public Image numberImage;

        public GameEvent clickEvent;

        public GraphItemType resourceType;
        public GraphType graphType;

        public InputControl keyBinding;

        public string SFXName;

        Toggle mToggle;
        Image mImage;
        /// <summary>
        /// Placement cap from level settings: -1 means unlimited, 0 means none, otherwise it is the
        /// total allowed on the graph.
        /// </summary>
        int mMaxAvailable;

        void Awake()
        {
            mToggle = GetComponent<Toggle>();
            mImage = GetComponent<Image>();
            GraphItem prefab = ResourceManager.GetResourcePrefab<GraphItem>(resourceType, graphType);
            // Tooltip reads as the prefab's label, a line break, then the graph's cost caption and
            // the prefab's cost.
            GetComponent<MouseOverTooltip>().overrideText = string.Format("{0} \n {1}:{2}", prefab.label, SingletonA<Graph>.instance.costString, prefab.costString);
        }

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.MapLoaded, getNewMax);
            EventManager.StartListening(GameEvent.BuildModeEntering, getNewMax);
            EventManager.StartListening(GameEvent.EditedGraph, updateText);
            InputManager.Subscribe(inputEvents, ActionPriority.High);
            // Refreshes at once so the button is correct even when no map or build-mode event
            // follows.
            getNewMax();
        }

        void OnDestroy()
        {
            EventManager.StopListening(GameEvent.MapLoaded, getNewMax);
            EventManager.StopListening(GameEvent.BuildModeEntering, getNewMax);
            EventManager.StopListening(GameEvent.EditedGraph, updateText);
            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.MapLoaded, getNewMax);
            EventManager.StopListening(GameEvent.BuildModeEntering, getNewMax);
            EventManager.StopListening(GameEvent.EditedGraph, updateText);
            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
        }

        void inputEvents()
        {
            if (InputManager.GetControl(keyBinding, InputEventType.DOWN))
            {
                Activate();
            }
        }

        void getNewMax()
        {
            mMaxAvailable = LevelSettingsEditorMode.GetResourceMax(resourceType);
            updateText();
        }

        public void TriggerEvent()
        {

        }

        void updateText()
        {
            mToggle.enabled = true;
            string label;
            bool on;
            if (mMaxAvailable == -1) //Unlimited piece
            {
                label = string.Empty;
                numberImage.enabled = false;
                on = true;
            }
            else if (mMaxAvailable == 0)
            {
                label = "0";
                numberImage.enabled = false;
                on = false;
            }
            else
            {
                // Remaining is the cap minus pieces already on the graph, clamped at zero; with a
                // cap of 3 and 1 placed it shows 2, and with 5 placed it shows 0 and the button
                // turns off.
                int available = Mathf.Max(mMaxAvailable - Graph.CountType(resourceType), 0);
                bool toggle = available > 0;
                label = string.Format("{0}", available);
                on = toggle;
                numberImage.enabled = true;
            }
            mToggle.enabled = on;
            // A button that turns off is also unselected, while one that stays on keeps its
            // current selection.
            mToggle.isOn = on ? mToggle.isOn : false;
            icon.color = on ? Color.white : disabledColour;
            resourceCountText.text = label;
        }

        public void Activate()
        {
            // Disabled buttons only play the error sound, so keys and clicks cannot select an
            // exhausted type.
            if (!mToggle.enabled)
            {
                AkSoundEngine.PostEvent("Play_ToolSelect_Error", gameObject);
                return;
            }
            InGameMapItemEditor.DeleteGhost();
            AkSoundEngine.PostEvent(SFXName, gameObject);
            ResourceManager.SetItemType(resourceType, graphType);
            mToggle.isOn = true;
            EventManager.TriggerEvent(clickEvent);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Activate();
        }
    }
}
