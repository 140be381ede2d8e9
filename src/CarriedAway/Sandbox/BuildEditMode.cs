/*
 * Drives the map editor's build mode: it places, copies, moves, transforms and deletes map items,
 * and loads and saves them. Awake loads every MapItem prefab into a type lookup, sets up the
 * paint-brush sliders and builds the category/item bar. After that, the per-frame inputHandler
 * runs one of three flows. While copies are being dragged, they follow the cursor until release.
 * When a build item is chosen, translucent ghosts follow the cursor, and a click places real
 * instances through PlaceItem. Otherwise, keys act on the selection-box items held in
 * mSelectedMapItems. Every placed item is tracked in mMapItems, which save, load, the clear
 * dialogs and terrain updates all rely on.
 */
using System.Collections.Generic;
using CarriedAway.Builder;
using System;
using UnityEngine;
using CarriedAway.InputControls;
using CarriedAway.CameraControls;
using CarriedAway.UI;
using UnityEngine.Events;
using UnityEngine.UI;
using CarriedAway.Selection;
using CarriedAway.Tooltip;
using CarriedAway.Lang;
using CarriedAway.Highlighting;
using CarriedAway.Objectives;

namespace CarriedAway.Sandbox {
    public class BuildEditMode : MapEditorMode {
        /// <summary>
        /// Cached singleton, filled lazily by the instance getter.
        /// </summary>
        private static BuildEditMode buildEditMode;
        /// <summary>
        /// Looks up the component in the scene only while the cache is null, and logs an error if
        /// none exists. In that case it returns null, so every static member that goes through
        /// instance would then throw.
        /// </summary>
        public static BuildEditMode instance {
            get {
                if (buildEditMode == null) {

                    buildEditMode = FindObjectOfType<BuildEditMode>();
                }

                if (buildEditMode == null) {
                    Debug.LogError("BuildEditMode script not attached to any gameobject");
                }

                return buildEditMode;
            }
        }


        /// <summary>
        /// Every MapItem prefab under Resources/MapItems, loaded once in Awake.
        /// </summary>
        private List<MapItem> mapResources = new List<MapItem>();

        public float scaleMin = 0.1f;
        public float scaleMax = 5f;
        /// <summary>
        /// Multiplier per scale step: scaling up multiplies by it and scaling down divides by it,
        /// so a value of 1 has no effect.
        /// </summary>
        public float scaleAmount;
        public float rotateAmount;

        /// <summary>
        /// Half-width of the band around z = 0 used by IsInBlockZone, before the item's own
        /// half-depth is added.
        /// </summary>
        public float paddingAroundZZero;

        public Transform mapParent;

        public CategoryButton categoryTemplate;
        public GameObject itemsTemplate;
        public ItemButton itemTemplate;

        public Transform categoryParent;
        public Transform itemsParent;
        public Transform itemsParentScrollView;

        public Toggle paintBrushToggle;
        public GameObject paintBrushVariables;
        public Slider paintBrushRadiusInput;
        public Slider paintBrushDensityInput;
        public Text paintBrushRadiusDisplay;
        public Text paintBrushDensityDisplay;
        public float minPaintBrushRadius;
        public float maxPaintBrushRadius;
        public float paintBrushRadiusIncrements;
        public float minPaintBrushDensity;
        public float maxPaintBrushDensity;
        public float paintBrushDensityIncrements;

        public Projector marker;

        public GameObject toolBox;

        public bool staticBatchScenery;

        public Transform gameItemParent;
        public Transform sceneryItemParent;

        public StringSet.LanguageKey clearSceneryItemsAreYouSureString;
        public StringSet.LanguageKey clearGameItemsAreYouSureString;


        public static ItemPlaceMode CurrentPlaceMode {
            get {
                return instance.mCurrentPlaceMode;
            }
        }

        public bool isPaintBrush {
            get {
                return paintBrushToggle.isOn;
            }
        }

        public float paintBrushRadius {
            get {
                return paintBrushRadiusInput.value;
            }
        }

        public float paintBrushDensity {
            get {
                return paintBrushDensityInput.value;
            }
        }

        public static List<MapItem> allItems {
            get {
                return instance.mMapItems;
            }
        }

        /// <summary>
        /// Highlighting is allowed only while no placement ghost exists.
        /// </summary>
        public static bool CanHighlight {
            get {
                return instance.mCurrentGhost.Count == 0;
            }
        }


        /// <summary>
        /// Every item placed on the map. PlaceItem and load add to it; UnPlace, the clear dialogs
        /// and CancelOperation remove from it.
        /// </summary>
        private List<MapItem> mMapItems = new List<MapItem>();
        /// <summary>
        /// Preview copies of mCurrentItem. They are index-aligned with mCurrentGhostOffsets, which
        /// holds each ghost's horizontal offset from the cursor.
        /// </summary>
        private List<MapItem> mCurrentGhost = new List<MapItem>();
        private List<Vector3> mCurrentGhostOffsets = new List<Vector3>();
        private MapItem mCurrentItem;
        private ItemPlaceMode mCurrentPlaceMode;
        /// <summary>
        /// Uniform scale for new placements; selectItem resets it to this same 0.3.
        /// </summary>
        private float mCurrentScale = 0.3f;
        private Vector3 mCurrentRotation;
        /// <summary>
        /// Index-aligned with mCopiedItems; each entry is a copy's offset from the first selected
        /// item.
        /// </summary>
        private List<Vector3> mCopyOffsets = new List<Vector3>();
        private List<MapItem> mSelectedMapItems = new List<MapItem>();
        private List<MapItem> mCopiedItems = new List<MapItem>();
        private Dictionary<MapItemType, MapItem> mMapItemLookup = new Dictionary<MapItemType, MapItem>();
        /// <summary>
        /// Invoked once by CancelOperation and then cleared; it is set only through the
        /// two-argument BuildItemSelected.
        /// </summary>
        private Action deselectCallback;
        /// <summary>
        /// Guards that stop the slider handlers from reacting to their own writes back to the
        /// slider value.
        /// </summary>
        private bool paintBrushRadiusChangeCallbackBlock = false;
        private bool paintBrushDensityChangeCallbackBlock = false;

        /// <summary>
        /// The lookup must exist before populateBottomBar runs, because GetMapItemsOfType reads it.
        /// Dictionary.Add throws if two prefabs share a type.
        /// </summary>
        private void Awake() {
            getMapResources();
            foreach (MapItem mapItem in mapResources) {
                mMapItemLookup.Add(mapItem.type, mapItem);
            }
            setupPaintbrushSliders();
            populateBottomBar();
            MapEditor.selectionCallback = checkSelection;
            paintBrushToggle.onValueChanged.AddListener(paintBrushToggleChanged);
        }


        void paintBrushToggleChanged(bool val) {
            paintBrushVariables.SetActive(val);
        }


        /// <summary>
        /// Returns null for any type with no prefab, because the indexer's KeyNotFoundException is
        /// caught.
        /// </summary>
        public static MapItem GetMapItem(MapItemType type) {
            try {
                return instance.mMapItemLookup[type];
            } catch {
                return null;
            }
        }


        /// <summary>
        /// Scans every prefab in the lookup, so the list order follows the dictionary's enumeration
        /// order.
        /// </summary>
        public static List<MapItem> GetMapItemsOfType(MapItemCategory category) {
            List<MapItem> output = new List<MapItem>();
            foreach (KeyValuePair<MapItemType, MapItem> pair in instance.mMapItemLookup) {
                if (pair.Value.category == category) {
                    output.Add(pair.Value);
                }
            }
            return output;
        }


        public static void BuildItemSelected(MapItem item) {
            instance.selectItem(item);
        }
        public static void BuildItemSelected(MapItem item, Action deselectCallback) {
            instance.deselectCallback = deselectCallback;
            BuildItemSelected(item);
        }

        /// <summary>
        /// Runs once per frame. A copy drag in progress takes priority over ghost placement; the
        /// selection and transform keys below are checked in both cases.
        /// </summary>
        protected override void inputHandler() {
            Vector3 surfacePos;
            Vector3 mousePos = InputManager.worldPosition;
            Quaternion rot = Quaternion.identity;
            // In 3D, getPoint can report true even if every hit lies on a MapItem; surfacePos then
            // stays at the cursor's world position.
            bool onMap = getPoint(out surfacePos);
            MapItem itemUnderMouse = getItemUnderMouse();
            if (mCopiedItems.Count > 0) {
                updateCopy(surfacePos, mousePos, rot);
            } else if (mCurrentItem != null) {
                // Ghosts are removed while the cursor is over UI, and spawnGhost recreates them on
                // the first frame back over the map.
                if (InputManager.cursorOverUI) {
                    deleteGhost();
                } else if (onMap || mCurrentItem.isFloating) {
                    spawnGhost();
                    marker.transform.position = surfacePos;
                    // In paint-brush mode the projector covers the brush diameter (radius 2 gives
                    // size 4); otherwise it uses a fixed size of 3.
                    marker.orthographicSize = isPaintBrush ? paintBrushRadius * 2f : 3f;
                    Vector3 scaleV = mCurrentScale * Vector3.one;
                    int ghostCount = mCurrentGhost.Count;
                    int i = 0;
                    Quaternion rotation = Quaternion.Euler(mCurrentRotation);
                    for (; i < ghostCount; i++) {
                        MapItem ghost = mCurrentGhost[i];
                        ghost.SetScale(scaleV);
                        ghost.SetPosition(surfacePos + mCurrentGhostOffsets[i], mousePos);
                        if (mCurrentItem.autoPlaceRotate) {
                            rotation = rot * rotation;
                        }
                        ghost.SetRotation(rotation);
                    }
                    // One undo point covers the whole brush stroke, so a single undo removes every
                    // item that click placed.
                    if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.CLICK)) {
                        UndoManager.AddUndoPoint();
                        for (i = 0; i < ghostCount; i++) {
                            // Each ghost's position goes through the item's LockPosition before
                            // placement, so the placed item can differ from where the ghost was
                            // drawn.
                            Vector3 lockedSurfacePos = mCurrentItem.LockPosition(surfacePos + mCurrentGhostOffsets[i]);
                            Vector3 lockedMousePos = mCurrentItem.LockPosition(mousePos + mCurrentGhostOffsets[i]);
                            Vector3 vscale;
                            if (CameraController.GetMode() == CameraController.CameraMode.TwoD) {
                                vscale = scaleV;
                            } else {
                                // In 3D the prefab's placementScaleAdjustment is added: a scale of
                                // 0.3 with an adjustment of (0.1, 0.1, 0.1) gives 0.4 on each
                                // axis.
                                vscale = mCurrentItem.placementScaleAdjustment + scaleV;
                            }
                            PlaceItem(mCurrentItem, rotation * mCurrentItem.placementRot, vscale, lockedSurfacePos, lockedMousePos);
                        }
                        // The ghosts are destroyed after placing; spawnGhost makes a fresh set on
                        // the next frame, which also re-randomises the brush offsets.
                        deleteGhost();
                    }
                } else {
                    deleteGhost();
                }

            }
            // Pressing on an existing item selects it alone and consumes the control, so later
            // handlers do not see the same press.
            if (itemUnderMouse != null && InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN)) {
                List<GameObject> objs = new List<GameObject>();
                objs.Add(itemUnderMouse.gameObject);
                SelectionBox.Select(objs, true);
                InputManager.UseControl(InputControl.DrawAndBuild);
            }

            if (InputManager.GetControl(InputControl.Delete, InputEventType.DOWN)) {
                SelectedObjectsDelete();
                SelectionBox.Deselect();
                // The list is cleared here because the items it held have just been unplaced.
                mSelectedMapItems.Clear();
            }

            if (InputManager.GetControl(InputControl.MapEditorIncreaseItemScale, InputEventType.HOLDPAUSE)) {
                SelectedObjectsScalePositive();
            }

            if (InputManager.GetControl(InputControl.MapEditorDecreaseItemScale, InputEventType.HOLDPAUSE)) {
                SelectedObjectsScaleNegative();
            }
            if (InputManager.GetControl(InputControl.RotateItemPositiveXAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotatePositiveX();
            }

            if (InputManager.GetControl(InputControl.RotateItemNegativeXAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotateNegativeX();
            }

            if (InputManager.GetControl(InputControl.RotateItemPositiveYAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotatePositiveY();
            }

            if (InputManager.GetControl(InputControl.RotateItemNegativeYAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotateNegativeY();
            }

            if (InputManager.GetControl(InputControl.RotateItemPositiveZAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotatePositiveZ();
            }

            if (InputManager.GetControl(InputControl.RotateItemNegativeZAxis, InputEventType.HOLDPAUSE)) {
                SelectedObjectsRotateNegativeZ();
            }
            if (InputManager.GetControl(InputControl.FlipItemXAxis, InputEventType.DOWN)) {
                SelectedObjectsFlipY();
            }

            if (InputManager.GetControl(InputControl.FlipItemYAxis, InputEventType.DOWN)) {
                SelectedObjectsFlipX();
            }
            if (InputManager.GetControl(InputControl.FlipItemZAxis, InputEventType.DOWN)) {
                SelectedObjectsFlipZ();
            }

            // Moving turns the selection into a copy drag; the control is consumed only when
            // something was selected.
            if (InputManager.GetControl(InputControl.MapEditorMoveItem, InputEventType.DOWN) && SelectedObjectMove()) {
                InputManager.UseControl(InputControl.MapEditorMoveItem);
            }

            if (InputManager.GetControl(InputControl.Copy, InputEventType.DOWN)) {
                initCopy(mSelectedMapItems);
            }

            // Either the cancel key or starting a selection box aborts a copy drag or the current
            // placement.
            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, true) || InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, true)) {
                CancelOperation();
            }
        }

        protected override void cam2D() {
            SelectionBox.Deselect();
        }

        /// <summary>
        /// Items with lockZZero can only be placed in 2D, so leaving 2D drops the current build
        /// item.
        /// </summary>
        protected override void cam3D() {
            SelectionBox.Deselect();
            if (mCurrentItem != null && mCurrentItem.lockZZero) {
                selectItem(null);
            }
        }




        /// <summary>
        /// selectItem(null) runs first so that no placement ghost competes with the copy. The early
        /// return keeps a drag already in progress from starting a second set of copies.
        /// </summary>
        private void initCopy(List<MapItem> selectedItems) {
            selectItem(null);
            if(mCopiedItems.Count > 0) {
                return;
            }
            mCopiedItems.Clear();
            if (selectedItems.Count > 0) {
                // Offsets are measured from the first selected item, so that item lands exactly
                // under the cursor and the others keep their spacing around it.
                Vector3 centre = selectedItems[0].position;
                mCopyOffsets.Clear();
                foreach (MapItem mapItem in selectedItems) {
                    MapItem mapItemPrefab = GetMapItem(mapItem.type);
                    Vector3 worldPos = mapItem.position + Vector3.up;//HACK: otherwise inverse lerps will fail. 
                    // Copies are created through PlaceItem, so they are already in mMapItems while
                    // being dragged.
                    MapItem copiedItem = PlaceItem(mapItemPrefab, mapItem.transform.rotation, mapItem.transform.localScale, worldPos, worldPos);
                    // An offset is recorded only for a copy that was placed, which keeps
                    // mCopyOffsets index-aligned with mCopiedItems.
                    if (copiedItem == null) {
                        continue;
                    }
                    mCopiedItems.Add(copiedItem);
                    Vector3 offset = mapItem.position - centre;
                    mCopyOffsets.Add(offset);
                }
            }
        }

        /// <summary>
        /// Called every frame during a drag. Floating copies follow the cursor's world position and
        /// grounded ones follow the surface point; releasing the build control ends the drag.
        /// </summary>
        private void updateCopy(Vector3 surfacePos, Vector3 mousePos, Quaternion rot) {
            int count = mCopiedItems.Count;
            for (int i = 0; i < count; i++) {
                MapItem item = mCopiedItems[i];
                Vector3 newPosition;
                if (item.isFloating) {
                    newPosition = mousePos + mCopyOffsets[i];
                    item.SetPosition(newPosition);
                } else {
                    newPosition = surfacePos + mCopyOffsets[i];
                    item.SetPosition(newPosition);
                }
            }
            if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP)) {
                finishCopy();
            }
        }

        /// <summary>
        /// Reparents the copies under mapParent, makes them the new selection box selection, and
        /// empties mCopiedItems, which ends copy mode in inputHandler.
        /// </summary>
        private void finishCopy() {
            foreach (MapItem item in mCopiedItems) {
                item.transform.SetParent(mapParent);
            }
            SelectionBox.Deselect();
            SelectionBox.Select(mCopiedItems.ConvertAll((e) => e.gameObject), true);
            mCopiedItems.Clear();
        }

        protected override void terrainChanged() {
            base.terrainChanged();
            // Floating items are skipped, and every other item re-seats itself on the changed
            // terrain at its next fixed update.
            for (int i = mMapItems.Count - 1; i >= 0; i--) {
                if (mMapItems[i].isFloating) {
                    continue;
                }
                mMapItems[i].UpdatePositionNextFixedUpdate();
            }
        }

        public static void Deselect() {
            instance.finishCopy();
           
        }

        /// <summary>
        /// Instantiates the prefab under mapParent and applies rotation and scale before
        /// positioning. If SetPosition reports failure, the instance is destroyed and null is
        /// returned, so callers must handle null. Only a successful placement is added to
        /// mMapItems.
        /// </summary>
        public MapItem PlaceItem(MapItem item, Quaternion rotation, Vector3 scale, Vector3 surfacePosition, Vector3 worldPosition) {
            if (item == null) {
                return null;
            }
            MapItem placedItem = Instantiate(item, mapParent);
            placedItem.SetRotation(rotation);
            placedItem.SetScale(scale);
            bool success = placedItem.SetPosition(surfacePosition, worldPosition);
            if (success == false) {
                Debug.LogFormat("Placing {0} Failed FYI, Destroying it", item);
                Destroy(placedItem.gameObject);
                return null;
            } else {
                placedItem.OnBeingPlaced(false);
                mMapItems.Add(placedItem);
                return placedItem;
            }
        }



        /// <summary>
        /// Deletes the item only when it allows unplacing and was actually tracked in mMapItems;
        /// otherwise nothing changes.
        /// </summary>
        public void UnPlace(MapItem item) {
            if (item == null) {
                return;
            }
            if (item.CanUnPlace()) {
                if (mMapItems.Remove(item)) {
                    item.Delete();
                }
            }
        }

        public static void Clear() {
            instance.clear();
        }

        /// <summary>
        /// Walks backwards because UnPlace removes entries. The final Clear also drops items whose
        /// CanUnPlace was false, leaving them in the scene without tracking.
        /// </summary>
        private void clear() {
            if (mMapItems.Count == 0) {
                return;
            }
            for (int i = mMapItems.Count - 1; i >= 0; i--) {
                UnPlace(mMapItems[i]);
            }
            mMapItems.Clear();
        }

        /// <summary>
        /// Deletion happens only in the yes callback. An undo point is recorded only when at least
        /// one scenery item exists.
        /// </summary>
        public void ClearSceneryItems() {
            YesNoDialog yesNo = UIPopupManager.GiveMeYesNoBox();
            yesNo.title = clearSceneryItemsAreYouSureString.Get();
            yesNo.yesCallback = () => {
                yesNo.Hide();
                // FindAll gives a separate list, so removing from mMapItems while looping over it
                // is allowed.
                List<MapItem> itemsToDelete = mMapItems.FindAll(e => e.isScenery);
                if (itemsToDelete.Count == 0) {
                    return;
                }
                UndoManager.AddUndoPoint();
                foreach (MapItem item in itemsToDelete) {
                    item.Delete();
                    mMapItems.Remove(item);
                }
            };
            yesNo.noCallback = () => {
                yesNo.Hide(); 
            };
            yesNo.OnShow();
        }

        /// <summary>
        /// Mirror of ClearSceneryItems for every item whose isScenery is false.
        /// </summary>
        public void ClearGameItems() {
            YesNoDialog yesNo = UIPopupManager.GiveMeYesNoBox();
            yesNo.title = clearGameItemsAreYouSureString.Get();
            yesNo.yesCallback = () => {
                yesNo.Hide();
                List<MapItem> itemsToDelete = mMapItems.FindAll(e => !e.isScenery);
                if (itemsToDelete.Count == 0) {
                    return;
                }
                UndoManager.AddUndoPoint();
                foreach (MapItem item in itemsToDelete) {
                    item.Delete();
                    mMapItems.Remove(item);
                }
            };
            yesNo.noCallback = () => {
                yesNo.Hide(); 
            };
            yesNo.OnShow();
        }

        /// <summary>
        /// During a copy drag, the copies are deleted and removed from mMapItems because PlaceItem
        /// had already added them. Otherwise the current build item is dropped. Either way the
        /// cancel control is consumed.
        /// </summary>
        public void CancelOperation() {
            if (mCopiedItems.Count > 0) {
                foreach (MapItem mapItem in mCopiedItems) {
                    mMapItems.Remove(mapItem);
                    mapItem.Delete();
                }
                mCopiedItems.Clear();
                InputManager.UseControl(InputControl.CancelCurrentOperation);

            } else if (mCurrentItem != null) {
                selectItem(null);
                InputManager.UseControl(InputControl.CancelCurrentOperation);
            }
            if (deselectCallback != null) {
                deselectCallback();
                deselectCallback = null;
            }
        }

        public void SelectedObjectsRotatePositiveX() {
            selectedObjectsRotate(Vector3.right * rotateAmount);
        }

        public void SelectedObjectsRotateNegativeX() {
            selectedObjectsRotate(Vector3.right * -rotateAmount);
        }

        public void SelectedObjectsRotatePositiveY() {
            selectedObjectsRotate(Vector3.up * rotateAmount);
        }

        public void SelectedObjectsRotateNegativeY() {
            selectedObjectsRotate(Vector3.up * -rotateAmount);
        }

        public void SelectedObjectsRotatePositiveZ() {
            selectedObjectsRotate(Vector3.forward * rotateAmount);
        }

        public void SelectedObjectsRotateNegativeZ() {
            selectedObjectsRotate(Vector3.forward * -rotateAmount);
        }

        /// <summary>
        /// The sound plays even with nothing to rotate. With a selection, the rotation applies to
        /// those items under one undo point; otherwise it accumulates into the rotation used for
        /// the next placement, but only while ghosts exist.
        /// </summary>
        private void selectedObjectsRotate(Vector3 rotationAmount) {
            AkSoundEngine.PostEvent("Play_Scale_Rotate", gameObject);
            bool hasSelection = mSelectedMapItems.Count > 0;
            if (hasSelection) {
                UndoManager.AddUndoPoint();
                foreach (MapItem item in mSelectedMapItems) {
                    item.Rotate(rotationAmount);
                }
            } else if(mCurrentGhost.Count > 0){
                mCurrentRotation += rotationAmount;
            }
        }

        public void SelectedObjectsScalePositive() {
            selectedObjectsScale(scaleAmount);
            AkSoundEngine.PostEvent("Play_Scale_Up", gameObject);
        }

        public void SelectedObjectsScaleNegative() {
            AkSoundEngine.PostEvent("Play_Scale_Down", gameObject);
            // Dividing undoes one step up: with scaleAmount 1.25, 0.3 becomes 0.375 and then back
            // to 0.3.
            selectedObjectsScale(1f / scaleAmount);
        }

        /// <summary>
        /// Selected items are scaled between scaleMin and scaleMax by ScaleBy. With no selection,
        /// the pending placement scale is multiplied and clamped here instead, e.g. 4.5 × 1.25 =
        /// 5.625 is clamped to 5.
        /// </summary>
        private void selectedObjectsScale(float amount) {
            bool hasSelection = mSelectedMapItems.Count > 0;
            if (hasSelection) {
                UndoManager.AddUndoPoint();
                foreach (MapItem item in mSelectedMapItems) {
                    item.ScaleBy(amount, scaleMin, scaleMax);
                }
            } else {
                mCurrentScale *= amount;
                if (mCurrentScale > scaleMax) {
                    mCurrentScale = scaleMax;
                } else if (mCurrentScale < scaleMin) {
                    mCurrentScale = scaleMin;
                }
            }
        }


        /// <summary>
        /// Flips apply with no undo point and no sound.
        /// </summary>
        public void SelectedObjectsFlipX() {
            foreach (MapItem item in mSelectedMapItems) {
                item.FlipX();
            }
        }

        public void SelectedObjectsFlipY() {
            foreach (MapItem item in mSelectedMapItems) {
                item.FlipY();
            }
        }

        public void SelectedObjectsFlipZ() {
            foreach (MapItem item in mSelectedMapItems) {
                item.FlipZ();
            }
        }

        /// <summary>
        /// One undo point covers the whole batch, and items that refuse UnPlace stay on the map.
        /// </summary>
        public void SelectedObjectsDelete() {
            if (mSelectedMapItems.Count == 0) {
                return;
            }
            UndoManager.AddUndoPoint();
            foreach (MapItem item in mSelectedMapItems) {
                UnPlace(item);
            }
        }

        public void ButtonMove() {
            SelectedObjectMove();
        }

        /// <summary>
        /// Creates dragged copies of the selection, then unplaces the originals. A copy of the list
        /// is passed so that initCopy's selectItem call cannot change what is being iterated.
        /// </summary>
        public bool SelectedObjectMove() {
            if (mSelectedMapItems.Count > 0) {
                initCopy(new List<MapItem>(mSelectedMapItems));
                foreach (MapItem item in mSelectedMapItems) {
                    UnPlace(item);
                }
                mSelectedMapItems.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registered in Awake as MapEditor's selection callback. A non-empty selection cancels
        /// placement so the two modes are never active together.
        /// </summary>
        private void checkSelection() {
            mSelectedMapItems = SelectionBox.GetSelectedObjects<MapItem>();
            if (mSelectedMapItems.Count > 0) {
                selectItem(null);
            }
        }

        /// <summary>
        /// Each selection resets rotation and scale to their defaults and rebuilds the ghosts.
        /// Choosing an item clears the selection box, and a lockZZero item forces the camera into
        /// 2D.
        /// </summary>
        private void selectItem(MapItem item) {
            mCurrentItem = item;
            deleteGhost();
            mCurrentRotation = Vector3.zero;
            mCurrentScale = 0.3f;
            if (item != null) {
                spawnGhost();
                SelectionBox.Deselect();
                lockMe();
                if (item.lockZZero) {
                    CameraController.instance.Go2D();
                }
            } else {
                unlockMe();
            }
        }

        public static void DeleteGhost() {
            instance.deleteGhost();
        }

        /// <summary>
        /// The Unity null check skips ghosts that are already destroyed. Hiding the marker here
        /// keeps it visible only while ghosts exist.
        /// </summary>
        private void deleteGhost() {
            mCurrentGhost.ForEach((e) => {
                if (!e) {
                    return;
                }
                Destroy(e.gameObject);
            });
            mCurrentGhost.Clear();
            marker.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing while ghosts exist, so calling it every frame is cheap. In paint-brush mode
        /// the count is truncated area × density: radius 2 and density 0.5 give π·4·0.5 ≈ 6.28, so
        /// 6 ghosts. A small radius can give 0 ghosts.
        /// </summary>
        private void spawnGhost() {
            if (mCurrentGhost.Count > 0) {
                return;
            }
            marker.gameObject.SetActive(true);
            int numGhosts = 1;
            float radius = paintBrushRadius;
            if (isPaintBrush) {
                float density = paintBrushDensity;
                float area = Mathf.PI * radius * radius;
                numGhosts = (int)(area * density);
            }
            mCurrentGhost.Clear();
            mCurrentGhostOffsets.Clear();
            for (int i = 0; i < numGhosts; i++) {
                MapItem ghost = Instantiate(mCurrentItem);
                // Interaction, objective and mesh-collider components are stripped so the preview
                // takes no part in gameplay or mesh collision.
                Destroy(ghost.GetComponentInChildren<ObjectInteraction>());
                Destroy(ghost.GetComponentInChildren<Objective>());
                MeshCollider[] colliders = ghost.GetComponentsInChildren<MeshCollider>();
                foreach(MeshCollider col in colliders) {
                    Destroy(col);
                }
                // Only the ghost's direct children are retagged.
                foreach(Transform child in ghost.transform) {
                    child.tag = "Untagged";
                }
                ghost.name = "ghost";
                ghost.SnowLayerState();
                // A uniform angle and a uniform distance place each ghost in the brush disc, which
                // puts more of them near the centre.
                float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
                float dist = UnityEngine.Random.Range(0, radius);
                Vector3 pos = new Vector3(Mathf.Cos(angle) * dist, 0, Mathf.Sin(angle) * dist);
                mCurrentGhost.Add(ghost);
                mCurrentGhostOffsets.Add(pos);
            }
            // A single ghost (no brush, or a brush that rounds down to one) always sits exactly at
            // the cursor.
            if (numGhosts == 1) {
                mCurrentGhostOffsets[0] = Vector3.zero;
            }
        }

        /// <summary>
        /// Loads every MapItemCategory in Resources and orders them by their order field. Each
        /// category gets a button in one shared toggle group and its own item container whose
        /// buttons form a separate group. The final Find requires a category with order 0, or it
        /// throws on null.
        /// </summary>
        private void populateBottomBar() {
            List<MapItemCategory> categories = new List<MapItemCategory>();
            categories.AddRange(Resources.LoadAll<MapItemCategory>(string.Empty));
            categories.Sort((a, b) => a.order.CompareTo(b.order));

            List<CategoryButton> cats = new List<CategoryButton>();
            ToggleGroup catTemplateToggleGroup = categoryTemplate.GetComponent<ToggleGroup>();
            foreach (MapItemCategory cat in categories) {
                CategoryButton catButton = Instantiate(categoryTemplate, categoryParent);
                catButton.category = cat;
                cats.Add(catButton);
                catButton.label = cat.label;
                catButton.image = cat.image;
                catButton.toggleComp.group = catTemplateToggleGroup;
                MouseOverTooltip tt = catButton.GetComponent<MouseOverTooltip>();
                tt.languageKey = cat.languageKey;
                Transform catItemsTransform = Instantiate(itemsTemplate, itemsParent).transform;
                catButton.thisItemsParent = catItemsTransform;
                catButton.thisScrollView = itemsParentScrollView;
                List<MapItem> items = GetMapItemsOfType(cat);
                ToggleGroup itemTemplateToggleGroup = catItemsTransform.GetComponent<ToggleGroup>();
                foreach (MapItem item in items) {
                    // Hidden items get no button but remain placeable through GetMapItem and
                    // loading.
                    if (item.hideInSidePanel) {
                        continue;
                    }
                    ItemButton itemButton = Instantiate(itemTemplate, catItemsTransform, false);
                    itemButton.item = item;
                    itemButton.image = item.icon;
                    itemButton.label = item.label;
                    itemButton.toggle.group = itemTemplateToggleGroup;
                    MouseOverTooltip itemTT = itemButton.GetComponent<MouseOverTooltip>();
                    itemTT.languageKey = item.languageKey;
                }
            }
            setCategoryParentSize();
            cats.ForEach((e) => e.SetTemplateSize());
            cats.Find(e => e.category.order == 0).OnButtonClick(false);
        }

        /// <summary>
        /// Width is count × (cell + spacing) + spacing: 4 categories, 100-wide cells and spacing 10
        /// give 450. The items scroll view is then given the same position and size.
        /// </summary>
        private void setCategoryParentSize() {
            int numCats = categoryParent.childCount;
            GridLayoutGroup catTemplateGridLayoutGroup = categoryParent.GetComponent<GridLayoutGroup>();
            RectTransform catParentRecTransform = categoryParent.GetComponent<RectTransform>();
            catParentRecTransform.sizeDelta = new Vector2(numCats * (catTemplateGridLayoutGroup.cellSize.x + catTemplateGridLayoutGroup.spacing.x) + catTemplateGridLayoutGroup.spacing.x, catParentRecTransform.sizeDelta.y);
            RectTransform scrollRecTransform = itemsParentScrollView.GetComponent<RectTransform>();
            scrollRecTransform.anchoredPosition = new Vector2(catParentRecTransform.anchoredPosition.x, catParentRecTransform.anchoredPosition.y);
            scrollRecTransform.sizeDelta = catParentRecTransform.sizeDelta;
        }

        /// <summary>
        /// In 2D, a ray is cast straight down from the cursor's world point onto the "map" layer.
        /// In 3D, a ray is cast from the camera and the nearest hit that does not belong to a
        /// MapItem is kept, so items never act as ground.
        /// </summary>
        private bool getPoint(out Vector3 surfacePosition, float zBlockDepth = 0) {
            RaycastHit hitInfo;
            int mapLayerMask = 1 << LayerMask.NameToLayer("map");
            bool orth = CameraController.GetMode() == CameraController.CameraMode.TwoD;
            surfacePosition = InputManager.worldPosition;
            if (orth) {
                Ray ray = new Ray(InputManager.worldPosition, Vector3.down);
                if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mapLayerMask)) {
                    surfacePosition = hitInfo.point;
                    return true;
                }
            } else {
                Ray ray = Camera.main.ScreenPointToRay(InputManager.screenPosition);
                RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, mapLayerMask);
                if (hits.Length > 0) {
                    float lowestDistance = Mathf.Infinity;
                    for (int i = 0; i < hits.Length; i++) {
                        RaycastHit hit = hits[i];
                        if (hit.distance < lowestDistance) {
                            MapItem item = hit.collider.gameObject.GetComponentInParent<MapItem>();
                            bool isOnOtherMapItem = item != null;
                            if (isOnOtherMapItem) {
                                continue;
                            }
                            surfacePosition = hits[i].point;
                            lowestDistance = hit.distance;
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when z lies between −bound and +bound, where bound is padding plus half-depth. With
        /// a bound of 1.5, z = 1 gives signs + and − (inside), and z = 2 gives − and − (outside).
        /// Mathf.Sign(0) is 1, so z = +bound counts as inside and z = −bound as outside.
        /// </summary>
        public static bool IsInBlockZone(Vector3 position, float itemHalfDepth) {
            float paddingBound = instance.paddingAroundZZero + itemHalfDepth;
            float deltaPlus = paddingBound - position.z;
            float deltaMinus = -paddingBound - position.z;
            return Mathf.Sign(deltaPlus) != Mathf.Sign(deltaMinus);
        }

        /// <summary>
        /// Returns null while a RiderItem is being placed. Otherwise it returns the first hit on
        /// the "mapItemCollider" layer, skipping the first ghost. RaycastAll hits come in no set
        /// order, so the result is not always the nearest item.
        /// </summary>
        private MapItem getItemUnderMouse() {
            if (mCurrentGhost.Count > 0) {
                if(mCurrentGhost[0] is RiderItem) {
                    return null;
                }
            }
            Ray ray = Camera.main.ScreenPointToRay(InputManager.screenPosition);
            int mapLayerMask = 1 << LayerMask.NameToLayer("mapItemCollider");
            RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, mapLayerMask);
            foreach (RaycastHit hit in hits) {
                MapItem hitItem = hit.collider.gameObject.GetComponentInParent<MapItem>();
                if (mCurrentGhost.Count > 0) {
                    if (hitItem == mCurrentGhost[0]) {
                        continue;
                    }
                }
                return hitItem;
            }
            return null;
        }


        public static MapItemsSave Save() {
            return instance.save();
        }

        /// <summary>
        /// Null entries are skipped, which covers items destroyed without leaving mMapItems.
        /// </summary>
        private MapItemsSave save() {
            MapItemsSave save = new MapItemsSave();
            foreach (var item in mMapItems) {
                if (item == null) {
                    continue;
                }
                item.Save(save);
            }
            return save;
        }
        public static void Load(MapItemsSave items) {
            instance.load(items);
        }

        /// <summary>
        /// Loaded items are instantiated and given their saved state directly, bypassing PlaceItem,
        /// so no SetPosition or OnBeingPlaced call runs on them. Map items and hut items go through
        /// the same steps, and unknown types are logged and skipped.
        /// </summary>
        private void load(MapItemsSave items) {
            Clear();
            foreach (MapItemOnDisk itemSave in items.mapItemsOnDisk) {
                MapItem prefab = GetMapItem(itemSave.type2);
                if (prefab == null)
                {
                    Debug.LogFormat("Map item:{0} could not be found!", itemSave.type2);
                    continue;
                }
                MapItem placedItem = Instantiate(prefab, mapParent, false);
                placedItem.Load(itemSave);
                mMapItems.Add(placedItem);
            }
            foreach(MapItemOnDisk hutItemSave in items.hutItemsOnDisk) {
                MapItem hutItemPrefab = GetMapItem(hutItemSave.type2);
                if (hutItemPrefab == null) {
                    Debug.LogFormat("Map item:{0} could not be found!", hutItemSave.type2);
                    continue;
                }
                MapItem placedHutItem = Instantiate(hutItemPrefab, mapParent, false);
                placedHutItem.Load(hutItemSave);
                mMapItems.Add(placedHutItem);
            }
            // Batching runs last so every loaded scenery item is included.
            if (staticBatchScenery) {
                StaticBatchingUtility.Combine(sceneryItemParent.gameObject);
            }

        }

        public void RandomScenery() {
            Clear();
        }

        private void getMapResources() {
            mapResources.AddRange(Resources.LoadAll<MapItem>("MapItems"));
        }

        /// <summary>
        /// Limits are set before the listeners, and both handlers run once so the displays show the
        /// rounded starting values.
        /// </summary>
        private void setupPaintbrushSliders() {
            paintBrushDensityInput.minValue = minPaintBrushDensity;
            paintBrushDensityInput.maxValue = maxPaintBrushDensity;
            paintBrushRadiusInput.minValue = minPaintBrushRadius;
            paintBrushRadiusInput.maxValue = maxPaintBrushRadius;

            paintBrushDensityInput.onValueChanged.AddListener(paintBrushDensityChanged);
            paintBrushRadiusInput.onValueChanged.AddListener(paintBrushRadiusChanged);

            paintBrushRadiusChanged(paintBrushRadius);
            paintBrushDensityChanged(paintBrushDensity);
        }

        /// <summary>
        /// Snaps to the nearest multiple of paintBrushRadiusIncrements: with an increment of 0.5
        /// the precision is 2, and 1.3 becomes Round(2.6) / 2 = 1.5.
        /// </summary>
        void paintBrushRadiusChanged(float val) {
            if (paintBrushRadiusChangeCallbackBlock) {
                return;
            }
            float precision = 1f / paintBrushRadiusIncrements;
            val = Mathf.Round(val * precision) / precision;
            paintBrushRadiusDisplay.text = val.ToString();

            //feedback loop... was seeing stackoverflow errors
            paintBrushRadiusChangeCallbackBlock = true;
            paintBrushRadiusInput.value = val;
            paintBrushRadiusChangeCallbackBlock = false;
        }

        /// <summary>
        /// Same snapping and guard as the radius handler; an increment of 0.1 turns 0.27 into 0.3.
        /// </summary>
        void paintBrushDensityChanged(float val) {
            if(paintBrushDensityChangeCallbackBlock) {
                return;
            }
            float precision = 1f / paintBrushDensityIncrements;
            val = Mathf.Round(val * precision) / precision;
            paintBrushDensityDisplay.text = val.ToString();

            //feedback loop... was seeing stackoverflow errors
            paintBrushDensityChangeCallbackBlock = true;
            paintBrushDensityInput.value = val;
            paintBrushDensityChangeCallbackBlock = false;
        }
    }
}
