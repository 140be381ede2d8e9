/*
 * Runs a scripted tutorial as a coroutine over a numbered timeline of actions, and gates player
 * input so only the step the tutorial currently expects can go through. When a map loads, init
 * clears any previous run; for a tutorial level not yet done, doTutorial walks positions from 0
 * upward, ending and then starting the actions scheduled at each. Running actions call the
 * SetNextExpected* methods to store a single shared expectation, and input code calls the Block*
 * methods, which compare against it and play an error sound on a mismatch. Passed steps raise
 * TutorialActionPassed through ActionPassed, and the Round* helpers snap positions that fall near
 * the expected points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Builder;
using CarriedAway.Lifts;
using CarriedAway.Sandbox;
using CarriedAway.Core;

namespace CarriedAway.Tutorials
{
    /// <summary>
    /// There is one scene instance, reached through instance, so every static member below reads or
    /// writes that one object's state.
    /// </summary>
    public class TutorialManager : SingletonA<TutorialManager>
    {
        public GameObject upperTutorialCanvas;
        public Transform upperTutorialCanvasParent;

        public GameObject lowerTutorialCanvas;
        public Transform lowerTutorialCanvasParent;

        public Image fadeImage;

        public RectTransform textboxTemplate;
        public RectTransform arrowPointTemplate;
        public RectTransform arrowStaticTemplate;
        public Image maskTemplate;
        public Button continueButtonTemplate;

        public LineRenderer ropeGhostTemplate;
        /// <summary>
        /// Distance in the same units as the positions given to the Round* methods; an input
        /// strictly closer than this to an expected point snaps onto it.
        /// </summary>
        public float lockRange;

        [Header("Ghost Colour")]
        public Color ghostColour;

        /// <summary>
        /// Static shortcuts to the inspector fields, so actions can reach the shared UI templates
        /// without holding a reference; each read goes through instance.
        /// </summary>
        public static Transform upperCanvasParent { get { return instance.upperTutorialCanvasParent; } }
        public static Transform lowerCanvasParent { get { return instance.lowerTutorialCanvasParent; } }
        public static Image fade { get { return instance.fadeImage; } }
        public static RectTransform textbox { get { return instance.textboxTemplate; } }
        public static RectTransform arrowPoint { get { return instance.arrowPointTemplate; } }
        public static RectTransform arrowStatic { get { return instance.arrowStaticTemplate; } }
        public static Image mask { get { return instance.maskTemplate; } }
        public static Button continueButton { get { return instance.continueButtonTemplate; } }
        public static LineRenderer ropeGhost { get { return instance.ropeGhostTemplate; } }
        public static Color GhostColor { get { return instance.ghostColour; } }

        public static bool Active
        {
            get { return instance.mTutorialActive; }
        }
        public static bool Recording
        {
            get { return instance.mRecording; }
        }
        public static int RecordingOnLayerIndex
        {
            get { return instance.mRecordActionListIndex; }
        }
        public static int CurrentPosition
        {
            get { return instance.mCurrentPosition; }
        }
        /// <summary>
        /// Write-only jump request. doTutorial picks it up at the top of its next loop pass and
        /// continues from that position instead of the next one in sequence.
        /// </summary>
        public static int NextPosition
        {
            set
            {
                instance.mPositionUpdateNeeded = true;
                instance.mNextPosition = value;
            }
        }

        /// <summary>
        /// Each action created by the recording overloads is appended here as well as to the active
        /// tutorial's action list.
        /// </summary>
        private List<Action> mRecordedTutorialActions = new List<Action>();



        //Expecting:
        private TutorialAction mExpectedAction;

        private GraphItemType mExpectedBuildType;
        private MapItemType mExpectedMapItemBuildType;
        private GameModeType mExpectedGameMode;
        private Vector2 mExpectedP1;
        private Vector2 mExpectedP2;
        private Vector2 mExpectedP3;

        /// <summary>
        /// One entry per rope wheel, in the order of the saved rope's wheels; when this is null or
        /// empty, every rope end-drag is blocked.
        /// </summary>
        private List<bool> mExpectedClockwise;

        //Recording:
        private int mRecordPosition = 0;
        /// <summary>
        /// Selects which inner list of mActiveTutorial.actions receives recorded actions.
        /// </summary>
        private int mRecordActionListIndex = 0;

        //Action passes:
        private bool mTutorialActive = false;
        private bool mRecording;
        private bool mRecordingBlock;
        /// <summary>
        /// While true, ActionPassed and MultiActionPassed return early, so no TutorialActionPassed
        /// event fires.
        /// </summary>
        private bool mActionPassBlock;

        private int mCurrentPosition;
        private Tutorial mActiveTutorial;

        /// <summary>
        /// Counts MultiActionPassed calls; the second call fires one ActionPassed and resets the
        /// count to zero.
        /// </summary>
        private int mMultiActionPassesHeard;

        /// <summary>
        /// Set by the NextPosition setter and cleared by doTutorial once it has applied
        /// mNextPosition.
        /// </summary>
        private bool mPositionUpdateNeeded;
        private int mNextPosition;

        /// <summary>
        /// Listening follows the component's enable state: a map load restarts tutorial handling,
        /// and a map unload or level transition tears it down.
        /// </summary>
        void OnEnable()
        {
            EventManager.StartListening(GameEvent.MapLoaded, init);
            EventManager.StartListening(GameEvent.MapUnloaded, endAllTutorials);
            EventManager.StartListening(GameEvent.LevelTransitionBegin, endAllTutorials);
        }
        void OnDisable()
        {
            EventManager.StopListening(GameEvent.MapLoaded, init);
            EventManager.StopListening(GameEvent.MapUnloaded, endAllTutorials);
            EventManager.StopListening(GameEvent.LevelTransitionBegin, endAllTutorials);
        }

        /// <summary>
        /// Event-handler form, which uses the map currently open in MapEditor.
        /// </summary>
        private void init()
        {
            init(MapEditor.currentMapSave);
        }
        /// <summary>
        /// Always clears any running tutorial first. The upper canvas is shown for any tutorial
        /// level, even one already done, but the tutorial itself only runs while tutorialDone is
        /// false.
        /// </summary>
        private void init(MapSave level)
        {
            endAllTutorials();

            upperTutorialCanvas.SetActive(level.isTutorial);

            if (!level.isTutorial)
                return;

            if (level.tutorialDone)
                return;

            mActiveTutorial = level.tutorial;

            StartCoroutine(doTutorial());
        }
        /// <summary>
        /// Starts the given tutorial without looking at any map's done flag; a null tutorial leaves
        /// everything stopped.
        /// </summary>
        private void init(Tutorial tutorial)
        {
            endAllTutorials();

            mActiveTutorial = tutorial;

            if (mActiveTutorial == null)
            {
                mTutorialActive = false;
                return;
            }

            StartCoroutine(doTutorial());
        }

        /// <summary>
        /// At each position it first ends the actions whose end equals that position, waiting frame
        /// by frame until each reports readyToEnd, then starts the actions whose start equals it,
        /// then moves on. The only yield is that wait, so several positions with nothing to end can
        /// pass in a single frame.
        /// </summary>
        private System.Collections.IEnumerator doTutorial()
        {
            // Resets the builder graph to the map's tutorial layout before any action starts.
            markAllExistingGraphItemsAsApproved();

            mTutorialActive = true;
            mMultiActionPassesHeard = 0;

            // The end is inclusive of the length: GetTutorialLength() of 5 gives endPosition 6, so
            // positions 0 to 5 are visited and actions ending at 5 are still ended.
            int endPosition = mActiveTutorial.GetTutorialLength() + 1;
            List<Action> startActions = new List<Action>();
            List<Action> endActions = new List<Action>();

            mCurrentPosition = 0;
            while (mCurrentPosition < endPosition)
            {

                //If we see that we need to update the next position
                if (mPositionUpdateNeeded)
                {
                    //Update
                    mCurrentPosition = mNextPosition;

                    //Reset
                    mPositionUpdateNeeded = false;
                }

                // Both lists are reused across positions and rebuilt at each one by a full scan of
                // every action list.
                startActions.Clear();
                endActions.Clear();

                //Fill the action lists.
                int n = mActiveTutorial.actions.Count;
                for (int i = 0; i < n; i++)
                {
                    int k = mActiveTutorial.actions[i].Count;
                    for (int j = 0; j < k; j++)
                    {
                        Action thisAction = mActiveTutorial.actions[i][j];

                        // This is an else-if, so an action whose start and end are both this
                        // position lands only in the end list and is never started.
                        if (thisAction.end == mCurrentPosition)
                            endActions.Add(thisAction);
                        else if (thisAction.start == mCurrentPosition)
                            startActions.Add(thisAction);
                    }
                }

                // bool orders false before true, so actions not yet ready to end come first and
                // are waited on first. The sort is a snapshot taken before the wait.
                endActions.Sort(delegate (Action a, Action b) { return a.readyToEnd.CompareTo(b.readyToEnd); });

                //End everything
                n = endActions.Count;
                for (int i = 0; i < n; i++)
                {
                    Action thisEndAction = endActions[i];

                    // The action itself must set readyToEnd. Until it does, the tutorial stays at
                    // this position unless endAllTutorials stops the coroutine.
                    while (!thisEndAction.readyToEnd)
                        yield return null;

                    thisEndAction.EndAction();
                }

                //Start everything
                n = startActions.Count;
                for (int i = 0; i < n; i++)
                    startActions[i].StartAction();


                //Increment
                mCurrentPosition++;
            }

            // Reached only after every position has been processed. It clears the UI, then marks
            // the map open in MapEditor as tutorialDone and saves it, so init(MapSave) will not
            // run it again.
            endAllTutorials();

            MapEditor.currentMapSave.tutorialDone = true;
            MapEditor.currentMapSave.SaveToDisk();
        }
        /// <summary>
        /// Stops every coroutine on this component, including a running doTutorial, destroys all UI
        /// spawned under both canvas parents, and lets the tutorial clean up. The expected-action
        /// and recording fields keep their last values.
        /// </summary>
        private void endAllTutorials()
        {
            StopAllCoroutines();

            foreach (Transform child in upperCanvasParent)
                Destroy(child.gameObject);

            foreach (Transform child in lowerCanvasParent)
                Destroy(child.gameObject);

            if (mActiveTutorial != null)
                mActiveTutorial.CleanUp();

            mTutorialActive = false;
        }

        /// <summary>
        /// Returns the condition unchanged and plays the error sound when it is true, so a blocking
        /// result is audible.
        /// </summary>
        private static bool checkBlock(bool condition)
        {
            if (condition)
                playBlockSound();

            return condition;
        }
        private static void playBlockSound()
        {
            AkSoundEngine.PostEvent("Play_ToolSelect_Error", instance.gameObject);
        }

        /// <summary>
        /// Returns false when no tutorial is running, so normal play is never gated. Otherwise it
        /// blocks any action other than the one last stored by SetNextExpected*; silent skips the
        /// error sound.
        /// </summary>
        public static bool BlockAction(TutorialAction action, bool silent = false)
        {
            if (!instance.mTutorialActive)
                return false;

            if (silent)
                return action != instance.mExpectedAction;
            else
                return checkBlock(action != instance.mExpectedAction);
        }
        /// <summary>
        /// Starting a drag only needs RopeHandle to be the expected action; the wheel directions
        /// are checked when the drag ends.
        /// </summary>
        public static bool BlockRopeHandleStartDrag()
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.RopeHandle))
                return true;

            return false;
        }
        /// <summary>
        /// Allows the drag only if the first start hut's manual rope, as saved, has one wheel per
        /// expected entry, no wheel with a full circle, and each wheel's clockwise flag matching
        /// the list. For example, expected [true, false] passes two wheels turning clockwise then
        /// counter-clockwise with fullCircleCount 0, and blocks a rope with three wheels. The
        /// checks after BlockAction return true without the error sound.
        /// </summary>
        public static bool BlockRopeHandleEndDrag()
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.RopeHandle))
                return true;

            if (instance.mExpectedClockwise == null || instance.mExpectedClockwise.Count == 0)
                return true;

            var huts = LiftManager.GetStartHuts();
            if (huts.Count == 0)
                return true;

            var rope = huts[0].lift.manualRope.Save();

            if (rope.wheels.Count != instance.mExpectedClockwise.Count)
                return true;

            for (int i = 0, n = rope.wheels.Count; i < n; i++)
            {
                if (rope.wheels[i].fullCircleCount > 0)
                    return true;

                if (rope.wheels[i].clockwise != instance.mExpectedClockwise[i])
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Two checks, each playing the error sound on failure: the expected action must be
        /// ChangeGameMode, and the requested mode must equal the stored one.
        /// </summary>
        public static bool BlockGameModeChange(GameModeType gameMode)
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.ChangeGameMode))
                return true;

            if (checkBlock(instance.mExpectedGameMode != gameMode))
                return true;

            return false;
        }

        /// <summary>
        /// After the action and type checks, a link needs exactly two points that match the
        /// expected pair within Approx, in either order, and an entity needs exactly one point
        /// equal to mExpectedP1. A wrong argument count is logged and blocked without the error
        /// sound. Types that are neither link nor entity pass.
        /// </summary>
        public static bool BlockBuild(GraphItemType type, params Vector2[] args)
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.Build))
                return true;

            if (checkBlock(instance.mExpectedBuildType != type))
                return true;

            //If the expecting a link
            if (GraphItem.CheckType(type, GraphItemType.Link))
            {
                if (args.Length != 2)
                {
                    Debug.LogFormat("Wrong number of arguments give (Expected: 2, Given:{0}", args.Length);
                    return true;
                }

                Vector2 p1 = args[0];
                Vector2 p2 = args[1];

                bool match = ( p1.Approx(instance.mExpectedP1) && p2.Approx(instance.mExpectedP2) ) ||
                             ( p2.Approx(instance.mExpectedP1) && p1.Approx(instance.mExpectedP2) );

                return checkBlock(!match);
            }

            //Else if we were expecting an entity
            else if (GraphItem.CheckType(type, GraphItemType.Entity))
            {
                if (args.Length != 1)
                {
                    Debug.LogFormat("Wrong number of arguments give (Expected: 1, Given:{0}", args.Length);
                    return true;
                }

                Vector2 position = args[0];

                return checkBlock(position != instance.mExpectedP1);
            }

            return false;
        }
        /// <summary>
        /// Accepts when p1 is near either expected start point and p2 is near P3, matching the
        /// three points stored by SetNextExpectedMultiBuildType.
        /// </summary>
        public static bool BlockMultiBuild(GraphItemType type, Vector2 p1, Vector2 p2)
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.MultiBuild))
                return true;

            if (checkBlock(instance.mExpectedBuildType != type))
                return true;

            bool match = (p1.Approx(instance.mExpectedP1) || p1.Approx(instance.mExpectedP2)) && p2.Approx(instance.mExpectedP3);
            
            return checkBlock(!match);
        }

        /// <summary>
        /// Unlike a link build, direction matters here: p1 must be near P1 and p2 near P2.
        /// </summary>
        public static bool BlockMoveNode(Vector2 p1, Vector2 p2)
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.MoveNode))
                return true;

            bool match = p1.Approx(instance.mExpectedP1) && p2.Approx(instance.mExpectedP2);

            return checkBlock(!match);
        }
        /// <summary>
        /// Only the map item type is compared; no position is checked.
        /// </summary>
        public static bool BlockMapItem(MapItemType type)
        {
            if (!instance.mTutorialActive)
                return false;

            if (BlockAction(TutorialAction.BuildMapItem))
                return true;

            bool match = type == instance.mExpectedMapItemBuildType;

            return checkBlock(!match);
        }

        /// <summary>
        /// The SetNextExpected* methods all overwrite the same expectation. Each replaces
        /// mExpectedAction, and any point fields a method does not set keep their values from
        /// earlier steps.
        /// </summary>
        public static void SetNextExpectedAction(TutorialAction action)
        {
            instance.mExpectedAction = action;
        }
        public static void SetNextExpectedGameMode(GameModeType gameMode)
        {
            instance.mExpectedAction = TutorialAction.ChangeGameMode;
            instance.mExpectedGameMode = gameMode;
        }
        /// <summary>
        /// Points are stored in argument order: a link takes args[0] and args[1] as P1 and P2, an
        /// entity takes args[0] as P1, and other types store only the type.
        /// </summary>
        public static void SetNextExpectedBuildType(GraphItemType type, params Vector2[] args)
        {
            instance.mExpectedAction = TutorialAction.Build;
            instance.mExpectedBuildType = type;

            //If the expecting a link
            if (GraphItem.CheckType(type, GraphItemType.Link))
            {
                if (args.Length < 2)
                {
                    Debug.LogFormat("Wrong number of arguments give (Expected: 2, Given:{0}", args.Length);
                }

                instance.mExpectedP1 = args[0];
                instance.mExpectedP2 = args[1];
            }

            //Else if we were expecting an entity
            else if (GraphItem.CheckType(type, GraphItemType.Entity))
            {
                if (args.Length < 1)
                {
                    Debug.LogFormat("Wrong number of arguments give (Expected: 1, Given:{0}", args.Length);
                }

                instance.mExpectedP1 = args[0];
            }
        }
        public static void SetNextExpectedMultiBuildType(GraphItemType type, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            instance.mExpectedAction = TutorialAction.MultiBuild;
            instance.mExpectedBuildType = type;
            instance.mExpectedP1 = p1;
            instance.mExpectedP2 = p2;
            instance.mExpectedP3 = p3;
        }
        public static void SetNextExpectedMoveNode(Vector2 p1, Vector2 p2)
        {
            instance.mExpectedAction = TutorialAction.MoveNode;
            instance.mExpectedP1 = p1;
            instance.mExpectedP2 = p2;
        }
        public static void SetNextExpectedMapItemType(MapItemType type)
        {
            instance.mExpectedAction = TutorialAction.BuildMapItem;
            instance.mExpectedMapItemBuildType = type;
        }
        /// <summary>
        /// The list is stored by reference, so later changes to the caller's list also change the
        /// end-drag check.
        /// </summary>
        public static void SetNextExpectedRopeDrag(List<bool> wheelDirections)
        {
            instance.mExpectedAction = TutorialAction.RopeHandle;
            instance.mExpectedClockwise = wheelDirections;
        }

        public static void RecordAction(TutorialAction action)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;
        }
        /// <summary>
        /// Each recording overload returns early unless recording is on and no
        /// BeginRecordBlock/EndRecordBlock span is open. Otherwise it post-increments
        /// mRecordPosition, so consecutive recordings take positions 0, 1, 2, and adds the new
        /// action to the selected tutorial list and to mRecordedTutorialActions.
        /// </summary>
        public static void RecordAction(TutorialAction action, GraphItemType type, Vector2 p1)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;

            var newAction = ScriptableObject.CreateInstance<BuildAction>().Init("Build", instance.mRecordPosition++, 1) as BuildAction;
            newAction.type = type;
            newAction.position1 = p1;

            instance.mActiveTutorial.actions[instance.mRecordActionListIndex].Add(newAction);
            instance.mRecordedTutorialActions.Add(newAction);
        }
        public static void RecordAction(TutorialAction action, GraphItemType type, Vector2 p1, Vector2 p2)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;

            var newAction = ScriptableObject.CreateInstance<BuildAction>().Init("Build", instance.mRecordPosition++, 1) as BuildAction;
            newAction.type = type;
            newAction.position1 = p1;
            newAction.position2 = p2;

            instance.mActiveTutorial.actions[instance.mRecordActionListIndex].Add(newAction);
            instance.mRecordedTutorialActions.Add(newAction);
        }
        /// <summary>
        /// The three points mirror the p1, p2 and p3 order used by SetNextExpectedMultiBuildType.
        /// </summary>
        public static void RecordAction(GraphItemType type, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;

            var newAction = ScriptableObject.CreateInstance<MultiBuildAction>().Init("Build", instance.mRecordPosition++, 1) as MultiBuildAction;
            newAction.type = type;
            newAction.position1 = p1;
            newAction.position2 = p2;
            newAction.position3 = p3;

            instance.mActiveTutorial.actions[instance.mRecordActionListIndex].Add(newAction);
            instance.mRecordedTutorialActions.Add(newAction);
        }
        /// <summary>
        /// The two points are stored as the old and new positions, the same order BlockMoveNode
        /// checks.
        /// </summary>
        public static void RecordAction(TutorialAction action, Vector2 p1, Vector2 p2)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;

            var newAction = ScriptableObject.CreateInstance<MoveNodeAction>().Init("MoveNode", instance.mRecordPosition++, 1) as MoveNodeAction;
            newAction.oldPosition = p1;
            newAction.newPosition = p2;

            instance.mActiveTutorial.actions[instance.mRecordActionListIndex].Add(newAction);
            instance.mRecordedTutorialActions.Add(newAction);
        }
        public static void RecordAction(MapItemType type)
        {
            if (!instance.mRecording || instance.mRecordingBlock)
                return;

            var newAction = ScriptableObject.CreateInstance<MapItemAction>().Init("MapItem", instance.mRecordPosition++, 1) as MapItemAction;
            newAction.type = type;

            instance.mActiveTutorial.actions[instance.mRecordActionListIndex].Add(newAction);
            instance.mRecordedTutorialActions.Add(newAction);
        }
        /// <summary>
        /// The record block only changes while recording, so these calls leave mRecordingBlock as
        /// it was outside recording.
        /// </summary>
        public static void BeginRecordBlock()
        {
            if (!instance.mRecording)
                return;

            instance.mRecordingBlock = true;
        }
        public static void EndRecordBlock()
        {
            if (!instance.mRecording)
                return;

            instance.mRecordingBlock = false;
        }

        /// <summary>
        /// Action passing has no nesting: one End call clears the block no matter how many Begin
        /// calls came before it.
        /// </summary>
        public static void BeginBlockActionPassing()
        {
            instance.mActionPassBlock = true;
        }
        public static void EndBlockActionPassing()
        {
            instance.mActionPassBlock = false;
        }
        public static void ActionPassed()
        {
            if (instance.mActionPassBlock)
                return;

            EventManager.TriggerEvent(GameEvent.TutorialActionPassed);
        }
        /// <summary>
        /// Two calls are needed for one pass. From 0, the first call raises the count to 1; the
        /// second sees 1, fires ActionPassed and resets to 0. Calls made while passing is blocked
        /// are not counted, and doTutorial resets the count when it starts.
        /// </summary>
        public static void MultiActionPassed()
        {
            if (instance.mActionPassBlock)
                return;

            if (instance.mMultiActionPassesHeard == 1)
            {
                ActionPassed();
                instance.mMultiActionPassesHeard = 0;
            }
            else
            {
                instance.mMultiActionPassesHeard++;
            }
        }

        /// <summary>
        /// StartTutorial runs a given tutorial even when the map's tutorial is done, and
        /// StopTutorial tears it down without marking anything done.
        /// </summary>
        public static void StartTutorial(Tutorial tutorial)
        {
            instance.init(tutorial);
        }
        public static void StopTutorial()
        {
            instance.endAllTutorials();
        }

        /// <summary>
        /// An unknown key is logged and returns false, the same answer as a screen-space anchor.
        /// </summary>
        public static bool GetUIAnchorIsWorld(string key)
        {
            var anchor = findUIAnchor(key);

            if (anchor == null)
            {
                Debug.LogFormat("UIAnchor not found! ({0})", key);
                return false;
            }

            return anchor.isWorld;
        }
        /// <summary>
        /// Returns a fraction of the screen size. An unknown key gives (-9999, -9999), far off
        /// screen.
        /// </summary>
        public static Vector2 GetUIAnchorPosition(string key)
        {
            var anchor = findUIAnchor(key);

            if (anchor == null)
            {
                Debug.Log("UIAnchor not found!");
                return Vector2.one * -9999;
            }

            return anchor.normalisedScreenPosition;
        }
        /// <summary>
        /// Scans every active UIAnchor in the scene on each call and returns the first one whose
        /// key matches. With duplicate keys, the winner depends on the order FindObjectsOfType
        /// returns.
        /// </summary>
        private static UIAnchor findUIAnchor(string key)
        {
            UIAnchor[] allAnchors = GameObject.FindObjectsOfType<UIAnchor>();
            int n = allAnchors.Length;
            for (int i = 0; i < n; i++)
            {
                UIAnchor anchor = allAnchors[i];
                if (anchor.key == key)
                    return anchor;
            }

            return null;
        }

        /// <summary>
        /// Only acts during a build step. It snaps to P1 first, then to P2, if the input is within
        /// lockRange, and reports whether it snapped; otherwise output stays equal to input. For
        /// example, with lockRange 0.5 and P1 at (2, 3), an input of (2.3, 3.1) is about 0.32 away
        /// and becomes (2, 3).
        /// </summary>
        public static bool RoundTerrainGroundPosition(Vector2 input, out Vector2 output)
        {
            output = input;

            if (!instance.mTutorialActive)
                return false;

            if (instance.mExpectedAction != TutorialAction.Build)
                return false;

            Vector2 p = instance.mExpectedP1;
            float d = (input - p).magnitude;

            if (d < instance.lockRange)
            {
                output = p;
                return true;
            }

            p = instance.mExpectedP2;
            d = (input - p).magnitude;

            if (d < instance.lockRange)
            {
                output = p;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Snaps only to the end point of the expected step: P2 for build and move, P3 for
        /// multi-build. Any other expected action returns the input untouched.
        /// </summary>
        public static Vector2 RoundPosition(Vector2 input)
        {
            if (!instance.mTutorialActive)
                return input;

            Vector2 p;
            switch (instance.mExpectedAction)
            {
                case TutorialAction.Build:
                case TutorialAction.MoveNode:
                    p = instance.mExpectedP2;
                    break;

                case TutorialAction.MultiBuild:
                    p = instance.mExpectedP3;
                    break;

                default:
                    return input;
            }

            float d = (input - p).magnitude;

            if (d < instance.lockRange)
                return p;

            return input;
        }

        /// <summary>
        /// Switches to builder mode, clears placed map items and the graph, reloads the map's
        /// tutorialGraphSave, marks every loaded link and entity as tutorialApproved, and then
        /// resets the manual ropes. As a result, each item present before the tutorial starts
        /// carries the flag.
        /// </summary>
        private void markAllExistingGraphItemsAsApproved()
        {
            GameModeManager.SetGameMode(GameModeType.Builder);

            InGameMapItemEditor.Clear();

            Graph.Clear();
            Graph.Load(MapEditor.currentMapSave.tutorialGraphSave);

            Graph.links.ForEach(e => e.tutorialApproved = true);
            Graph.entities.ForEach(e => e.tutorialApproved = true);
            LiftManager.ResetManualRopes();
        }

        //Use this to replay the level to bugfinding/whatever
        public void RestartTutorial()
        {
            // Clears the done flag first; otherwise init(MapSave) would return without starting
            // the tutorial.
            MapEditor.currentMapSave.tutorialDone = false;

            init();
        }
    }
}
