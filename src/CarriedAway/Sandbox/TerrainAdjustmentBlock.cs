/*
 * Edits one terrain span in the sandbox: two end handles set how wide it is, and two slope editors
 * shape an up slope and a down slope between them. Each handle or slope move recomputes the handle
 * limits and redraws. A redraw pushes width and start X into the PlayTerrainBlock, hands its up-
 * and down-slope blocks to the slope editors, then regenerates the terrain. Save and Load turn
 * this state into a serializable TerrainDataOnDisk record, with one seed pair per mountain block.
 * While Load and Clear set several properties in a row, private flags hold back redraws and the
 * confirmation dialog, and blockSFX mutes the handles and slopes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using static CarriedAway.Lang.StringSet;
using CarriedAway.TerrainGeneration;
using CarriedAway.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.Sandbox
{
    public class TerrainAdjustmentBlock : MonoBehaviour
    {
        /// <summary>
        /// Copied into both handles' yPosition in Awake; every write to a handle's xPosition then
        /// pins its y to this height.
        /// </summary>
        public float baseHeight;
        [Header("Handles")]
        public TerrainEndHandle leftHandle;
        public TerrainEndHandle rightHandle;

        [Header("Slopes")]
        public SlopeBlock slope1;  //up
        public SlopeBlock slope2;  //down

        [Header("Limits")]
        public float minWidth;
        public float minHeight;
        public float maxWidth;
        public float maxHeight;

        [Header("PlayTerrainBlock")]
        public PlayTerrainBlock terrainBlock;

        [Header("Slope 1")]
        public Toggle slope1EditToggle;

        [Header("Slope 2")]
        public Toggle slope2EditToggle;
        public Toggle slope2LockToSlope1Toggle;
        public GameObject slope2LockToSlope1UnlockedIcon;

        public LanguageKey downslopeLockAreYouSureString;

        /// <summary>
        /// Turns on or off the up slope and both handles together, then mirrors the value onto the
        /// toggle, so the handles can only be dragged while the up slope is editable.
        /// </summary>
        private bool slope1EditState
        {
            get { return slope1EditToggle.isOn; }
            set
            {
                if(value == true)
                {
                    slope1.EnableEdit();
                    leftHandle.EnableEdit();
                    rightHandle.EnableEdit();
                }
                else
                {
                    slope1.DisableEdit();
                    leftHandle.DisableEdit();
                    rightHandle.DisableEdit();
                }
                slope1EditToggle.isOn = value;
            }
        }

        /// <summary>
        /// A request to enable is refused by setting the property to false instead, which disables
        /// slope2 and clears the toggle. Editing the down slope therefore needs the 3D camera and
        /// an unlocked down slope.
        /// </summary>
        private bool slope2EditState
        {
            get { return slope2EditToggle.isOn; }
            set
            {
                if(value == true)
                {
                    // m3DCamera stays false until a Camera3D event arrives, so editing the down
                    // slope is refused until the camera has switched to 3D at least once.
                    if (m3DCamera == false || slope2LockToSlope1State == true)
                    {
                        slope2EditState = false;
                        return;
                    }
                    slope2.EnableEdit();
                }
                else
                    slope2.DisableEdit();
                slope2EditToggle.isOn = value;
            }
        }

        /// <summary>
        /// Setting the lock always switches off down-slope editing first, and shows the unlocked
        /// icon only while unlocked. With mCallbackBlock set, it stops after updating the toggle:
        /// no dialog and no redraw. Turning the lock on asks yes or no. Yes applies
        /// SetDownSlopeOnOff(true) and redraws. No sets the lock back to false with callbacks
        /// blocked, so that revert neither reopens the dialog nor redraws. Turning the lock off
        /// only redraws.
        /// </summary>
        private bool slope2LockToSlope1State
        {
            get { return slope2LockToSlope1Toggle.isOn; }
            set
            {
                slope2LockToSlope1UnlockedIcon.SetActive(!value);
                slope2EditState = false;
                slope2LockToSlope1Toggle.isOn = value;
                if (mCallbackBlock == true)
                    return;
                if (value == true)
                {
                    YesNoDialog yesNo = UIPopupManager.GiveMeYesNoBox();
                    yesNo.title = downslopeLockAreYouSureString.Get();
                    // The delegate captures value, which is always true on this branch.
                    yesNo.yesCallback = delegate
                    {
                        yesNo.Hide();
                        terrainBlock.SetDownSlopeOnOff(value);
                        Redraw(false);
                    };
                    yesNo.noCallback = delegate
                    {
                        yesNo.Hide();
                        // Raising mCallbackBlock around the revert makes the recursive set return
                        // early, so no second dialog is opened.
                        mCallbackBlock = true;
                        slope2LockToSlope1State = false;
                        mCallbackBlock = false;
                    };
                    yesNo.OnShow();
                }
                else
                    Redraw(false);
            }
        }

        /// <summary>
        /// Stays positive while the handles obey updateLimits, because the right handle cannot go
        /// left of the left handle plus minWidth.
        /// </summary>
        public float width
        {
            get { return rightHandle.xPosition - leftHandle.xPosition; }
        }

        public Vector2 centre
        {
            get{ return (rightHandle.fullPosition + leftHandle.fullPosition) / 2f; }
        }
        
        /// <summary>
        /// Listeners are added before any handle moves. Setting yPosition before any xPosition
        /// write makes the handles' setter place them at baseHeight.
        /// </summary>
        void Awake()
        {
            leftHandle.moveEvent.AddListener(leftHandleMoved);
            rightHandle.moveEvent.AddListener(rightHandleMoved);
            slope1.moveEvent.AddListener(upSlopeMoved);
            slope2.moveEvent.AddListener(downSlopeMoved);
            leftHandle.yPosition = baseHeight;
            rightHandle.yPosition = baseHeight;
            slope1.minHeight = minHeight;
            slope1.maxHeight = maxHeight;
            slope2.minHeight = minHeight;
            slope2.maxHeight = maxHeight;
        }

        /// <summary>
        /// Paired with OnDisable, so a disabled block ignores camera switches, and its 3D flag can
        /// be stale until the next event.
        /// </summary>
        void OnEnable()
        {
            EventManager.StartListening(GameEvent.Camera2D, cam2D);
            EventManager.StartListening(GameEvent.Camera3D, cam3D);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.Camera2D, cam2D);
            EventManager.StopListening(GameEvent.Camera3D, cam3D);
        }

        void Start()
        {
        }

        void Update()
        {
            // Pressing the 0 key forces a redraw, which is not immediate because now defaults to
            // false.
            if(Input.GetKeyDown(KeyCode.Alpha0))
            {
                Redraw();
            }
        }

        /// <summary>
        /// Does nothing while mRedrawBlock is set. SetVars runs before the Find calls, which take
        /// the first up-slope and first down-slope block in terrainBlocks. When the slopes are
        /// locked, slope2 is given slope1's points after slope1 has redrawn, so it follows the up
        /// slope's current shape. Init and Generate run last, and now is passed straight to
        /// Generate.
        /// </summary>
        public void Redraw(bool now = false)
        {
            if (mRedrawBlock == true)
                return;
            terrainBlock.desiredWidth = width;
            terrainBlock.startX = leftHandle.xPosition;
            terrainBlock.SetVars();
            // Find returns null when no block of that type exists, and that null is passed on to
            // the slope's Redraw.
            UpSlopeTerrainBlock upSlopeBlock = terrainBlock.terrainBlocks.Find(e => e is UpSlopeTerrainBlock) as UpSlopeTerrainBlock;
            DownSlopeTerrainBlock downSlopeBlock = terrainBlock.terrainBlocks.Find(e => e is DownSlopeTerrainBlock) as DownSlopeTerrainBlock;
            if (slope2LockToSlope1State == true)
            {
                slope1.Redraw(upSlopeBlock);
                slope2.Redraw(downSlopeBlock, slope1.slopePoints, slope1.slopePointTypes);
            }
            else
            {
                slope1.Redraw(upSlopeBlock);
                slope2.Redraw(downSlopeBlock);
            }
            terrainBlock.Init();
            terrainBlock.Generate(now);
        }

        public TerrainDataOnDisk Save()
        {
            TerrainDataOnDisk save = new TerrainDataOnDisk();
            save.startPosition = leftHandle.xPosition;
            save.endPosition = rightHandle.xPosition;
            save.downSlopeLockUsed = slope2LockToSlope1State;
            // The terrain's own seed, which RandomSeed and MapEditor.NewMap change.
            save.RNGSeed = terrainBlock.RNGSeed;
            save.perlinOffsets = new List<Vector2S>();
            // Stores one offset per MountainBlock, in terrainBlocks order. Load reads them back by
            // position, so that order must match when loading.
            terrainBlock.terrainBlocks.FindAll(e => e is MountainBlock).ConvertAll(e => e as MountainBlock).ForEach(delegate (MountainBlock e)
            {
                Vector2S perlinOffset = new Vector2S(e.xSeed, e.zSeed);
                save.perlinOffsets.Add(perlinOffset);
            });
            // The slopes write their points and point types into the record's lists through ref.
            slope1.Save(ref save.upSlopeSlopePoints, ref save.upSlopePointTypes);
            slope2.Save(ref save.downSlopeSlopePoints, ref save.downSlopePointTypes);
            return save;
        }

        /// <summary>
        /// Each xPosition write fires the handle's moveEvent, which leads to updateLimits and
        /// Redraw, and Redraw returns early while mRedrawBlock is set. The lock is set with
        /// callbacks blocked, so loading never opens the dialog. Only after the slopes load is
        /// mRedrawBlock cleared, and a single immediate redraw builds the terrain.
        /// </summary>
        public void Load(TerrainDataOnDisk load, bool slopeEditOn = false)
        {
            blockSFX(true);
            mRedrawBlock = true;
            leftHandle.xPosition = load.startPosition;
            rightHandle.xPosition = load.endPosition;
            mCallbackBlock = true;
            slope2LockToSlope1State = load.downSlopeLockUsed;
            mCallbackBlock = false;
            slope1EditState = slopeEditOn;
            mRNGSeed = load.RNGSeed;
            // The seed is applied before the mountain offsets are overwritten below.
            terrainBlock.SetSeed(mRNGSeed);
            int count = 0;
            // Indexes perlinOffsets by position; mountain blocks beyond a save's offsets keep their
            // own seeds.
            terrainBlock.terrainBlocks.FindAll(e => e is MountainBlock).ConvertAll(e => e as MountainBlock).ForEach(delegate(MountainBlock e)
            {
                if (count >= load.perlinOffsets.Count)
                {
                    return;
                }
                e.xSeed = load.perlinOffsets[count].x;
                e.zSeed = load.perlinOffsets[count].y;
                count++;
            });
            slope1.Load(ref load.upSlopeSlopePoints, ref load.upSlopePointTypes);
            slope2.Load(ref load.downSlopeSlopePoints, ref load.downSlopePointTypes);
            mRedrawBlock = false;
            // Loading always leaves down-slope editing off, whatever slopeEditOn is.
            slope2EditState = false;
            Redraw(true);
            blockSFX(false);
        }

        /// <summary>
        /// Resets to a span minWidth wide, centred on 0. For example, minWidth 10 puts the handles
        /// at -5 and 5. It turns up-slope editing on and down-slope editing off, and locks the down
        /// slope without asking, before one redraw that is not immediate.
        /// </summary>
        public void Clear()
        {
            blockSFX(true);
            mRedrawBlock = true;
            leftHandle.xPosition = -minWidth / 2;
            rightHandle.xPosition = minWidth / 2;
            slope1.Clear();
            slope2.Clear();
            slope1EditState = true;
            slope2EditState = false;
            mCallbackBlock = true;
            slope2LockToSlope1State = true;
            mCallbackBlock = false;
            mRedrawBlock = false;
            Redraw();
            blockSFX(false);
        }

        /// <summary>
        /// Reads each toggle back into its state property, so the setter's side effects run. Going
        /// through the setter also lets slope2EditState refuse an enable request.
        /// </summary>
        public void Slope1EditToggleOnValueChanged()
        {
            slope1EditState = slope1EditToggle.isOn;
        }

        public void Slope2EditToggleOnValueChanged()
        {
            slope2EditState = slope2EditToggle.isOn;
        }

        public void Slope2LockToSlope1ToggleOnValueChanged()
        {
            slope2LockToSlope1State = slope2LockToSlope1Toggle.isOn;
        }

        public void SetMeshSettings(PlayTerrainPlugIn meshSettings)
        {
            terrainBlock.meshSettings = meshSettings;
            Redraw();
        }

        public void RandomSeed()
        {
            // Posts the mountain-generation sound, then reseeds the terrain and redraws.
            AkSoundEngine.PostEvent("Play_Generate_Mountain", gameObject);
            terrainBlock.RandomSeed();
            Redraw();
        }

        void leftHandleMoved()
        {
            // Both slopes start at the left handle and end at the right handle, so the two handle
            // handlers below keep them there.
            slope1.start = leftHandle.fullPosition;
            slope2.start = leftHandle.fullPosition;
            updateLimits();
            Redraw();
        }
        
        void rightHandleMoved()
        {
            slope1.end = rightHandle.fullPosition;
            slope2.end = rightHandle.fullPosition;
            updateLimits();
            Redraw();
        }

        void upSlopeMoved()
        {
            updateLimits();
            Redraw();
        }

        void downSlopeMoved()
        {
            updateLimits();
            Redraw();
        }

        /// <summary>
        /// Limits each handle: no more than maxWidth from the other handle, and no closer than
        /// minWidth to it or to any slope point.
        /// </summary>
        void updateLimits()
        {
            // Example: left handle at 0, right at 20, minWidth 4, maxWidth 30, slope points at x 6
            // and 14. leftLimit = -10, rightLimit = 30, minX = min(16, 6, 14) = 6, maxX = max(4,
            // 6, 14) = 14. The left handle moves in [-10, 6] and the right in [14, 30].
            float minDistance = minWidth;
            float leftLimit = rightHandle.xPosition - maxWidth;
            float rightLimit = leftHandle.xPosition + maxWidth;
            float minX = rightHandle.xPosition - minDistance;
            float maxX = leftHandle.xPosition + minDistance;
            for (int i = 0, size = slope1.slopePoints.Count; i < size; i++)
            {
                minX = Mathf.Min(minX, slope1.slopePoints[i].x);
                maxX = Mathf.Max(maxX, slope1.slopePoints[i].x);
            }
            for (int i = 0, size = slope2.slopePoints.Count; i < size; i++)
            {
                minX = Mathf.Min(minX, slope2.slopePoints[i].x);
                maxX = Mathf.Max(maxX, slope2.slopePoints[i].x);
            }
            leftHandle.minX = leftLimit;
            leftHandle.maxX = minX;
            rightHandle.minX = maxX;
            rightHandle.maxX = rightLimit;
        }

        void cam2D()
        {
            m3DCamera = false;
            // Leaving 3D switches down-slope editing off, because it is only allowed with the 3D
            // camera.
            slope2EditState = false;
        }

        void cam3D()
        {
            m3DCamera = true;
        }

        /// <summary>
        /// Mutes the sounds of the slopes and handles while Load and Clear move them from code.
        /// </summary>
        private void blockSFX(bool block)
        {
            slope1.blockSFX = block;
            slope2.blockSFX = block;
            leftHandle.blockSFX = block;
            rightHandle.blockSFX = block;
        }

        private int mRNGSeed;
        /// <summary>
        /// Set while a property is changed from code, so slope2LockToSlope1State neither opens its
        /// dialog nor redraws.
        /// </summary>
        private bool mCallbackBlock;
        private bool m3DCamera;
        /// <summary>
        /// Set by Load and Clear so the many moves they make do not each trigger a Redraw.
        /// </summary>
        private bool mRedrawBlock;
    }

    /// <summary>
    /// Serializable record of one terrain span. The slope lists start empty so the slopes' Save has
    /// lists to write into. perlinOffsets is created by Save, and bgPerlinOffset is filled in by
    /// TerrainEditMode.
    /// </summary>
    [System.Serializable]
    public class TerrainDataOnDisk
    {
        public float startPosition;
        public float endPosition;
        public Vector2S bgPerlinOffset;
        public List<Vector2S> perlinOffsets;
        public List<Vector2S> upSlopeSlopePoints = new List<Vector2S>();
        public List<Vector2S> downSlopeSlopePoints = new List<Vector2S>();
        public List<SlopePointType> upSlopePointTypes = new List<SlopePointType>();
        public List<SlopePointType> downSlopePointTypes = new List<SlopePointType>();
        public int RNGSeed;
        public bool downSlopeLockUsed;
    }
}
