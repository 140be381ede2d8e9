/*
 * Snaps positions to a square grid of minor cells, sizes and textures the grid mesh, draws a
 * highlight through a chosen point, and keeps the grid on/off choice in PlayerPrefs. Static entry
 * points forward to the single instance. mMinorStep is zero until drawGrid runs from
 * singletonInit, and every snapping method divides by it. Three levels of switching exist:
 * setEnabled saves and updates the toggle sprites, the temporary pair changes only the renderer
 * and flag, and the ignore-renderer pair changes only the flag that gates snapping. Camera events
 * hide the grid without saving when going 3D and reload the saved choice when going 2D.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using CarriedAway.Utilities;
using CarriedAway.CameraControls;
using CarriedAway.Core;

namespace CarriedAway.Builder
{
    public class Grid : SingletonA<Grid>
    {
        /// <summary>
        /// Reports whether snapping is on, which can differ from whether the grid mesh is visible.
        /// </summary>
        public static bool Enabled { get { return instance.mEnabled; } }
        public Vector3 centre = Vector3.zero;
        public Sprite gridOn;
        public Sprite gridOff;
        public Image builderToggle;
        public Image sandboxToggle;
        public Vector2 size;
        public Texture2D gridTexture;
        /// <summary>
        /// Copied into mMinorStep, so it must be non-zero or every snapped coordinate becomes
        /// infinite or NaN.
        /// </summary>
        public float unitsPerMinor;
        public int minorsPerMajor;

        private bool mEnabled;
        private float mMinorStep;
        private int mMajorStep;

        private MeshRenderer mRenderer;
        private MeshFilter mFilter;
        private LineRenderer mHighlightLineRenderer;

        protected override void singletonInit()
        {
            mFilter = GetComponent<MeshFilter>();
            mRenderer = GetComponent<MeshRenderer>();
            mHighlightLineRenderer = GetComponent<LineRenderer>();
            drawGrid();
        }

        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.Camera2D, Going2D);
            EventManager.StartListening(GameEvent.Camera3D, Going3D);
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.Camera2D, Going2D);
            EventManager.StopListening(GameEvent.Camera3D, Going3D);
        }

        public static void LoadGridState()
        {
            instance.loadGridState();
        }

        private void loadGridState()
        {
            // Stored 0 means enabled, so a missing key, which GetInt returns as 0, starts the grid
            // enabled.
            mEnabled = PlayerPrefs.GetInt("grid") == 0;
            // Goes through setEnabled, which writes the value straight back and refreshes both
            // toggle sprites.
            SetState(mEnabled);
        }

        public static void SaveGridState()
        {
            instance.saveGridState();
        }

        private void saveGridState()
        {
            // Uses the same inverted encoding that loadGridState reads.
            PlayerPrefs.SetInt("grid", mEnabled ? 0 : 1);
        }

        public static void Enable()
        {
            instance.enable();
        }

        public static void TemporaryEnable()
        {
            instance.temporaryEnable();
        }

        public static void Disable()
        {
            instance.disable();
        }

        public static void TemporaryDisable()
        {
            instance.temporaryDisable();
        }

        /// <summary>
        /// Stops snapping while leaving the mesh visible and the saved choice untouched.
        /// </summary>
        public static void TemporaryDisableIgnoreRenderer()
        {
            instance.setEnabledIgnoreRenderer(false);
        }

        public static void TemporaryEnableIgnoreRenderer()
        {
            instance.setEnabledIgnoreRenderer(true);
        }

        /// <summary>
        /// Hides the grid without saving, so Going2D can restore the player's saved choice.
        /// </summary>
        public static void Going3D()
        {
            instance.temporaryDisable();
        }

        public static void Going2D()
        {
            instance.loadGridState();
        }

        public static void Toggle()
        {
            instance.toggle();
        }

        public static void SetState(bool value)
        {
            if (value)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }
        
        public static Vector3 PointToGridTowardOrigin(Vector3 point)
        {
            if (!instance.mEnabled)
                return point;
            return PointToGridTowardCentre(point, Vector3.zero);
        }

        public static Vector3 PointToGridTowardCentre(Vector3 point, Vector3 relativeCentre)
        {
            if (!instance.mEnabled)
                return point;
            return instance.pointToGridRoundDownTowardCentre(point, relativeCentre);
        }

        /// <summary>
        /// forceGrid snaps even while the grid is disabled; onlyX or onlyY limit snapping to one
        /// axis.
        /// </summary>
        public static Vector3 PointToGrid(Vector3 point, bool forceGrid = false, bool onlyX = false, bool onlyY = false)
        {
            if (!instance.mEnabled && !forceGrid)
                return point;
            return instance.pointToGridRoundToNearest(point, onlyX, onlyY);
        }

        public static Vector3 PointToGridCentre(Vector3 point)
        {
            // Shifts by half a cell in x and y so points land on cell centres. With step 1 and
            // centre zero, (2.3, 0.8) becomes (1.8, 0.3), rounds to (2, 0), then returns (2.5,
            // 0.5). When disabled, the offset is added back unchanged.
            Vector3 centreOffset = Vector2.one * instance.mMinorStep * 0.5f;
            return PointToGrid(point - centreOffset) + centreOffset;
        }

        public static Vector3 PointToGridClosestAvailable(Vector3 point, List<Circle> circles, Vector3 originalPos)
        {
            if (!instance.mEnabled)
                return point;

            // Builds the four corners of the cell containing the point, with z set to 0. A
            // coordinate lying exactly on a grid line makes Ceil equal Floor, which gives
            // duplicate candidates.
            List<Vector3> points = new List<Vector3>();
            points.Add(new Vector3(Mathf.Ceil(point.x / instance.mMinorStep) * instance.mMinorStep, Mathf.Ceil(point.y / instance.mMinorStep) * instance.mMinorStep));
            points.Add(new Vector3(Mathf.Floor(point.x / instance.mMinorStep) * instance.mMinorStep, Mathf.Ceil(point.y / instance.mMinorStep) * instance.mMinorStep));
            points.Add(new Vector3(Mathf.Ceil(point.x / instance.mMinorStep) * instance.mMinorStep, Mathf.Floor(point.y / instance.mMinorStep) * instance.mMinorStep));
            points.Add(new Vector3(Mathf.Floor(point.x / instance.mMinorStep) * instance.mMinorStep, Mathf.Floor(point.y / instance.mMinorStep) * instance.mMinorStep));

            // Orders the candidates nearest-first by 2D distance, so the closest one that
            // MathUtility.IsPointInsideCircles accepts wins.
            points.Sort(delegate(Vector3 a, Vector3 b)
            {
                return Vector2.Distance(a, point).CompareTo(Vector2.Distance(b, point));
            });

            foreach (Vector3 p in points)
            {
                if (MathUtility.IsPointInsideCircles(circles, p))
                    return p;
            }

            // When no corner is accepted, the caller's original position is kept instead of the
            // unsnapped point.
            return originalPos;
        }

        public static void HighlightPosition(Vector3 pos, Color col)
        {
            instance.highlightPosition(pos, col);
        }

        public static void HighlightOff()
        {
            instance.highlightOff();
        }

        private Vector3 pointToGridRoundDownTowardCentre(Vector3 point, Vector3 relativeCentre)
        {
            point = MathUtility.ConditionVector(point);
            // The int cast truncates toward zero, so each axis moves toward relativeCentre rather
            // than down. With step 1 and both centres zero, x = -1.7 gives -1 and x = 1.7 gives 1.
            // z is always dropped to 0.
            float newX = (int)((instance.centre.x + point.x - relativeCentre.x) / instance.mMinorStep) * instance.mMinorStep + relativeCentre.x;
            float newY = (int)((instance.centre.y + point.y - relativeCentre.y) / instance.mMinorStep) * instance.mMinorStep + relativeCentre.y;
            return new Vector3(newX, newY, 0);
        }

        private Vector3 pointToGridRoundToNearest(Vector3 point, bool onlyX = false, bool onlyY = false)
        {
            point = MathUtility.ConditionVector(point);
            // Mathf.Round sends exact halves to the even multiple. With step 0.5 and centre zero,
            // x = 1.3 gives 2.6, which rounds to 3 and returns 1.5.
            float newX = Mathf.Round((instance.centre.x + point.x) / instance.mMinorStep) * instance.mMinorStep;
            float newY = Mathf.Round((instance.centre.y + point.y) / instance.mMinorStep) * instance.mMinorStep;
            // onlyY keeps the conditioned x and onlyX keeps the conditioned y. z is always 0.
            return new Vector3(onlyY ? point.x : newX, onlyX ? point.y : newY, 0);
        }

        private void highlightPosition(Vector3 pos, Color colour)
        {
            // The five points form one connected path. It runs up the full height through pos.x,
            // along the top edge to the left side, down the left edge to pos.y, then across the
            // full width through pos.y. Here size is used as a half-extent around centre.
            mHighlightLineRenderer.positionCount = 5;
            Vector3[] points = new Vector3[5];
            points[0] = new Vector3(pos.x, centre.y - size.y, pos.z);
            points[1] = new Vector3(pos.x, centre.y + size.y, pos.z);
            points[2] = new Vector3(centre.x - size.x, centre.y + size.y, pos.z);
            points[3] = new Vector3(centre.x - size.x, pos.y, pos.z);
            points[4] = new Vector3(centre.x + size.x, pos.y, pos.z);
            mHighlightLineRenderer.startColor = colour;
            mHighlightLineRenderer.endColor = colour;
            mHighlightLineRenderer.SetPositions(points);
            mHighlightLineRenderer.enabled = true;
        }

        private void highlightOff()
        {
            mHighlightLineRenderer.enabled = false;
        }

        private void drawGrid()
        {
            // sharedMaterial is the asset-level material, so these changes reach every renderer
            // that shares it.
            mRenderer.sharedMaterial.mainTexture = gridTexture;

            Vector2 worldSpaceTexSize = (size * unitsPerMinor);
            // The texture repeats once per minorsPerMajor cells. For example, size (40, 20) with
            // minorsPerMajor 4 gives a tiling of (10, 5).
            Vector2 texScale = (size / minorsPerMajor);
            // Offsets by the fraction left from size modulo 8, then by centre / 4. For example,
            // size.x = 20 gives 20 % 8 = 4, so the offset is -0.5.
            Vector2 texOffset = new Vector2(-(size.x % 8f) / 8f, -(size.y % 8f) / 8f);
            texOffset -= ((Vector2)centre) / 4f;
            
            mRenderer.transform.localScale = worldSpaceTexSize;
            mRenderer.sharedMaterial.SetTextureScale("_MainTex", texScale);
            mRenderer.sharedMaterial.SetTextureOffset("_MainTex", texOffset);
            // This must run before any snapping call, since it sets mMinorStep.
            setMinorMajor(unitsPerMinor, minorsPerMajor);
        }

        private void setMinorMajor(float unitsPerMinor, int minorsPerMajor)
        {
            mMinorStep = unitsPerMinor;
            mMajorStep = minorsPerMajor;
        }

        private void enable()
        {
            setEnabled(true);
        }

        private void temporaryEnable()
        {
            setEnabledNoSave(true);
        }

        private void disable()
        {
            setEnabled(false);
        }

        private void temporaryDisable()
        {
            setEnabledNoSave(false);
        }

        /// <summary>
        /// Goes through the persisting path, so each toggle is saved immediately.
        /// </summary>
        public void toggle()
        {
            if (mEnabled) Disable(); else Enable();
        }

        private void setEnabled(bool enabled)
        {
            // In the 3D camera or simulation mode the mesh stays hidden even when enabled. The
            // flag and sprites still follow the request, so snapping stays on.
            mRenderer.enabled = enabled && !(CameraController.CurrentMode == CameraController.CameraMode.ThreeD || GameModeManager.CurrentGameModeType == GameModeType.Simulation);
            if (enabled)
            {
                builderToggle.sprite = gridOn;
                sandboxToggle.sprite = gridOn;
            }
            else
            {
                builderToggle.sprite = gridOff;
                sandboxToggle.sprite = gridOff;
            }
            mEnabled = enabled;
            // Each persistent change writes to PlayerPrefs right away.
            saveGridState();
        }

        private void setEnabledNoSave(bool enabled)
        {
            // The renderer follows the flag directly, ignoring camera and game mode, and the
            // toggle sprites are left as they were.
            mRenderer.enabled = enabled;
            mEnabled = enabled;
        }

        private void setEnabledIgnoreRenderer(bool enabled)
        {
            mEnabled = enabled;
        }
    }
}
