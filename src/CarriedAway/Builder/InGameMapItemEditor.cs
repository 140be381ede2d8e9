/*
 * Runs in-game placement and editing of limited-stock map items while build mode is active.
 * Entering and leaving build mode subscribe and unsubscribe inputControls. It is polled at medium
 * priority and routes clicks and keys to placing from a ghost, moving the current selection,
 * deleting, flipping and rotating. mapItems is the shared record of placed items: placement,
 * deletion, save, load and the remaining-stock count all go through it. A move runs from
 * moveSelection through updateCopy to finishCopy, with undo recording opened at its start and
 * closed at its end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.InputControls;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using System.Xml.Serialization;
using System.Linq;
using CarriedAway.Tutorials;

namespace CarriedAway.Builder{
    /// <summary>
    /// The static members all forward to SingletonB&lt;InGameMapItemEditor&gt;.instance, so one
    /// instance must exist in the scene.
    /// </summary>
    public class InGameMapItemEditor : SingletonB<InGameMapItemEditor>
    {
        /// <summary>
        /// Parent transform for every item this editor instantiates: ghosts, placed items and
        /// loaded items.
        /// </summary>
        public Transform mapItemBuilder;
        /// <summary>
        /// UI container for the item buttons; setButtonParentSize needs a GridLayoutGroup and a
        /// RectTransform on it.
        /// </summary>
        public Transform mapItemParent;
        /// <summary>
        /// Buttons made by setupButtons, kept so that clearButtons can destroy them before each
        /// rebuild.
        /// </summary>
        List<ItemButtonInGame> buttons = new List<ItemButtonInGame>();

        /// <summary>
        /// Items placed or loaded by this editor; MapItemAmount subtracts the per-type count of
        /// this list from the stock.
        /// </summary>
        List<MapItem> mapItems = new List<MapItem>();
        /// <summary>
        /// Scratch list refilled from SelectionBox by the delete, rotate and flip methods.
        /// </summary>
        List<MapItem> selectedMapItems = new List<MapItem>();

        /// <summary>
        /// Items following the cursor during a move. These are the selected items themselves, not
        /// copies, and a non-empty list means a move is in progress.
        /// </summary>
        List<MapItem> mCopiedItems = new List<MapItem>();

        /// <summary>
        /// Offset of each moving item from the first selected item, matched by index to
        /// mCopiedItems. For example, a first item at (2,0,0) and another at (5,1,0) give offsets
        /// (0,0,0) and (3,1,0).
        /// </summary>
        List<Vector3> mCopyOffsets = new List<Vector3>(); 

        public GameObject mapItemButton;

        /// <summary>
        /// Preview instance that follows the cursor; a non-null value means placement mode, which
        /// isBuilding reports.
        /// </summary>
        private MapItem mCurrentGhost;
        /// <summary>
        /// Prefab that the ghost was made from and that placeItem instantiates; it is cleared
        /// together with the ghost.
        /// </summary>
        private MapItem mCurrentItem;

        /// <summary>
        /// Degrees added about the z axis by each rotate step.
        /// </summary>
        public float rotateAmount = 5;

        /// <summary>
        /// Euler rotation applied to the ghost and to the next placed item; it is reset to zero for
        /// each new ghost.
        /// </summary>
        private Vector3 mCurrentPlacementRotation;

        public static bool isBuilding
        {
            get { return SingletonB<InGameMapItemEditor>.instance.mCurrentGhost != null;  }
        }

        public static List<MapItem> MapItems
        {
            get { return SingletonB<InGameMapItemEditor>.instance.mapItems; }
        }

        /// <summary>
        /// MapLoaded stays subscribed for the whole enabled lifetime, so the palette is rebuilt on
        /// each map load even outside build mode.
        /// </summary>
        void OnEnable()
        {
            EventManager.StartListening(GameEvent.MapLoaded, setupButtons);
            EventManager.StartListening(GameEvent.BuildModeEntering, buildModeEntering);
            EventManager.StartListening(GameEvent.BuildModeExiting, buildModeExiting);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.BuildModeEntering, buildModeEntering);
            EventManager.StopListening(GameEvent.BuildModeExiting, buildModeExiting);
            EventManager.StopListening(GameEvent.MapLoaded, setupButtons);
        }

        void buildModeEntering()
        {
            // Input is polled only while building, so the editor's controls do nothing in other
            // modes.
            InputManager.Subscribe(inputControls, ActionPriority.Medium);
            SelectionBox.AddSelectionTypeAndAction(typeof(MapItem), callback);

            setupButtons();
        }

        void buildModeExiting()
        {
            InputManager.UnSubscribe(inputControls, ActionPriority.Medium);
            // The ghost is destroyed first so that no preview is left in the scene after leaving
            // build mode.
            deleteGhost();
            // A move still in progress ends where its items are.
            if (mCopiedItems.Count > 0)
            {
                finishCopy();
            }

            // Any exception from removing the selection action is swallowed, so the exit still
            // completes.
            try
            {
                SelectionBox.RemoveSelectionTypeAndAction(typeof(MapItem), callback);
            }
            catch { }
        }

        /// <summary>
        /// InputManager calls this on each poll while it is subscribed. The branches below are
        /// checked one after another in this order, and several of them read the same DrawAndBuild
        /// press.
        /// </summary>
        void inputControls()
        {
            Vector3 mousePos = InputManager.worldPosition;

            if(mCurrentGhost != null)
            {
                mCurrentGhost.SetPosition(mousePos);
                mCurrentGhost.SetRotation(mCurrentPlacementRotation);
            }

            if(mCopiedItems.Count > 0)
            {
                // The base for the move is the cursor's world position. The identity rotation
                // passed along is not applied to the moving items.
                Vector3 surfacePos = mousePos;

                Quaternion rot = Quaternion.identity;

                updateCopy(surfacePos, mousePos, rot );
                if ( InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, false, false))
                {
                    finishCopy();
                }
            }

            if ( InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, false, false))
            {
                placeItem();
            }

            // Starting a selection box or cancelling drops the placement ghost.
            if ( InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, false, false)
              || InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, false, false) )
            {
                deleteGhost();
            }

            if (InputManager.GetControl(InputControl.Delete, InputEventType.DOWN, false, false))
            {
                DeleteSelectedItems();
            }

            if (InputManager.GetControl(InputControl.MapEditorMoveItem, InputEventType.DOWN, false, false) )
            {
                // The control is consumed only when there was a selection to move; otherwise it is
                // left for other subscribers.
                if (MoveSelectedItems())
                {
                    InputManager.UseControl(InputControl.MapEditorMoveItem);
                }
            }

            // FlipItemXAxis is bound to the Y flip, and FlipItemYAxis to the X flip.
            if (InputManager.GetControl(InputControl.FlipItemXAxis, InputEventType.DOWN, false, false))
            {
                SelectedObjectsFlipY();
            }

            if (InputManager.GetControl(InputControl.FlipItemYAxis, InputEventType.DOWN, false, false))
            {
                SelectedObjectsFlipX();
            }

            if (InputManager.GetControl(InputControl.RotateItemPositiveZAxis, InputEventType.HOLDPAUSE, false, false))
            {
                SelectedObjectsRotatePositiveZ();
            }

            if (InputManager.GetControl(InputControl.RotateItemNegativeZAxis, InputEventType.HOLDPAUSE, false, false))
            {
                SelectedObjectsRotateNegativeZ();
            }
        }

        #region save/load

        public static MapItemsSave Save()
        {
            return SingletonB<InGameMapItemEditor>.instance.save();
        }

        /// <summary>
        /// Each item writes itself into the shared MapItemsSave; the layout of the entries is up to
        /// MapItem.Save.
        /// </summary>
        MapItemsSave save()
        {
            MapItemsSave saveItems = new MapItemsSave();

            foreach (MapItem mi in mapItems)
            {
                mi.Save(saveItems);
            }

            return saveItems;
        }

        /// <summary>
        /// Unlike Save, this searches the whole scene for active MapItem objects instead of this
        /// editor's list. It keeps only those whose
        /// isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor flag is false.
        /// </summary>
        public static MapItemsSave ManualRopeSave()
        {
            List<MapItem> items = new List<MapItem>( GameObject.FindObjectsOfType<MapItem>() );

            MapItemsSave saveItems = new MapItemsSave();

            foreach (MapItem mi in items.FindAll(
                delegate (MapItem e){      return ( !e.isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor );             }))
            {
                mi.Save(saveItems);
            }

            return saveItems;
        }

        /// <summary>
        /// A null save returns before clearing, so the current items stay; the MapItemsSave
        /// overload clears even when it is given null.
        /// </summary>
        public static void Load(MapSave mapSave)
        {
            if (mapSave == null)
            {
                return;
            }

            SingletonB<InGameMapItemEditor>.instance.load( mapSave.levelSave.inGameMapItemSave );
        }

        public static void Load(MapItemsSave saveItems)
        {
            SingletonB<InGameMapItemEditor>.instance.load(saveItems);
        }

        /// <summary>
        /// Existing items are always cleared first, so a load replaces the current items rather
        /// than merging with them.
        /// </summary>
        void load(MapItemsSave saveItems)
        {
            clear();

            if (saveItems == null)
            {
                return;
            }

            foreach (MapItemOnDisk mi in saveItems.mapItemsOnDisk)
            {
                // Every saved type must be a limited-resource type, because GetMapItem searches
                // only those prefabs.
                MapItem mi_prefab = MapItemResourceManager.GetMapItem(mi.type2);

                MapItem item = GameObject.Instantiate(mi_prefab, mapItemBuilder, false);
                item.Load(mi);

                mapItems.Add(item);
            }

            // Hut entries are instantiated the same way and join the same mapItems list, so they
            // also count against stock.
            foreach (MapItemOnDisk mi in saveItems.hutItemsOnDisk)
            {
                MapItem mi_prefab = MapItemResourceManager.GetMapItem(mi.type2);

                MapItem item = GameObject.Instantiate(mi_prefab, mapItemBuilder, false);
                item.Load(mi);

                mapItems.Add(item);
            }

            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        #endregion

        #region items manip

        /// <summary>
        /// Places one copy of the ghost's prefab at the cursor. A tutorial can veto the type;
        /// otherwise the step counts as passed and the type is recorded before the stock check.
        /// </summary>
        void placeItem()
        {
            if(mCurrentItem == null)
            {
                return;
            }

            if (TutorialManager.BlockMapItem(mCurrentItem.type))
            {
                return;
            }
            else
            {
                TutorialManager.ActionPassed();
                TutorialManager.RecordAction(mCurrentItem.type);
            }

            // The click is consumed even if stock turns out to be empty below, so no later
            // subscriber sees it.
            InputManager.UseControl(InputControl.DrawAndBuild);

            MapItem newItem = takeItem(mCurrentItem);

            if(newItem == null)
            {
                return;
            }

            newItem.SetPosition( InputManager.worldPosition);
            newItem.SetRotation(mCurrentPlacementRotation);
            
            // Adding the item and possibly removing the ghost are recorded as one undo step.
            UndoManager.StartRecording();
            mapItems.Add(newItem);
            newItem.OnBeingPlaced();
            // The new item is already in mapItems, so this reads the stock left after placing.
            // With stock 2 and one item placed before, 2 - 2 = 0 and the ghost is removed.
            if (MapItemAmount(mCurrentItem) < 1)
            {
                deleteGhost();
            }
            UndoManager.StopRecording();

            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        /// <summary>
        /// Instantiates only while stock remains and returns null otherwise. Callers must add the
        /// result to mapItems for it to count against stock.
        /// </summary>
        MapItem takeItem(MapItem item)
        {
            if (MapItemAmount(item) > 0)
            { 
                return GameObject.Instantiate(item, mapItemBuilder, false); 
            }

            return null;
        }

        /// <summary>
        /// Remaining stock for a type is the resource manager's amount minus the items of that type
        /// in mapItems. For example, an amount of 3 with one item placed returns 2. The result is
        /// negative if the amount is set below the number already placed.
        /// </summary>
        public static int MapItemAmount(MapItem item)
        {
            List<MapItem> items = SingletonB<InGameMapItemEditor>.instance.mapItems.FindAll(delegate (MapItem e) { return e.type == item.type; });

            int inEditorAmount = items.Count;

            int totalAmount = MapItemResourceManager.GetResourceAmount(item.type);

            return totalAmount - inEditorAmount;
        }

        #endregion

        #region ghost

        public static void CreateNewItem(MapItem item)
        {
            SingletonB<InGameMapItemEditor>.instance.spawnGhost(item);
        }

        /// <summary>
        /// Replaces any existing ghost, records the prefab and resets the placement rotation. The
        /// ghost must have an ObjectInteraction in its children; it is made unselectable so the
        /// selection box does not pick up the preview.
        /// </summary>
        void spawnGhost(MapItem item)
        {
            deleteGhost();

            SingletonB<InGameMapItemEditor>.instance.mCurrentItem = item;
            mCurrentPlacementRotation = Vector3.zero;
            mCurrentGhost = GameObject.Instantiate(item, mapItemBuilder, false).GetComponent<MapItem>();

            mCurrentGhost.GetComponentInChildren<CarriedAway.Highlighting.ObjectInteraction>().canBeSelected = false;
            
            mCurrentGhost.name = "ghost";
        }

        public static void DeleteGhost()
        {
            SingletonB<InGameMapItemEditor>.instance.deleteGhost();
        }
        /// <summary>
        /// Clearing mCurrentItem here is what stops placeItem from placing further items once the
        /// ghost is gone.
        /// </summary>
        void deleteGhost()
        {
            if(mCurrentGhost == null)
            {
                return;
            }

            Object.Destroy(mCurrentGhost.gameObject);
            mCurrentGhost = null;
            mCurrentItem = null;
        }

        #endregion

        #region MoveItems

        public void ButtonMove()
        {
            MoveSelectedItems();
        }

        /// <summary>
        /// Returns whether a move was started, which happens only for a non-empty selection.
        /// </summary>
        public bool MoveSelectedItems()
        {
            List<MapItem> selectedItems = SelectionBox.GetSelectedObjects<MapItem>();

            if (selectedItems.Count > 0)
            {
                moveSelection(selectedItems);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places an item the same way as the ghost version, but at a given position and rotation,
        /// without tutorial checks or ghost handling. It returns the new item, or null when stock
        /// is out.
        /// </summary>
        MapItem placeItem(MapItem item, Quaternion rotation, Vector3 surfacePosition, Vector3 worldPosition)
        {
            MapItem i = takeItem(item);
            if (i == null)
            {
                return null;
            }

            i.SetPosition(worldPosition);
            i.SetRotation(rotation);

            UndoManager.StartRecording();
            mapItems.Add(i);
            i.OnBeingPlaced();
            UndoManager.StopRecording();

            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);

            return i;
        }

        /// <summary>
        /// Refuses to start while a move is already running. Undo recording starts here and stops
        /// only in finishCopy, so every move has to end there.
        /// </summary>
        void moveSelection(List<MapItem> selectedItems)
        {
            if (mCopiedItems.Count > 0 || selectedItems.Count < 1)
            {
                return;
            }

            mCopiedItems.Clear();
            mCopyOffsets.Clear();

            UndoManager.StartRecording();
            Vector3 firstPos = selectedItems[0].position;

            foreach (MapItem i in selectedItems)
            {
                mCopiedItems.Add(i); //no point repositioning (i.e. instantiating new map item), they are flagged to follow
                Vector3 offset = i.position - firstPos;

                mCopyOffsets.Add(offset);
            }

            // The caller's list is emptied; the moving items are kept in mCopiedItems.
            selectedItems.Clear();
        }

        /// <summary>
        /// Repositions every moving item on each poll by adding its offset to a base. Floating
        /// items use the screen position, and the others use the surface position. Null entries are
        /// logged and skipped, and releasing DrawAndBuild ends the move.
        /// </summary>
        void updateCopy( Vector3 surfacePos, Vector3 mousePos, Quaternion rot)
        {
            int count = mCopiedItems.Count;
            for(int i = 0; i < count; i++)
            {
                MapItem item = mCopiedItems[i];

                if(item == null)
                {
                    Debug.Log("Can't find map item when copying -- bug!");
                    continue;
                }

                Vector3 pos;

                if (item.isFloating)
                {
                    pos = InputManager.screenPosition + mCopyOffsets[i];
                    item.SetPosition(pos);
                }
                else
                {
                    pos = surfacePos + mCopyOffsets[i];
                    item.SetPosition(pos);
                }
            }
            
            if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, false, false))
            {
                finishCopy();
            }
        }

        /// <summary>
        /// Re-selects the moved items so they stay selected, then closes the undo recording that
        /// moveSelection opened. mCopyOffsets is left as it is until the next move clears it.
        /// </summary>
        void finishCopy()
        {
            SelectionBox.Deselect();
            SelectionBox.Select(mCopiedItems.ConvertAll(delegate (MapItem e) { return e.gameObject; }));

            mCopiedItems.Clear();

            UndoManager.StopRecording();
        }
        #endregion

        #region deletions

        /// <summary>
        /// Selected items are removed from mapItems before they are deleted, which returns their
        /// stock to MapItemAmount.
        /// </summary>
        public void DeleteSelectedItems()
        {
            selectedMapItems = SelectionBox.GetSelectedObjects<MapItem>();

            if(selectedMapItems.Count == 0)
            {
                return;
            }

            // Stops any selection box or move in progress before its items are destroyed.
            SelectionBox.StopBox();
            if (mCopiedItems.Count > 0)
            {
                finishCopy();
            }

            foreach (MapItem mi in selectedMapItems)
            {
                mapItems.Remove(mi);
                mi.Delete();
            }

            selectedMapItems.Clear();

            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }
        
        /// <summary>
        /// Does nothing on null. Otherwise it does one pass of DeleteSelectedItems for an item that
        /// need not be selected.
        /// </summary>
        public void DeleteItem(MapItem mi)
        {
            if (mi == null)
            {
                return;
            }

            mapItems.Remove(mi);
            mi.Delete();
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        public static void Clear()
        {
            SingletonB<InGameMapItemEditor>.instance.clear();
        }

        /// <summary>
        /// Removes every tracked item and empties the list; load relies on this to start from
        /// nothing.
        /// </summary>
        void clear()
        {
            foreach (MapItem mi in mapItems)
            {
                // Out of the scene at once (Destroy waits for the frame's end), so a graph load in this frame finds
                // only the new anchors.
                mi.gameObject.SetActive(false);
                mi.Delete();
            }

            mapItems.Clear();

            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        #endregion
        #region flipping

        public void SelectedObjectsRotatePositiveZ()
        {
            selectedObjectsRotate(Vector3.forward * rotateAmount);
        }

        public void SelectedObjectsRotateNegativeZ()
        {
            selectedObjectsRotate(Vector3.forward * -rotateAmount);
        }

        /// <summary>
        /// While a ghost is out, rotation goes to the pending placement instead of the selection.
        /// For example, with rotateAmount 5, two positive steps give the ghost a z rotation of 10.
        /// </summary>
        void selectedObjectsRotate(Vector3 rotationAmount)
        {
            if (mCurrentGhost == null)
            {
                selectedMapItems = SelectionBox.GetSelectedObjects<MapItem>();

                foreach (MapItem mi in selectedMapItems)
                {
                    mi.Rotate(rotationAmount);
                }
            }
            else
            {
                mCurrentPlacementRotation += rotationAmount;
            }

        }

        public void SelectedObjectsFlipX()
        {
            selectedMapItems = SelectionBox.GetSelectedObjects<MapItem>();

            foreach (MapItem mi in selectedMapItems)
            {
                mi.FlipX();
            }
        }

        public void SelectedObjectsFlipY()
        {
            selectedMapItems = SelectionBox.GetSelectedObjects<MapItem>();

            foreach (MapItem mi in selectedMapItems)
            {
                mi.FlipY();
            }
        }

        #endregion

        #region buttons
        /// <summary>
        /// Rebuilds the palette from scratch on each call. Types with zero stock still get a
        /// button, but only stocked types count toward the container size.
        /// </summary>
        void setupButtons()
        {
            clearButtons();

            // One button per limited type. A type whose prefab lookup fails is skipped, and the
            // button made for it is destroyed again.
            foreach(KeyValuePair<MapItemType,Sprite> pair in MapItemResourceManager.limitedResourceTypeSprites)
            {
                GameObject bgo = Instantiate(mapItemButton, mapItemParent, false);
                ItemButtonInGame mib = bgo.GetComponent<ItemButtonInGame>();

                UIAnchor anchor = bgo.GetComponent<UIAnchor>();

                MapItem mi_prefab = MapItemResourceManager.GetMapItem(pair.Key);

                if(mi_prefab == null)
                {
                    Object.Destroy(bgo);
                    continue;
                }

                mib.image = mi_prefab.icon;
                // The label shows the type's total amount, not the stock left after placement.
                mib.label = MapItemResourceManager.GetResourceAmount(mi_prefab.type).ToString();
                mib.item = mi_prefab;

                mib.Init();

                // The anchor key ties the button to the prefab's uiAnchorKey.
                anchor.key = mi_prefab.uiAnchorKey;

                // The tooltip reads the item label, a line break, then the localized cost string
                // and the prefab's cost.
                bgo.GetComponent<Tooltip.MouseOverTooltip>().overrideText = string.Format("{0} \n {1}:{2}", mi_prefab.label, SingletonA<Graph>.instance.costString.Get(), mi_prefab.cost);

                buttons.Add(mib);
            }

            setButtonParentSize();
        }

        void clearButtons()
        {
            foreach (ItemButtonInGame mib in buttons)
            {
                Object.Destroy(mib.gameObject);
            }

            buttons.Clear();
        }

        /// <summary>
        /// The width is the number of stocked buttons times the cell width, and the container is
        /// shifted right by half of that. For example, 3 stocked types with 80-wide cells give a
        /// width of 240 at x 120; the height delta stays 0.
        /// </summary>
        void setButtonParentSize()
        {
            int amount = buttons.FindAll(delegate (ItemButtonInGame e) { return MapItemResourceManager.GetResourceAmount(e.item.type) > 0; }).Count;

            GridLayoutGroup glg = mapItemParent.GetComponent<GridLayoutGroup>();
            RectTransform rt = mapItemParent.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(amount * glg.cellSize.x, 0);
            rt.anchoredPosition = new Vector2( rt.sizeDelta.x / 2, 0);
        }

        void callback()
        {
        }

        #endregion
    }
}
