/*
 * Handles click and rectangle-drag selection of scene objects whose types other classes have
 * registered, together with callbacks. InputManager calls inputControls each frame. It refreshes
 * the hovered object, shows the toolbox that matches the selection, and routes press, click and
 * release of the SelectionBox or DrawAndBuild controls into StartBox, click and StopBox. While a
 * box is open, checkObjectsWithinBounds adds or drops candidates by their viewport position, and
 * OnGUI draws the rectangle. findAllObjectsOfType rebuilds the candidate list mObjects when a box
 * starts, when registrations change and on select-all, and the registered callbacks run after
 * selections, full deselections and box stops. The SelectionTool button component arms tool mode
 * and hands its image to the box for colouring.
 */
using CarriedAway.CameraControls;
using CarriedAway.Cursors;
using CarriedAway.Highlighting;
using CarriedAway.InputControls;
using CarriedAway.UI;
using CarriedAway.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.Selection
{
    /// <summary>
    /// Selects the objects within rectangular screen boundaries.
    /// The selection box is drawn from where the button is pressed to where it is released.
    /// </summary>
    public class SelectionBox : SingletonA<SelectionBox>
    {
        /// <summary>
        /// Translucent white fill painted inside the dragged rectangle by OnGUI; the border colour
        /// below is opaque and drawn 2 pixels wide.
        /// </summary>
        Color SelectionBoxFill = new Color(1f, 1f, 1f, 0.25f);
        Color SelectionBoxBorder = new Color(1f, 1f, 1f);
        /// <summary>
        /// Recoloured by SetColourSelectionTool; pressing a SelectionTool button replaces it with
        /// that button's own image.
        /// </summary>
        public Image selectionToolImage;

        private bool mCanSelect = false;
        /// <summary>
        /// Write-only switch; setting it false also ends any box in progress, so the callbacks run
        /// and OnGUI stops drawing the rectangle.
        /// </summary>
        public static bool CanSelect
        {
            set
            {
                instance.mCanSelect = value;

                if (!value)
                {
                    StopBox();
                }
            }
        }

        private bool mSelectionBoxStarted = false;
        /// <summary>
        /// True from StartBox until StopBox, letting other classes tell whether a drag is under
        /// way.
        /// </summary>
        public static bool SelectionBoxStarted
        {
            get { return instance.mSelectionBoxStarted; }
        }
        /// <summary>
        /// Screen position where the current box began; one corner of both the drawn rectangle and
        /// the bounds test.
        /// </summary>
        private Vector3 startPos;
        private Vector3 endPos;
        private Vector3 clickPos; 
        /// <summary>
        /// Read from the held AdditiveSelection control every input frame; when true, new boxes and
        /// clicks add to the current selection instead of replacing it.
        /// </summary>
        private bool additiveSelection;
        /// <summary>
        /// Type of the most recently selected object; once set, a drag only touches objects of this
        /// type, and a non-additive StartBox resets it to empty. It also picks which toolbox is
        /// shown.
        /// </summary>
        private ItemType currentSelectionType = ItemType.empty;

        /// <summary>
        /// First candidate whose position falls within 20 pixels of the cursor, or null;
        /// UISelection reads it each frame to frame the hovered object.
        /// </summary>
        public static ObjectInteraction objectUnderMouse;

        /// <summary>
        /// The bool that determines if the player can select the given object types.
        /// </summary>
        public static bool ObjectsCanBeSelected;

        /// <summary>
        /// Bool used when multiple objects are being selected in the same manner, areas of map/graph.
        /// </summary>
        public static bool SelectionTool;

        /// <summary>
        /// List of types currently being selected. 
        /// If empty or null, the player doesn't select any object at all.
        /// This class is used by several other classes which dictate what can be selected.
        /// </summary>
        private List<Type> mSelectionTypes = new List<Type>();

        /// <summary>
        /// List of methods to be called when a selection has been made.
        /// The classes that set the types outlines above have additional methods to be performed when a selection has been made.
        /// </summary>
        private List<UnityAction> mSelectionActions = new List<UnityAction>();

        /// <summary>
        /// Current selection; Select keeps its entries unique.
        /// </summary>
        private List<ObjectInteraction> selectedItems = new List<ObjectInteraction>();

        /// <summary>
        /// All objects of the corresponding types above.
        /// </summary>
        private List<ObjectInteraction> mObjects = new List<ObjectInteraction>();

        private int highlightLayer;
        
        void Awake()
        {
            highlightLayer = LayerMask.NameToLayer("highlight");
            // Goes through the property setter, so StopBox runs too; it returns at once because no
            // box has started yet.
            CanSelect = true;
        }

        void OnEnable()
        {
            // inputControls is driven by InputManager rather than by Update, at low priority.
            InputManager.Subscribe(inputControls, ActionPriority.Low);
        }

        void Start()
        {
            selectedItems = new List<ObjectInteraction>();
            currentSelectionType = ItemType.empty;
        }

        void inputControls()
        {
            ObjectsCanBeSelected = true;
            // Hover detection runs before the early return, so objectUnderMouse stays current even
            // when nothing can be selected.
            checkObjectUnderMouse();

            // With no registered types, or with CanSelect off, the toolbox is left alone and no
            // selection input is handled this frame.
            if (mSelectionTypes.Count == 0 || !mCanSelect)
                return;

            // The toolbox follows the type of the latest selected item: graph items get the graph
            // tools and every other type gets the map tools.
            if (selectedItems.Count > 0)
            {
                if (currentSelectionType == ItemType.graphItem)
                    ToolBoxManager.GraphItemsSelected();
                else
                    ToolBoxManager.MapItemsSelected();
            }
            else
            {
                ToolBoxManager.TurnOff();
            }

            additiveSelection = InputManager.GetControl(InputControl.AdditiveSelection, InputEventType.HOLD, true, true);

            // Holding the additive key switches tool mode on; it then stays on until a click or a
            // release turns it off.
            SelectionTool |= additiveSelection;

            // In tool mode DrawAndBuild acts as the selection button, and each handled event is
            // marked with UseControl before acting.
            if (SelectionTool)
            {
                CursorManager.AddSelectionBoxCursor();
                SetColourSelectionTool(new Color(1f, 0.8f, 0));

                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, true, false))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    StartBox();
                }

                // A click ends tool mode after its single pick, and releasing either key ends the
                // box and tool mode together.
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.CLICK, true, false))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    click();
                    SelectionTool = false;
                    SetColourSelectionTool(Color.white);
                }

                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, true, false) ||
                    InputManager.GetControl(InputControl.AdditiveSelection, InputEventType.UP, true, true))
                {
                    StopBox();
                    SetColourSelectionTool(Color.white);
                    SelectionTool = false;
                }
            }

            // The regular SelectionBox control follows the same click, press and release pattern,
            // whether or not tool mode is on.
            if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.CLICK, true, true))
            {
                click();
            }

            if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, true, false))
            {
                StartBox();
            }

            if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.UP, true, true))
            {
                StopBox();
            }

            // While dragging, the selection is recomputed every frame, so objects that leave the
            // rectangle drop out again unless the drag is additive.
            if (mSelectionBoxStarted)
            {
                CursorManager.AddSelectionBoxCursor();
                checkObjectsWithinBounds();
            }

            // Select-all only acts while the camera is in its 2D mode.
            if (InputManager.GetControl(InputControl.SelectAll, InputEventType.DOWN, false, false))
            {
                if (CameraController.CurrentMode == CameraController.CameraMode.TwoD)
                {
                    SelectAll();
                }
            }

            // Cancel is consumed only when it actually ends a box, so other handlers still see it
            // otherwise.
            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, false, false))
            {
                if (mSelectionBoxStarted)
                {
                    StopBox();
                    InputManager.UseControl(InputControl.CancelCurrentOperation);
                }
            }
        }
        
        void OnGUI()
        {
            if (mSelectionBoxStarted)
            {
                // Rectangle from the press point to the current cursor, rebuilt on every GUI
                // event.
                Rect r = ScreenUtility.GetScreenRect(startPos, InputManager.screenPosition);

                ScreenUtility.DrawScreenRect(r, SelectionBoxFill);
                ScreenUtility.DrawScreenRectBorder(r, 2, SelectionBoxBorder);
            }
        }

        /// <summary>
        /// Add the given type to the selection box to be selected.
        /// The callback will be invoked when a selection has been made.
        /// </summary>
        public static void AddSelectionTypeAndAction(Type type, UnityAction selectionCallback)
        {
            // The candidate list is rebuilt at once, and the selection is cleared with callbacks,
            // so the newly added callback already runs here.
            instance.mSelectionTypes.Add(type);
            instance.findAllObjectsOfType();
            instance.mSelectionActions.Add(selectionCallback);
            Deselect(true);
        }

        /// <summary>
        /// Remove the given type from the selection box so it can't be selected.
        /// The callback won't be invoked.
        /// </summary>
        public static void RemoveSelectionTypeAndAction(Type type, UnityAction selectionCallback)
        {
            // List.Remove drops only the first matching entry, so a type or callback registered
            // twice stays registered once.
            instance.mSelectionTypes.Remove(type);
            instance.findAllObjectsOfType();
            instance.mSelectionActions.Remove(selectionCallback);
            Deselect(true);
        }

        #region Public Methods
 
        public static void StartBox()
        {
            // The outline colour is set before this box outlines any object.
            OutlineSystem.outlineColor = OutlineSystem.notConnected;
		
            // Candidates are refreshed so that objects created since the last refresh can be
            // picked by this drag.
            instance.findAllObjectsOfType();
            instance.startPos = InputManager.screenPosition;
            instance.mSelectionBoxStarted = true;

            // A non-additive box starts from an empty selection with no type filter, while an
            // additive box keeps both.
            if (!instance.additiveSelection)
            {
                instance.currentSelectionType = ItemType.empty;
                Deselect(true);
            }
        }

        /// <summary>
        /// Stops the selection box. 
        /// </summary>
        public static void StopBox()
        {
            // The guard means the callbacks run once per started box, however often StopBox is
            // called.
            if (!instance.mSelectionBoxStarted)
                return;

            instance.mSelectionBoxStarted = false;
            foreach (UnityAction selectionAction in instance.mSelectionActions)
            {
                selectionAction.Invoke();
            }
        }

        public static List<T> GetSelectedObjects<T>() where T : class
        {
            // Keeps the non-null items that have a T on themselves or a parent and returns that T;
            // for example, an item whose parent carries T yields the parent's T.
            return instance.selectedItems.FindAll(
                delegate (ObjectInteraction e)
                {
                    return e != null && e.GetComponentInParent<T>() != null;
                }).ConvertAll(
                delegate (ObjectInteraction e)
                {
                    return e.GetComponentInParent<T>();
                });
        }

        #endregion

        #region Methods

        void click()
        {
            // Any box in progress is stopped first, so its callbacks run before the click's own
            // result.
            StopBox();

            if (!additiveSelection)
                Deselect(true);

            // A zero-direction circle cast returns every 2D collider overlapping a circle of
            // mouseRadius around the cursor in world space.
            var hits = Physics2D.CircleCastAll(InputManager.worldPosition, InputManager.mouseRadius, Vector2.zero);

            ObjectInteraction closestInteraction = null;
            // Only candidates nearer than 1000 world units are picked, and the strict comparison
            // keeps the first of two equally near hits.
            float closestDist = 1000;

            foreach (RaycastHit2D hit in hits)
            {
                // The hit must carry a selectable ObjectInteraction on itself or a child, and that
                // component must be one of the current candidates.
                ObjectInteraction interaction = hit.collider.gameObject.GetComponentInChildren<ObjectInteraction>();

                if (interaction != null && interaction.selectable && mObjects.Contains(interaction))
                {
                    float d = Vector2.Distance(interaction.gameObject.transform.position, InputManager.worldPosition);
                    if (d < closestDist)
                    {
                        closestDist = d;
                        closestInteraction = interaction;
                    }
                }
            }

            if (closestInteraction != null)
            {
                // With the additive key held, clicking an already selected object toggles it off
                // and tells the callbacks; otherwise selecting again is a no-op.
                if (selectedItems.Contains(closestInteraction) && additiveSelection)
                {
                    Deselect(closestInteraction);
                    foreach (UnityAction selectionAction in mSelectionActions)
                    {
                        selectionAction.Invoke();
                    }
                }
                else
                    Select(closestInteraction);
            }
        }

        /// <summary>
        /// Shows or hides an object's outline; null is ignored.
        /// </summary>
        private void updateOutline(bool outline, ObjectInteraction obj)
        {
            if (obj == null)
            {
                return;
            }

            if (outline)
            {
                obj.On();
            }
            else
            {
                obj.Off();
            }
        }

        /// <summary>
        /// Select all the gameObjects in the given list.
        /// </summary>
        public static void Select(List<GameObject> gos, bool selectionActionCallback = true)
        {
            foreach (GameObject go in gos)
            {
                // Each GameObject resolves to the first ObjectInteraction on itself or its
                // children, and with the flag set the callbacks run once per newly added object.
                instance.Select(go.GetComponentInChildren<ObjectInteraction>(), selectionActionCallback);
            }
        }
        /// <summary>
        /// Select the given objectInteraction.
        /// </summary>
        public static void Select(ObjectInteraction obj)
        {
            instance.Select(obj, true);
        }
        /// <summary>
        /// Select all the objectInteractions in the given list.
        /// </summary>
        public static void Select(List<ObjectInteraction> objs)
        {
            foreach (ObjectInteraction obj in objs)
            {
                instance.Select(obj, true);
            }
        }

        /// <summary>
        /// Select the given objectInteraction.
        /// </summary>
        public void Select(ObjectInteraction obj, bool selectionActionCallback = true)
        {
            // Null, already selected or unselectable objects change nothing and invoke no
            // callback.
            if (obj == null)
            {
                return;
            }

            if (!selectedItems.Contains(obj) && obj.selectable)
            {
                selectedItems.Add(obj);
                updateOutline(true, obj);

                // The latest selection sets the drag type filter and the toolbox that
                // inputControls shows.
                currentSelectionType = obj.type;

                if (mSelectionActions.Count > 0 && selectionActionCallback)
                {
                    foreach (UnityAction selectionAction in mSelectionActions)
                    {
                        selectionAction.Invoke();
                    }
                }
            }
        }

        public void SelectAll()
        {
            findAllObjectsOfType();
            // Every candidate is offered to Select, so the callbacks run once per newly added
            // object; five new objects mean five rounds.
            Select(mObjects.ConvertAll(
                delegate (ObjectInteraction e)
                {
                    return e.gameObject;
                }), true);
        }
        /// <summary>
        /// Hides every outline, empties the list and, if asked, runs the callbacks, even when the
        /// selection was already empty.
        /// </summary>
        public static void Deselect(bool deselectCallback = true)
        {
            foreach (ObjectInteraction obj in instance.selectedItems)
            {
                instance.updateOutline(false, obj);
            }

            instance.selectedItems.Clear();

            if (instance.mSelectionActions.Count > 0 && deselectCallback)
            {
                foreach (UnityAction selectionAction in instance.mSelectionActions)
                {
                    selectionAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Removing a single object invokes no callback; click runs them itself after an additive
        /// toggle-off.
        /// </summary>
        public static void Deselect(ObjectInteraction obj)
        {
            if (instance.selectedItems.Contains(obj))
            {
                instance.updateOutline(false, obj);

                instance.selectedItems.Remove(obj);
            }
        }

        public static void Deselect(GameObject obj)
        {
            Deselect(obj.GetComponentInChildren<ObjectInteraction>());
        }

        private void checkObjectsWithinBounds()
        {
            Camera camera = Camera.main;
            // Built from the press point and the cursor in viewport space; each candidate's world
            // position is converted to a viewport point and tested against it.
            Bounds viewportBounds = ScreenUtility.GetBounds(Camera.main, startPos, InputManager.screenPosition);

            foreach (ObjectInteraction obj in mObjects)
            {
                // Once a type is current, objects of other types are skipped entirely and are
                // neither selected nor deselected.
                if (((currentSelectionType != ItemType.empty) && (currentSelectionType != obj.type)))
                {
                    continue;
                }

                if (obj == null || !obj.selectable)
                {
                    continue;
                }
                else
                {
                    if (viewportBounds.Contains(camera.WorldToViewportPoint(obj.transform.position)))
                    {
                        Select(obj);
                    }
                    else
                    {
                        // Non-additive drags also shrink: candidates outside the rectangle are
                        // deselected without callbacks.
                        if (!additiveSelection)
                            Deselect(obj);
                    }
                }
            }
        }

        private void checkObjectUnderMouse()
        {
            Camera camera = Camera.main;

            // Twenty pixels each way gives a 40 by 40 pixel square centred on the cursor.
            float width = 20f;
            float height = 20f;

            Vector2 startPos = new Vector2(InputManager.screenPosition.x - width,
                InputManager.screenPosition.y - height);

            Vector2 endPos = new Vector2(InputManager.screenPosition.x + width,
                InputManager.screenPosition.y + height);

            Bounds viewportBounds = ScreenUtility.GetBounds(Camera.main, startPos, endPos);

            // The first match in candidate order wins, not the nearest object.
            foreach (ObjectInteraction obj in mObjects)
            {
                if (viewportBounds.Contains(camera.WorldToViewportPoint(obj.transform.position)))
                {
                    objectUnderMouse = obj;
                    return;
                }
            }
            objectUnderMouse = null;
        }
        
        private void findAllObjectsOfType()
        {
            // The list is cleared first, so with no registered types it stays empty and nothing
            // can be picked.
            mObjects.Clear();

            if (instance.mSelectionTypes.Count == 0)
                return;

            List<UnityEngine.Object> objs = new List<UnityEngine.Object>();
            foreach (var type in instance.mSelectionTypes)
            {
                // Collects the loaded, active objects of each registered type.
                objs.AddRange(FindObjectsOfType(type));
            }

            foreach (var obj in objs)
            {
                MonoBehaviour mb = obj as MonoBehaviour;
                if (mb == null)
                    continue;
                
                // Only MonoBehaviours with an enabled ObjectInteraction on themselves or a child
                // become candidates; an object matched by two registered types is added twice.
                ObjectInteraction interact = mb.GetComponentInChildren<ObjectInteraction>();
                if (interact == null || !interact.enabled)
                    continue;

                mObjects.Add(interact);
            }
        }

        public static void SetColourSelectionTool(Color col)
        {
            instance.selectionToolImage.color = col;
        }
        #endregion
    }

    /// <summary>
    /// Button to select selectiontool.
    /// </summary>
    public class SelectionTool : MonoBehaviour
    {
        private Image image;
        private Button button;

        /// <summary>
        /// Wires this object's Button to select, so the Image and Button must sit on the same
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            image = GetComponent<Image>();
            button = GetComponent<Button>();
            button.onClick.AddListener(select);
        }

        private void select()
        {
            // Hands this button's image to the box for recolouring and arms tool mode, which
            // inputControls acts on from the next input frame.
            SingletonA<SelectionBox>.instance.selectionToolImage = image;
            SelectionBox.SelectionTool = true;
        }
    }
}
