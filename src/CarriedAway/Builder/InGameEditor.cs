/*
 * Runs the in-game build mode. init loads the saved graph and subscribes inputControls, which runs
 * each input pass and turns mouse and key input into building, moving, copy-paste, delete and
 * undo/redo work on the Graph. finish unsubscribes, then writes the graph, map items and ropes
 * back into the current map save and to disk. The active mode is not stored as a flag. It is
 * derived from shared lists and fields: copying while mCopiedItems holds preview copies, mass
 * moving while mCurrentMassMoveNodes is non-empty, and single editing while mCurrentNode is marked
 * as editing. Most user edits sit between UndoManager.StartRecording and StopRecording, so each
 * one becomes a single undo step.
 */
using CarriedAway;
using CarriedAway.CameraControls;
using CarriedAway.Cursors;
using CarriedAway.Highlighting;
using CarriedAway.InputControls;
using CarriedAway.Selection;
using CarriedAway.Sandbox;
using CarriedAway.Steam.Workshop;
using CarriedAway.UI;
using CarriedAway.Tutorials;
using CarriedAway.Lifts;
using CarriedAway.Core;
using CarriedAway.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.Builder
{
    /// <summary>
    /// Game mode for building on the current map; GameMode calls init on entry, doUpdate while
    /// active and finish on exit.
    /// </summary>
    public class InGameEditor : GameMode
    {
        /// <summary>
        /// Cached result of the scene lookup in instance; it stays null if no InGameEditor exists.
        /// </summary>
        private static InGameEditor inGameEditor;
        /// <summary>
        /// Finds the component lazily on first use and logs an error, returning null, when none is
        /// in the scene, so static helpers such as isEditing throw if called without one.
        /// </summary>
        public static InGameEditor instance
        {
            get
            {
                if (inGameEditor == null)
                {
                    inGameEditor = FindObjectOfType<InGameEditor>();
                }

                if (inGameEditor == null)
                {
                    Debug.LogError("inGameEditor script not attached to any gameobject");
                }

                return inGameEditor;
            }
        }

        //fields for things
        public Transform copyParent;
        /// <summary>
        /// Shown only when the map is neither a campaign level nor a workshop save; see init.
        /// </summary>
        public GameObject returnToSandbox;

        [Header("Snapshot")]
        public GameObject snapshotMenu;
        public Transform snapshotParent;
        public SnapshotGO snapshotTemplate;
        public InputField snapshotNameText;
        public Button snapshotButton;

        /// <summary>
        /// When set before entering, init skips loading the map save once and then resets it, so
        /// the flag affects a single entry only.
        /// </summary>
        public static bool IgnoreLoad;

        /// <summary>
        /// Copy mode lasts exactly as long as the preview list is non-empty; ClearCopiedItems ends
        /// it.
        /// </summary>
        private bool isCopying
        {
            get
            {
                return mCopiedItems.Count > 0;
            }
        }

        /// <summary>
        /// Mass move mode lasts while the moved-node list holds entries; finishing, cancelling and
        /// deleteList all clear it.
        /// </summary>
        private bool isMassMoving
        {
            get
            {
                return mCurrentMassMoveNodes.Count > 0;
            }
        }

        /// <summary>
        /// Besides answering, this forces SelectionBox.ObjectsCanBeSelected to false while
        /// something is hovered and otherwise leaves the setting as it was, so reading it has side
        /// effects.
        /// </summary>
        public static bool ItemUnderMouse
        {
            get
            {
                bool ret = instance.mCurrentGraphItemUnderMouse != null;
                SelectionBox.ObjectsCanBeSelected = ret ? false : SelectionBox.ObjectsCanBeSelected;
                return ret;
            }
        }

        public static bool isEditing
        {
            get
            {
                return instance.editing;
            }
        }

        /// <summary>
        /// Each read also updates the SelectionBox: box selection is disabled for the whole time
        /// any copy, mass move or single-node edit is under way, and object selection is switched
        /// off then too.
        /// </summary>
        private bool editing
        {
            get
            {
                bool ret = isCopying || isMassMoving || (mCurrentNode != null && mCurrentNode.isEditing);
                SelectionBox.CanSelect = !ret;
                SelectionBox.ObjectsCanBeSelected = ret ? false : SelectionBox.ObjectsCanBeSelected;
                return ret;
            }
        }

        /// <summary>
        /// Nodes moved together by a mass move; filled in initMoveExistingNode with the non-fixed
        /// selected nodes, translated in updateMoveMassNodes.
        /// </summary>
        List<Node> mCurrentMassMoveNodes = new List<Node>();
        /// <summary>
        /// Preview copies parented under copyParent that follow the mouse; each paste copies them
        /// again, so they stay until ClearCopiedItems.
        /// </summary>
        List<GraphItem> mCopiedItems = new List<GraphItem>();
        /// <summary>
        /// Links whose two ends are both in the mass move set; rebuilt at the start of every mass
        /// move.
        /// </summary>
        List<Link> mLinksToIgnoreWhenMassMoving = new List<Link>();
        /// <summary>
        /// Node currently being built or dragged on its own; null when no single-node edit is
        /// active.
        /// </summary>
        Node mCurrentNode;
        /// <summary>
        /// True while the current node was started by splitting a link, so finishCurrentNode can
        /// record the link ends for the tutorial.
        /// </summary>
        bool multiBuilding;
        /// <summary>
        /// True for a drag started by initMoveExistingNode, which swaps the finish and cancel
        /// buttons in updateMoveSingleExistingNode; it also blocks starting a new build.
        /// </summary>
        bool dragging;
        float mTimeAtButtonDown;
        GraphItem startGraphItem;
        /// <summary>
        /// The three hover fields below are refreshed by getFocus each pass and read by
        /// startItemOrMulti and initMoveExistingNode.
        /// </summary>
        Node currentNodeUnderMouse;
        Link currentLinkUnderMouse;
        Entity currentEntityUnderMouse;
        /// <summary>
        /// Item returned by getFocus this pass; used to play the hover sound only when the hovered
        /// item changes.
        /// </summary>
        GraphItem mCurrentGraphItemUnderMouse;
        /// <summary>
        /// Position the dragged node had when the drag began, used to put it back when the tutorial
        /// blocks the move.
        /// </summary>
        Vector2 mStartedDraggingAt;
        /// <summary>
        /// End positions of the link being split, kept for the tutorial record made when the
        /// multi-build finishes.
        /// </summary>
        Vector2 mMultiP1;
        Vector2 mMultiP2;

        #region functions

        /// <summary>
        /// Copies are cleared whenever build mode exits, and undo history and snapshots are reset
        /// on every map load, for as long as this component is enabled.
        /// </summary>
        void OnEnable()
        {
            EventManager.StartListening(GameEvent.BuildModeExiting, ClearCopiedItems);
            EventManager.StartListening(GameEvent.MapLoaded, mapLoaded);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.MapLoaded, mapLoaded);
            EventManager.StopListening(GameEvent.BuildModeExiting, ClearCopiedItems);
        }

        public override bool readyToInit()
        {
            return true;
        }

        /// <summary>
        /// Skips loading the save when IgnoreLoad is set or when the map is a tutorial that is not
        /// yet done, so such a tutorial starts from an empty graph.
        /// </summary>
        protected override void init()
        {
            bool ignoreLoad = IgnoreLoad || (MapEditor.currentMapSave.isTutorial && !MapEditor.currentMapSave.tutorialDone);
            if (!ignoreLoad)
            {
                InGameMapItemEditor.Load(MapEditor.currentMapSave);
                Graph.Load(MapEditor.currentMapSave);
            }

            // Switches the camera to its 2D view using its configured lerp time.
            CameraController.instance.Go2D(CameraController.instance.timeTakenToLerp, false);
            IgnoreLoad = false;
            // Registers checkForSingleNode to run on GraphItem selections; finish removes it with
            // the same delegate.
            SelectionBox.AddSelectionTypeAndAction(typeof(GraphItem), checkForSingleNode);

            snapshotButton.interactable = true;

            returnToSandbox.SetActive(!(MapEditor.currentMapSave.isCampaignLevel || MapEditor.currentMapSave is WorkshopSave));
            Graph.ChangeToMode(ResourceManager.currentGraphType);


            // From here on inputControls runs at medium priority until finish unsubscribes it.
            InputManager.Subscribe(inputControls, ActionPriority.Medium);
            EventManager.TriggerEvent(GameEvent.BuildModeEntering);

            // When a previous run recorded the first item to break, its link is found through the
            // nodes at its two end points and coloured red, then the record is cleared so the
            // marking happens once.
            if (GraphItem.firstToBreak == null)
            {
                return;
            }
            Vector2 p1 = GraphItem.firstToBreak.p1;
            Vector2 p2 = GraphItem.firstToBreak.p2;
            Node n1 = Graph.GetNodeAt(p1, GraphItem.firstToBreak.type);
            Node n2 = Graph.GetNodeAt(p2, GraphItem.firstToBreak.type);
            if (n1 != null && n2 != null)
            {
                Link l = Graph.GetLinkBetween(n1, n2);
                l.SetColour(Color.red);
            }
            else
            {
                Debug.LogFormat("Error: Node Null: Node1:{0}, Node2:{1}", n1, n2);
            }
            GraphItem.firstToBreak = null;
        }

        /// <summary>
        /// Order matters: input and selection are released first, the graph is saved while still in
        /// the current graph type, and only then is the mode switched back to Tower and
        /// BuildModeExiting raised, which also runs ClearCopiedItems through the listener set in
        /// OnEnable.
        /// </summary>
        protected override void finish()
        {
            InputManager.UnSubscribe(inputControls, ActionPriority.Medium);
            SelectionBox.Deselect(true);
            SelectionBox.RemoveSelectionTypeAndAction(typeof(GraphItem), checkForSingleNode);

            
            snapshotButton.interactable = false;

            MapEditor.currentMapSave.levelSave.graphSave = Graph.Save(true);
            MapEditor.currentMapSave.levelSave.inGameMapItemSave = InGameMapItemEditor.Save();
            MapEditor.currentMapSave.levelSave.ropeSaves = LiftManager.GetRopeSaves();
            MapEditor.currentMapSave.SaveToDisk();
            Graph.ChangeToMode(GraphType.Tower);
            EventManager.TriggerEvent(GameEvent.BuildModeExiting);
        }

        protected override void doUpdate()
        {
            Analytics.AnalyticsTracker.BuilderUpdate();
        }

        /// <summary>
        /// Handlers run in a fixed order each pass; earlier ones call UseControl so that later
        /// checks of the same control, such as the cancel that opens the exit menu, do not also
        /// fire.
        /// </summary>
        void inputControls()
        {
            GraphItem focus = getFocus();
            // Plays the hover sound only when the focus moves to a new non-null item, not every
            // pass while hovering the same one.
            if (focus != null && focus != mCurrentGraphItemUnderMouse)
            {
                AkSoundEngine.PostEvent("Play_GUI_Hover", gameObject);
            }
            mCurrentGraphItemUnderMouse = focus;

            #region Undo Redo
            if (InputManager.GetControl(InputControl.Undo, InputEventType.DOWN, true, false))
            {
                Undo();
            }
            if (InputManager.GetControl(InputControl.Redo, InputEventType.DOWN, true, false))
            {
                Redo();
            }
            #endregion

            // While a paste preview exists only copy controls are handled and the method returns
            // early, so building, moving, deleting and mode switches are unavailable until the
            // copy is cleared.
            if (isCopying)
            {
                ToolBoxManager.CopyOn();
                updateCopy();
                // Cancel or a selection-box press throws the preview away; a DrawAndBuild click
                // pastes it and leaves the preview active for further pastes.
                if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, false, false) ||
                    InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, false, false))
                {
                    ClearCopiedItems();
                    InputManager.UseControl(InputControl.CancelCurrentOperation);
                    return;
                }
                else if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.CLICK, false, false))
                {
                    finishCopy();
                }
                OutlineSystem.outlineColor = OutlineSystem.notConnected;
                return;
            }

            //functions for copy/cutting
            #region Copy n Pasting
            if (InputManager.GetControl(InputControl.Copy, InputEventType.DOWN, true, false))
            {
                Copy();
            }
            // The move control acts as cut; it is only marked as used when GraphItems are
            // selected, so with an empty selection other handlers can still see it.
            if (InputManager.GetControl(InputControl.MapEditorMoveItem, InputEventType.DOWN, true, false))
            {
                if (SelectionBox.GetSelectedObjects<GraphItem>().Count > 0)
                {
                    InputManager.UseControl(InputControl.MapEditorMoveItem);
                }
                Cut();
            }
            if (InputManager.GetControl(InputControl.Delete, InputEventType.DOWN, true, false))
            {
                Delete();
            }
            #endregion

            if (InputManager.GetControl(InputControl.SandboxToBuilder, InputEventType.DOWN, false, false))
            {
                GameModeManager.instance.ToMapEditor();
            }

            // Mass move takes precedence over a single-node edit; both run before the build and
            // cancel checks below so they can use those controls first.
            if (isMassMoving)
            {
                updateMoveMassNodes();
            }
            else if (mCurrentNode != null && mCurrentNode.isEditing)
            {
                updateMoveSingleExistingNode();
            }

            if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN))
            {
                startItemOrMulti();
            }

            if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN))
            {
                initMoveExistingNode();
            }

            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN))
            {
                //Note: this technically handles all of the cancelCurrentOperations, but some need to not use the control yet,
                //otherwise higher ones can't use that control.
                UIPopupManager.ExitToMainMenu();
                InputManager.UseControl(InputControl.CancelCurrentOperation);
            }

            if (InputManager.GetControl(InputControl.StartStopSimulation, InputEventType.DOWN))
            {
                GameModeManager.SetGameMode(GameModeType.Simulation);
                InputManager.UseControl(InputControl.StartStopSimulation);
            }

            // A plain click on a hovered item ends any box and selects just that item.
            if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.CLICK, true, true) && mCurrentGraphItemUnderMouse != null)
            {
                InputManager.UseControl(InputControl.SelectionBox);
                SelectionBox.StopBox();
                List<GameObject> temp = new List<GameObject>();
                temp.Add(mCurrentGraphItemUnderMouse.gameObject);
                SelectionBox.Select(temp, true);
            }
        }

        /// <summary>
        /// Deletes the selection, or the hovered item when nothing is selected; blocked by the
        /// tutorial like the other public actions.
        /// </summary>
        public void Delete()
        {
            if (TutorialManager.BlockAction(TutorialAction.Delete))
            {
                return;
            }
            deleteSelected(true);
        }

        /// <summary>
        /// The undo itself is wrapped in a tutorial record block after recording the Undo action,
        /// so the tutorial sees it as one action; Redo below follows the same sequence.
        /// </summary>
        public void Undo()
        {
            if (TutorialManager.BlockAction(TutorialAction.Undo))
            {
                return;
            }
            TutorialManager.ActionPassed();
            TutorialManager.RecordAction(TutorialAction.Undo);
            TutorialManager.BeginRecordBlock();
            UndoManager.Undo();
            TutorialManager.EndRecordBlock();
            TutorialManager.ActionPassed();
            EventManager.TriggerEvent(GameEvent.UndoButtonPressed);
            AkSoundEngine.PostEvent("Play_Undo", gameObject);
        }
        public void Redo()
        {
            if (TutorialManager.BlockAction(TutorialAction.Redo))
            {
                return;
            }

            TutorialManager.ActionPassed();
            TutorialManager.RecordAction(TutorialAction.Redo);
            TutorialManager.BeginRecordBlock();
            UndoManager.Redo();
            TutorialManager.EndRecordBlock();
            TutorialManager.ActionPassed();
            EventManager.TriggerEvent(GameEvent.RedoButtonPressed);
            AkSoundEngine.PostEvent("Play_Redo", gameObject);
        }

        /// <summary>
        /// Chooses what a build press does, in priority: a hovered node or entity grows a new item
        /// from that node, a hovered link is split by a MultiLink, and otherwise an active surface
        /// marker creates a fixed Jump bolt at the surface point and grows the item from it.
        /// </summary>
        void startItemOrMulti()
        {
            if (SelectionBox.SelectionTool || dragging)
            {
                return;
            }
            if (currentNodeUnderMouse != null || currentEntityUnderMouse != null)
            {
                if (TutorialManager.BlockAction(TutorialAction.Build))
                {
                    return;
                }
                InputManager.UseControl(InputControl.DrawAndBuild);
                AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);
                SelectionBox.Deselect(true);
                UndoManager.StartRecording();
                // The hovered node wins over the entity; with only an entity hovered, its node is
                // used as the anchor.
                mCurrentNode = ResourceManager.GetResource<GraphItem>(ResourceManager.currentItemType, ResourceManager.currentGraphType).Init(currentNodeUnderMouse ?? currentEntityUnderMouse.node);

                // A wheel has no drag phase, so the edit ends here and its recording is closed at
                // once.
                if (ResourceManager.currentItemType == GraphItemType.Wheel)
                {
                    mCurrentNode = null;
                    UndoManager.StopRecording();
                }

            }
            else if (currentLinkUnderMouse != null)
            {
                if (TutorialManager.BlockAction(TutorialAction.MultiBuild))
                {
                    return;
                }
                AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);
                InputManager.UseControl(InputControl.DrawAndBuild);
                SelectionBox.Deselect(true);
                UndoManager.StartRecording();
                // The link's end positions are saved before building so the tutorial record in
                // finishCurrentNode can refer to the original link.
                mCurrentNode = MultiLink.Init(currentLinkUnderMouse, ResourceManager.currentItemType, ResourceManager.currentGraphType);
                mMultiP1 = currentLinkUnderMouse.node1.position;
                mMultiP2 = currentLinkUnderMouse.node2.position;
                multiBuilding = true;
            }
            else if (SurfaceBuilder.instance.innerMarker.activeSelf && SurfaceBuilder.instance.isActive)
            {
                if (TutorialManager.BlockAction(TutorialAction.Build))
                {
                    return;
                }
                InputManager.UseControl(InputControl.DrawAndBuild);
                AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);
                SelectionBox.Deselect(true);
                UndoManager.StartRecording();
                // The anchor bolt is placed and initialised on itself before the new item is
                // attached to it, then pinned as fixed.
                Node newNode = ResourceManager.GetResource<Node>(GraphItemType.Bolt, GraphType.Jump);
                newNode.transform.position = SurfaceBuilder.GetPlacePosition();
                newNode.Init(newNode);
                mCurrentNode = ResourceManager.GetResource<GraphItem>(ResourceManager.currentItemType, GraphType.Jump).Init(newNode);
                ((JumpNode)newNode).SetIsFixed(true);
            }
        }

        #region hover logic

        /// <summary>
        /// Picks the hover target in the order entity, node, link and highlights it; during any
        /// edit it returns null and turns highlighting off, though the three under-mouse fields are
        /// still updated.
        /// </summary>
        GraphItem getFocus()
        {
            if (InputManager.ignoreInput)
            {
                return null;
            }
            currentNodeUnderMouse = Graph.GetGraphItemAtArea<Node>(InputManager.worldPosition, InputManager.mouseRadius, null, ResourceManager.currentGraphType);
            currentLinkUnderMouse = Graph.GetGraphItemAtArea<Link>(InputManager.worldPosition, InputManager.mouseRadius, null, ResourceManager.currentGraphType);
            currentEntityUnderMouse = Graph.GetGraphItemAtArea<Entity>(InputManager.worldPosition, InputManager.mouseRadius, null, ResourceManager.currentGraphType);
            if (editing)
            {

                CursorManager.AddBuildingCursor();
                ObjectHighlighter.TurnOff();
                return null;
            }
            if (currentEntityUnderMouse != null)
            {
                currentEntityUnderMouse.Highlight();
                CursorManager.AddBuildingCursor();
                return currentEntityUnderMouse;
            }
            if (currentNodeUnderMouse != null)
            {
                currentNodeUnderMouse.Highlight();
                CursorManager.AddBuildingCursor();
                return currentNodeUnderMouse;
            }
            if (currentLinkUnderMouse != null)
            {
                currentLinkUnderMouse.Highlight();
                CursorManager.AddBuildingCursor();
                return currentLinkUnderMouse;
            }
            return null;
        }
        #endregion

        #region COPY/PASTE
        /// <summary>
        /// Cut copies the selection into the preview and then deletes the originals, so the pasted
        /// items replace them.
        /// </summary>
        public void Cut()
        {
            if (TutorialManager.BlockAction(TutorialAction.Cut))
            {
                return;
            }
            initCut();
            TutorialManager.RecordAction(TutorialAction.Cut);
        }

        /// <summary>
        /// Deselects after copying, unlike Cut, because nothing is deleted and the originals should
        /// not stay selected.
        /// </summary>
        public void Copy()
        {
            if (TutorialManager.BlockAction(TutorialAction.Copy))
            {
                return;
            }
            initCopy();
            SelectionBox.Deselect(true);
            TutorialManager.RecordAction(TutorialAction.Copy);
        }

        /// <summary>
        /// initCopy must run first: deleteSelected reads the same selection, and with an empty
        /// selection both steps do nothing; passing false stops the hovered item being deleted in
        /// its place.
        /// </summary>
        void initCut()
        {
            initCopy();
            deleteSelected(false);
        }

        /// <summary>
        /// Builds the preview once; repeated calls while copying return early. Only non-node items
        /// are taken from the selection, and their nodes are added back next.
        /// </summary>
        void initCopy()
        {
            if (isCopying)
            {
                return;
            }
            EventManager.TriggerEvent(GameEvent.ItemsCopied);
            SelectionBox.StopBox();
            SelectionBox.CanSelect = false;
            List<GraphItem> copySelected = SelectionBox.GetSelectedObjects<GraphItem>().FindAll(delegate (GraphItem e) { return !(e is Node); });

            if (copySelected.Count < 1)
            {
                return;
            }
            AkSoundEngine.PostEvent("Play_Copy", gameObject);

            // The loop re-reads Count, so items appended by AddMissingNodesToList are visited too.
            for (int i = 0; i < copySelected.Count; i++)
            {
                copySelected[i].AddMissingNodesToList(copySelected);
            }

            List<Node> nodes = copySelected.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return e as Node; });

            // The copy parent is first placed at the grid-snapped average of the node positions,
            // e.g. nodes at (0,0) and (4,2) give (2,1), so that after parenting the copies sit
            // around it.
            Vector2 center = Vector2.zero;
            int count = 0;
            foreach (Node n in nodes)
            {
                center += n.position;
                count++;
            }
            center /= count;

            copyParent.transform.position = Grid.PointToGrid(center, false, false, false);

            // One map is shared across all Copy calls so they can share the mapping from original
            // nodes to copied nodes.
            Dictionary<Node, Node> nodeMap = new Dictionary<Node, Node>();
            foreach (GraphItem n in copySelected)
            {
                GraphItem newItem = n.Copy(nodeMap);
                // Unity's SetParent keeps world positions by default, so the copies keep their
                // layout and then move with copyParent when it jumps to the mouse.
                newItem.transform.SetParent(copyParent.transform);
                mCopiedItems.Add(newItem);
            }
            OutlineSystem.outlineColor = OutlineSystem.notConnected;
            copyParent.transform.position = Grid.PointToGrid(InputManager.worldPosition, false, false, false);
        }

        /// <summary>
        /// Rotation uses HOLDPAUSE so holding the key keeps turning; flips react once per press.
        /// </summary>
        void updateCopy()
        {
            if (InputManager.GetControl(InputControl.RotateItemPositiveZAxis, InputEventType.HOLDPAUSE, false, false))
            {
                Rotate(true);
            }
            if (InputManager.GetControl(InputControl.RotateItemNegativeZAxis, InputEventType.HOLDPAUSE, false, false))
            {
                Rotate(false);
            }
            if (InputManager.GetControl(InputControl.FlipItemXAxis, InputEventType.DOWN, false, false))
            {
                Flip(true);
            }
            if (InputManager.GetControl(InputControl.FlipItemYAxis, InputEventType.DOWN, false, false))
            {
                Flip(false);
            }
            // The preview follows the grid-snapped mouse with z set to -1.
            Vector3 p = Grid.PointToGrid(InputManager.worldPosition, false, false, false);
            p.z = -1;
            copyParent.transform.position = p;

            List<Node> nodes = mCopiedItems.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return e as Node; });
            List<GraphItem> otherItems = mCopiedItems.FindAll(delegate (GraphItem e) { return !(e is Node); });
            // Nodes get their temp positions from the moved parent and are updated before the
            // other items, which are updated after them.
            nodes.ForEach(delegate (Node e) { e.SetTempPosition(e.position); });
            foreach (Node n in nodes)
            {
                n.copyUpdate();
            }
            foreach (GraphItem n in otherItems)
            {
                n.copyUpdate();
            }
        }

        /// <summary>
        /// Turns the preview by one degree per call about the z axis; clockwise true adds, false
        /// subtracts.
        /// </summary>
        public void Rotate(bool clockwise)
        {
            copyParent.transform.Rotate(0f, 0f, clockwise ? 1 : -1);
        }

        /// <summary>
        /// Mirrors the preview by negating one scale axis, and mirrors the z angle too so the shape
        /// does not turn: an angle of 30 becomes 330.
        /// </summary>
        public void Flip(bool horizontal)
        {
            Vector3 scaleFlip = copyParent.transform.localScale;
            Vector3 rotationFlip = copyParent.transform.eulerAngles;
            if (horizontal)
            {
                scaleFlip.x *= -1;
            }
            else
            {
                scaleFlip.y *= -1;
            }
            rotationFlip.z = 360 - rotationFlip.z;
            copyParent.transform.localScale = scaleFlip;
            copyParent.transform.eulerAngles = rotationFlip;
        }

        /// <summary>
        /// Pastes by copying the preview again as one undo step, so the preview remains for more
        /// pastes. Invalid preview items are skipped, and every new item gets FinishCopy before any
        /// gets FinishMove.
        /// </summary>
        void finishCopy()
        {
            EventManager.TriggerEvent(GameEvent.ItemsPasted);

            List<Node> nodes = mCopiedItems.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return e as Node; });

            nodes.ForEach(delegate (Node e) { e.SetTempPosition(e.position); });

            UndoManager.StartRecording();

            // The grid is disabled while the new items are created and finished, and its state is
            // reloaded afterwards.
            Grid.TemporaryDisable();
            Dictionary<Node, Node> nodeMap = new Dictionary<Node, Node>();
            List<GraphItem> newItems = new List<GraphItem>();
            foreach (GraphItem n in mCopiedItems)
            {
                if (!n.Valid())
                {
                    continue;
                }
                GraphItem newN = n.Copy(nodeMap);
                newItems.Add(newN);
            }

            newItems.ForEach(delegate (GraphItem e) { e.FinishCopy(); });
            newItems.ForEach(delegate (GraphItem e) { e.FinishMove(); });

            // Copied nodes left with no connected items, for example because their items were
            // invalid, are deleted.
            foreach (Node n in newItems.FindAll(delegate (GraphItem e) { return e is Node; }))
            {
                if (n.connectedItems.Count == 0)
                {
                    n.Delete();
                }
            }

            Grid.LoadGridState();
            UndoManager.StopRecording();
        }

        /// <summary>
        /// Does nothing when there is no preview; otherwise turns the copy tool off, deletes the
        /// preview items and empties the list, which ends copy mode.
        /// </summary>
        public void ClearCopiedItems()
        {
            if (mCopiedItems.Count == 0)
            {
                return;
            }
            ToolBoxManager.CopyOff();
            deleteList(mCopiedItems);
            mCopiedItems.Clear();
        }
        #endregion

        #region move node
        /// <summary>
        /// Decides between a single-node drag and a mass move when the selection button is pressed
        /// over an item. Clicking outside the current selection drops it, so only the clicked item
        /// counts.
        /// </summary>
        void initMoveExistingNode()
        {
            if (TutorialManager.BlockAction(TutorialAction.MoveNode))
            {
                return;
            }

            bool singleClicking = mCurrentGraphItemUnderMouse == null ? false : true;
            if (!singleClicking)
            {
                return;
            }
            AkSoundEngine.PostEvent("Play_GUI_Click", gameObject);

            List<GraphItem> nodeAndLinks = SelectionBox.GetSelectedObjects<GraphItem>();

            List<Node> nodes = nodeAndLinks.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return (Node)e; });

            if (!nodeAndLinks.Contains(mCurrentGraphItemUnderMouse))
            {
                SelectionBox.Deselect(true);
                nodeAndLinks.Clear();
                nodes.Clear();
            }

            // moving is true when the hovered node is one of the selected nodes, or when no node
            // is hovered, such as when a link is clicked.
            bool moving = nodeAndLinks.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return e as Node; }).Contains(currentNodeUnderMouse);
            moving |= currentNodeUnderMouse == null;

            // With nothing selected the nodes come from the clicked link's two ends or the clicked
            // wheel's node; clicking a wheel gives one node and so a single drag, clicking a link
            // gives two and a mass move.
            if (nodeAndLinks.Count == 0)
            {
                List<GraphItem> temp = new List<GraphItem>();
                if (mCurrentGraphItemUnderMouse is Link)
                {
                    Link l = mCurrentGraphItemUnderMouse as Link;
                    temp.Add(l);
                    temp.Add(l.node1);
                    temp.Add(l.node2);
                }
                if (mCurrentGraphItemUnderMouse is Wheel)
                {
                    Wheel w = mCurrentGraphItemUnderMouse as Wheel;
                    temp.Add(w);
                    temp.Add(w.node);
                }
                nodes = temp.FindAll(delegate (GraphItem e) { return e is Node; }).ConvertAll(delegate (GraphItem e) { return (Node)e; });
            }
            else if (nodes.Count == 0)
            {
                foreach (GraphItem item in nodeAndLinks)
                {
                    if (item is Link)
                    {
                        Link link = (Link)item;
                        if (!nodes.Contains(link.node1))
                        {
                            nodes.Add(link.node1);
                        }
                        if (!nodes.Contains(link.node2))
                        {
                            nodes.Add(link.node2);
                        }
                    }
                    if (item is Entity)
                    {
                        Entity entity = (Entity)item;
                        if (!nodes.Contains(entity.node))
                        {
                            nodes.Add(entity.node);
                        }
                    }
                }
            }
            // One node, or a hovered node outside the selection, starts a single drag; for example
            // three selected nodes with one of them clicked give a mass move instead.
            if (nodes.Count == 1 || !moving)
            {
                if (!TutorialManager.BlockAction(TutorialAction.MoveNode))
                {
                    SelectionBox.Deselect(true);
                    UndoManager.StartRecording();
                    // Drags the hovered node when there is one, otherwise the first collected
                    // node.
                    mCurrentNode = currentNodeUnderMouse == null ? nodes[0] : currentNodeUnderMouse;
                    mCurrentNode.isEditing = true;
                    dragging = true;
                    mStartedDraggingAt = mCurrentNode.position;
                }
            }
            else
            {
                if (!TutorialManager.BlockAction(TutorialAction.MultiMoveNode))
                {
                    UndoManager.StartRecording();
                    // Fixed nodes are left out of the move; foundations are kept here but skipped
                    // when translating.
                    mCurrentMassMoveNodes.AddRange(nodes.FindAll(delegate (Node e) { return !e.isFixed; }));
                    mLinksToIgnoreWhenMassMoving.Clear();
                    dragging = true;
                    // The working list is trimmed of foundations and fixed nodes, after which
                    // nodes with a link to a node outside it are passed as boundary nodes to the
                    // distance highlighter.
                    nodes.RemoveAll(delegate (Node e) { return (e is Foundation) || e.isFixed; });

                    List<Node> canMove = new List<Node>();
                    foreach (Node n in nodes)
                    {
                        foreach (Link l in n.connectedItems.FindAll(delegate (GraphItem e) { return e is Link; }))
                        {
                            Node otherNode = l.GetOtherNode(n);
                            if (!nodes.Contains(otherNode))
                            {
                                canMove.Add(n);
                                break;
                            }
                        }
                    }
                    DistanceHighlighter.TurnOnMulti(canMove, nodes.ConvertAll(delegate (Node e) { return e; }), InputManager.worldPosition);
                    foreach (Node n in nodes)
                    {
                        foreach (Link l in n.connectedItems.FindAll(delegate (GraphItem e) { return e is Link; }))
                        {
                            if (nodes.Contains(l.GetOtherNode(n)))
                            {
                                mLinksToIgnoreWhenMassMoving.Add(l);
                            }
                        }
                    }
                }
            }
            InputManager.UseControl(InputControl.SelectionBox);
        }

        /// <summary>
        /// Runs each pass during a single-node edit: it keeps the node and its connections selected
        /// and puts the node at the mouse position rounded by the tutorial. A drag started by
        /// initMoveExistingNode ends on selection-button release and cancels on a build press; a
        /// build started by startItemOrMulti ends on build release and cancels on a selection
        /// press.
        /// </summary>
        void updateMoveSingleExistingNode()
        {
            if (mCurrentNode == null)
            {
                return;
            }
            DistanceHighlighter.TurnOn(mCurrentNode);
            SelectionBox.Select(mCurrentNode.connectedItems.ConvertAll(delegate (GraphItem e) { return e.gameObject; }), true);
            List<GameObject> gos = new List<GameObject>();
            gos.Add(mCurrentNode.gameObject);
            SelectionBox.Select(gos, true);

            Vector3 position = InputManager.worldPosition;

            mCurrentNode.position = TutorialManager.RoundPosition(position);

            if (dragging)
            {
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, true, true))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    cancelCurrentOperation();
                }
                else if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.UP, true, true))
                {
                    // If the tutorial rejects the move, the node returns to its start position
                    // before finishing, so the drag leaves it where it was.
                    if (TutorialManager.BlockMoveNode(mStartedDraggingAt, mCurrentNode.position))
                    {
                        mCurrentNode.position = mStartedDraggingAt;
                    }
                    else
                    {
                        TutorialManager.RecordAction(TutorialAction.MoveNode, mStartedDraggingAt, mCurrentNode.position);
                        TutorialManager.ActionPassed();
                    }
                    TutorialManager.BeginRecordBlock();
                    finishCurrentNode();
                    TutorialManager.EndRecordBlock();


                    dragging = false;
                }
            }
            else
            {
                if (InputManager.GetControl(InputControl.SelectionBox, InputEventType.DOWN, true, true))
                {
                    InputManager.UseControl(InputControl.SelectionBox);
                    cancelCurrentOperation();
                }
                else if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, true, true))
                {
                    finishCurrentNode();
                }
            }

            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, true, false))
            {
                InputManager.UseControl(InputControl.CancelCurrentOperation);
                cancelCurrentOperation();
            }
            // Raised every pass while editing, not only when the edit ends.
            EventManager.TriggerEvent(GameEvent.EditedGraph);
        }

        /// <summary>
        /// Does nothing while a tutorial is active or no node is being edited. Otherwise it ends
        /// the edit and, when StopRecording reports a recording, undoes it so the graph returns to
        /// its state before the edit.
        /// </summary>
        void cancelCurrentOperation()
        {
            if (TutorialManager.Active)
            {
                return;
            }
            if (mCurrentNode == null)
            {
                return;
            }
            DistanceHighlighter.TurnOff();
            mCurrentNode.isEditing = false;
            mCurrentNode.FinishMove();
            mCurrentNode = null;
            dragging = false;
            SelectionBox.Deselect(true);
            if (UndoManager.StopRecording())
            {
                UndoManager.Undo();
            }
        }

        /// <summary>
        /// Ends the edit and closes the recording, keeping the changes; for a link split the
        /// tutorial record and its block wrap the finishing steps.
        /// </summary>
        void finishCurrentNode()
        {
            if (multiBuilding)
            {
                TutorialManager.RecordAction(ResourceManager.currentItemType, mMultiP1, mMultiP2, mCurrentNode.position);
                TutorialManager.BeginRecordBlock();
            }
            DistanceHighlighter.TurnOff();
            mCurrentNode.isEditing = false;
            mCurrentNode.FinishMove();
            mCurrentNode = null;
            SelectionBox.Deselect(true);
            UndoManager.StopRecording();
            if (multiBuilding)
            {
                TutorialManager.EndRecordBlock();
            }
            multiBuilding = false;
        }

        /// <summary>
        /// Runs each pass during a mass move. Cancel ends it and reverts, releasing
        /// MoveExistingNode ends it and keeps the result, and otherwise all moved nodes are
        /// translated by the same offset.
        /// </summary>
        void updateMoveMassNodes()
        {
            foreach (Node n in mCurrentMassMoveNodes)
            {
                SelectionBox.Select(n.connectedItems.ConvertAll(delegate (GraphItem e) { return e.objectInteraction; }));
                SelectionBox.Select(n.objectInteraction);
            }
            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, true, true))
            {
                InputManager.UseControl(InputControl.CancelCurrentOperation);
                foreach (Node n in mCurrentMassMoveNodes)
                {
                    n.FinishMove();
                }
                DistanceHighlighter.TurnOff();
                EventManager.TriggerEvent(GameEvent.EditedGraph);
                dragging = false;
                mCurrentNode = null;
                mCurrentMassMoveNodes.Clear();
                // Cancelling a mass move undoes every translation recorded since the drag started,
                // and nothing when none was recorded.
                if (UndoManager.StopRecording())
                {
                    UndoManager.Undo();
                }
                return;
            }

            if (InputManager.GetControl(InputControl.MoveExistingNode, InputEventType.UP, true, true))
            {
                foreach (Node n in mCurrentMassMoveNodes)
                {
                    n.FinishMove();
                }
                DistanceHighlighter.TurnOff();
                SelectionBox.Deselect(true);
                EventManager.TriggerEvent(GameEvent.EditedGraph);
                mCurrentMassMoveNodes.Clear();
                dragging = false;
                mCurrentNode = null;
                UndoManager.StopRecording();
                return;
            }

            // The offset comes from the distance highlighter each pass; foundations are skipped
            // and the rest are translated by that offset, with connected items updated after each
            // move.
            Vector2 moveBy = DistanceHighlighter.LockMassNodePosition();
            foreach (Node n in mCurrentMassMoveNodes)
            {
                if (n is Foundation)
                {
                    continue;
                }
                n.transform.Translate(moveBy);
                n.UpdateConnectedItems();
                n.copyUpdate();
                foreach (GraphItem g in n.connectedItems)
                {
                    g.copyUpdate();
                }
            }
            EventManager.TriggerEvent(GameEvent.EditedGraph);
        }
        #endregion

        /// <summary>
        /// Clears the graph, map items and manual ropes in one recording, so a single undo restores
        /// all of them.
        /// </summary>
        public void ClearItems()
        {
            UndoManager.StartRecording();
            Graph.Clear();
            InGameMapItemEditor.Clear();
            LiftManager.ResetManualRopes();
            UndoManager.StopRecording();
            EventManager.TriggerEvent(GameEvent.EditedGraph);
        }

        public void UseSelectionTool()
        {
            SelectionBox.SelectionTool = true;
        }


        /// <summary>
        /// With a selection every selected item goes through deleteList; with none the hovered item
        /// is deleted on its own undo step, but only when deleteUnderMouse is true.
        /// </summary>
        void deleteSelected(bool deleteUnderMouse = true)
        {
            List<GraphItem> toDelete = SelectionBox.GetSelectedObjects<GraphItem>();
            if (toDelete.Count > 0)
            {
                AkSoundEngine.PostEvent("Play_Delete", gameObject);
            }
            if (toDelete.Count == 0)
            {
                if (mCurrentGraphItemUnderMouse != null && deleteUnderMouse)
                {
                    AkSoundEngine.PostEvent("Play_Delete", gameObject);
                    UndoManager.StartRecording();
                    mCurrentGraphItemUnderMouse.Delete();
                    UndoManager.StopRecording();
                    EventManager.TriggerEvent(GameEvent.EditedGraph);
                }
            }
            else
            {
                deleteList(toDelete);
            }
        }

        /// <summary>
        /// Nodes in the list are only deselected, not deleted; only the other items get Delete. It
        /// also ends any mass move and records everything as one undo step.
        /// </summary>
        void deleteList(List<GraphItem> itemsToDelete)
        {
            if (TutorialManager.BlockAction(TutorialAction.Delete))
            {
                return;
            }
            SelectionBox.StopBox();
            UndoManager.StartRecording();
            foreach (GraphItem d in itemsToDelete)
            {
                if (d is Node)
                {
                    SelectionBox.Deselect(d.objectInteraction);
                    continue;
                }
                d.Delete();
            }
            mCurrentMassMoveNodes.Clear();
            dragging = false;
            DistanceHighlighter.TurnOff();
            UndoManager.StopRecording();
            EventManager.TriggerEvent(GameEvent.EditedGraph);
        }

        /// <summary>
        /// Selection callback for GraphItems: fixed foundations are removed from the selection, and
        /// once no box is being dragged a lone selected node pulls its connected items into the
        /// selection.
        /// </summary>
        void checkForSingleNode()
        {
            List<GraphItem> selected = SelectionBox.GetSelectedObjects<GraphItem>();

            foreach (GraphItem d in selected)
            {
                if (d is Foundation && ((Foundation)d).isFixed)
                {
                    SelectionBox.Deselect(d.objectInteraction);
                }
            }

            if (!SelectionBox.SelectionBoxStarted)
            {
                selected = SelectionBox.GetSelectedObjects<GraphItem>();
                if (selected.Count == 1 && selected[0] is Node)
                {
                    Node n = selected[0] as Node;
                    SelectionBox.Select(n.connectedItems.ConvertAll(delegate (GraphItem e) { return e.gameObject; }), false);
                }
            }

        }

        /// <summary>
        /// Clearing undo history stops undo from reaching into the previously loaded map; the
        /// snapshot list is rebuilt for the new save.
        /// </summary>
        void mapLoaded()
        {
            UndoManager.Clear();
            fillSnapshots();
        }

        //SNAPSHOT FUNCTIONS

        void fillSnapshots()
        {
            // Destroy in Unity takes effect at the end of the frame, so the old entries are gone
            // by the next frame while the new ones are created now.
            clearSnapshots();
            foreach (UCCSave snap in MapEditor.currentMapSave.snapshots)
            {
                SnapshotGO newSnap = Instantiate<SnapshotGO>(snapshotTemplate, snapshotParent);
                newSnap.Init(snap);
            }
        }
        void clearSnapshots()
        {
            foreach (Transform child in snapshotParent)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// An empty name saves nothing. The new snapshot is added to the current map save, written
        /// to disk, and the list is rebuilt so it shows.
        /// </summary>
        public void SaveNewSnapshot()
        {
            string saveText = snapshotNameText.text;
            if (string.IsNullOrEmpty(saveText))
            {
                return;
            }

            MapSave save = MapEditor.currentMapSave;
            UCCSave snap = new UCCSave(true);
            snap.label = saveText;
            save.snapshots.Add(snap);
            save.SaveToDisk();

            fillSnapshots();
        }

        /// <summary>
        /// Removes the given snapshot from the current save, writes to disk and rebuilds the list.
        /// </summary>
        public void RemoveSnapshot(UCCSave snapshot)
        {
            MapSave save = MapEditor.currentMapSave;
            save.snapshots.Remove(snapshot);
            save.SaveToDisk();

            fillSnapshots();
        }
        public void ToggleSnapshotMenu()
        {
            snapshotMenu.SetActive(!snapshotMenu.activeSelf);
        }
        #endregion
    }
}
