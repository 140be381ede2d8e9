/*
 * Switches the scene camera between a 2D design view and an orbiting 3D view, driven by input that
 * InputManager delivers each frame. The focus point is kept negated in target.position.
 * normalCameraUpdate turns that focus, the current rotation and a zoom distance into the camera
 * transform, and the drag, keyboard, orbit, zoom and filming handlers only edit that state before
 * it runs. A mode switch saves the outgoing view as a target, a rotation and a world screen width.
 * A coroutine then eases rotation, target, field of view and distance to the new mode's stored
 * view, while the static CAMERALOCK blocks input. Centring builds a 2D view from up-slope terrain
 * points and flagged map items, and it is recomputed whenever a map loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CarriedAway.UI;
using CarriedAway.Environment;
using CarriedAway.InputControls;
using CarriedAway.Selection;
using CarriedAway.Cursors;
using CarriedAway.Sandbox;
namespace CarriedAway.CameraControls
{
    /// <summary>
    /// Reached through the static instance from SingletonA, so static helpers such as CurrentMode,
    /// GoFarAway and ComeBackIn need that instance to exist.
    /// </summary>
    public class CameraController : SingletonA<CameraController> {
        public enum CameraMode
        {
            TwoD, // part of the game for design purposes
            ThreeD, // view when actually racing
            riderCam, // linked to the rider
        }

        /// <summary>
        /// Set to the same field of view as Camera.main by every transition and instant change, so
        /// both cameras render the same frustum.
        /// </summary>
        public Camera outlineCamera;
        public Transform target;
        public CameraSettings orthographicSettings;
        public CameraSettings perspectiveSettings;
        public CameraSettings riderSettings;

        /// <summary>
        /// Default transition length in seconds, used by Init, ToggleMode and CentreCamera, and by
        /// changeCamera when it is given zero.
        /// </summary>
        public float timeTakenToLerp;

        /// <summary>
        /// Lower bound for the camera's world y, applied after floor collision; the upper bound is
        /// fixed at 1000.
        /// </summary>
        public float minY;

        private CameraMode mCurrentMode;
        /// <summary>
        /// Source for every limit and speed property below. OnEnable sets it to
        /// orthographicSettings so they are non-null before Init. Go2D swaps it when its transition
        /// ends, and Go3D swaps it at the start.
        /// </summary>
        private CameraSettings mCurrentSettings;
        private bool cameraSpin;

        /// <summary>
        /// Distance the camera should sit from the focus. zoom() copies it into mZoomDistance on
        /// every update, and transitions write it from a world width and a field of view.
        /// </summary>
        private float mTargetDistance;
        private bool mDragging; // when camera controlled by mouse drag
        /// <summary>
        /// Screen point the current drag is measured from. normalCameraUpdate resets it to the
        /// cursor every frame, so it holds last frame's position rather than the press point.
        /// </summary>
        private Vector3 mMouseDownAtScreen;
        /// <summary>
        /// Pan offset from this frame's drag, in camera-local axes. normalCameraUpdate rotates it
        /// by mRotation and folds it into target, and stopMovement zeroes it.
        /// </summary>
        private Vector3 mTempTargetOffset;
        /// <summary>
        /// Camera position computed by the last normalCameraUpdate, before any smoothing.
        /// </summary>
        private Vector3 mPosition;

        /// <summary>
        /// Transform the focus follows when followSelection is on (F1 in filming mode); while it is
        /// null no following happens.
        /// </summary>
        public static Transform cameraBaseTransform;
        
        private bool mOrbiting; // when camera rotated around target
        /// <summary>
        /// Yaw in degrees, built up by orbit and filmingOrbit; orbitY is the matching pitch.
        /// resetOrbitXY resyncs both from mTargetRotation after a transition, so the next orbit
        /// does not jump.
        /// </summary>
        private float orbitX;
        private float orbitY;
        private Quaternion mTargetRotation; // lurches to this when entering 2d mode
        /// <summary>
        /// Rotation used by the last update. It is copied from mTargetRotation without easing and
        /// is what the pan code uses to map directions.
        /// </summary>
        private Quaternion mRotation;

        /// <summary>
        /// Saved per-mode views. Targets are stored negated like target.position, and the zoom
        /// values are world screen widths, not distances; transitions interpolate the width and
        /// convert it to a distance each frame.
        /// </summary>
        private Quaternion rotation2D;
        private Quaternion rotation3D;
        private Vector3 target2D;
        private Vector3 target3D;
        private float zoom2D;
        private float zoom3D;

        /// <summary>
        /// True while either transition coroutine runs, so Go2D and Go3D skip saving a
        /// half-finished pose. StopAllCoroutines leaves it true until the replacing coroutine
        /// finishes.
        /// </summary>
        [HideInInspector]public bool inTransition;

        /// <summary>
        /// Pose used by GoFarAway and Set3DCameraPositionFarAway.
        /// </summary>
        public CameraInformation farAway;

        public CameraFilmingSettings filmSettings;

        public GameObject filmingPanel;
        public UnityEngine.UI.Slider zoomSlider;
        public UnityEngine.UI.Slider rotateSlider;
        public UnityEngine.UI.Slider panSlider;

        /// <summary>
        /// When true and cameraBaseTransform is set, normalCameraUpdate moves the focus onto that
        /// transform every frame.
        /// </summary>
        private bool followSelection;

        /// <summary>
        /// Static view of the instance's mode. Go2D and Go3D change it at the start of a
        /// transition, before Go2D applies its settings.
        /// </summary>
        public static CameraMode CurrentMode
        {
            get
            {
                return instance.mCurrentMode;
            }
        }

        private bool xLock
        { get { return mCurrentSettings.xLock;  } }

        private bool yLock
        { get { return mCurrentSettings.yLock; } }

        private float xMinLimit
        { get { return mCurrentSettings.xMinRotationLimit; } }

        private float xMaxLimit
        { get { return mCurrentSettings.xMaxRotationLimit; } }

        private float yMinLimit
        { get { return mCurrentSettings.yMinRotationLimit; } }

        private float yMaxLimit
        { get { return mCurrentSettings.yMaxRotationLimit; } }

        private float orbitSpeed
        { get { return mCurrentSettings.orbitSpeed; } }

        private float smoothZoomSpeed
        { get { return mCurrentSettings.smoothZoomSpeed; } }

        private float smoothRotateSpeed
        { get { return mCurrentSettings.smoothRotateSpeed; } }

        private float distanceMin
        { get { return mCurrentSettings.minDistance; } }

        private float distanceMax
        { get { return mCurrentSettings.maxDistance; } }

        private float zoomSpeed
        { get { return mCurrentSettings.zoomSpeed; } }

        /// <summary>
        /// Negative world units per screen pixel when world x grows to the right. With BottomLeft.x
        /// at 0 and TopRight.x at 50 on a 1000 pixel screen, it is -0.05.
        /// </summary>
        private float ScaleFactor
        {
            get
            {
                return (BottomLeft.x - TopRight.x) / Screen.width;
            }
        }

        /// <summary>
        /// World points for the screen corners as InputManager.ScreenToWorld maps them; ScaleFactor
        /// and the world screen sizes are built from these two.
        /// </summary>
        private Vector3 BottomLeft
        {
            get
            {
                return InputManager.ScreenToWorld(Vector3.zero);
            }
        }

        private Vector3 TopRight
        {
            get
            {
                return InputManager.ScreenToWorld(new Vector3(Screen.width, Screen.height, 0));
            }
        }

        /// <summary>
        /// Width over height, for example 1920 / 1080 ≈ 1.78. Every width-to-distance conversion
        /// divides by it to get a vertical extent.
        /// </summary>
        private float aspectRatio
        {
            get
            {
                return ((float)Screen.width) / Screen.height;
            }
        }

        /// <summary>
        /// Visible world width. getScreenWidthWorld samples it with the camera at a neutral pose to
        /// store a mode's zoom.
        /// </summary>
        public float ScreenWidthWorld
        {
            get
            {
                return TopRight.x - BottomLeft.x;
            }
        }

        public float ScreenHeightWorld
        {
            get
            {
                return TopRight.y - BottomLeft.y;
            }
        }
        /// <summary>
        /// Centre of the edit terrain. It is the fallback focus when fewer than two map items are
        /// flagged, and the reference point for 3D drag speed.
        /// </summary>
        private Vector3 Centre
        {
            get
            {
                return TerrainEditMode.instance.terrain.centre;
            }
        }

        private float DistanceFromCentre
        {
            get
            {
                return Vector3.Distance(Centre, transform.position);
            }
        }

        public string fileName = "default";

        #region Initialisation
        /// <summary>
        /// Subscribes the per-frame input handler at low priority and re-centres the stored views
        /// on every map load. OnDisable undoes both.
        /// </summary>
        private void OnEnable()
        {
            mCurrentSettings = orthographicSettings;
            InputManager.Subscribe(inputControls, ActionPriority.Low);
            EventManager.StartListening(GameEvent.MapLoaded, resetCameraPositions);
        }

        private void OnDisable()
        {
            InputManager.UnSubscribe(inputControls, ActionPriority.Low);
            EventManager.StopListening(GameEvent.MapLoaded, resetCameraPositions);
        }

        /// <summary>
        /// Computes the 2D view and forces a transition to it. force is needed because mCurrentMode
        /// starts as TwoD, the enum's first value, and without it Go2D would only fire the event.
        /// </summary>
        public void Init()
        {
            mCurrentSettings = orthographicSettings;
            Reset2DCameraPosition();
            Go2D(timeTakenToLerp, true);
        }
        #endregion

        #region InputControls
        /// <summary>
        /// Per-frame handler run by InputManager. move() computes this frame's drag offset before
        /// normalCameraUpdate applies it, and the mode toggle is checked last so a new transition
        /// starts from this frame's pose.
        /// </summary>
        private void inputControls()
        {
            // Set for the whole of a transition, so user input cannot fight the tween.
            if (CAMERALOCK)
            {
                return; 
            }

            // While the selection tool is active, only the camera update runs: there is no drag,
            // orbit, keyboard move or mode toggle.
            if (SelectionBox.SelectionTool)
            {
                normalCameraUpdate();
                return;
            }

            CursorManager.AddOpenHand();

            if (InputManager.GetControl(InputControl.CameraMove, InputEventType.DOWN))
            {
                startMovement();
            }

            if (InputManager.GetControl(InputControl.CameraMove, InputEventType.UP, true, true))
            {
                stopMovement();
            }

            if (InputManager.GetControl(InputControl.CameraOrbit, InputEventType.DOWN))
            {
                startOrbit();
            }

            if (InputManager.GetControl(InputControl.CameraOrbit, InputEventType.UP, true, true))
            {
                stopOrbit();
            }

            if (mOrbiting)
            {
                orbit();
            }

            if (mDragging)
            {
                CursorManager.AddClosedHand();
                move();
            }

            // Filming mode replaces the drone keys with keypad orbit and zoom and arrow-key pan.
            if (filmSettings.filmingMode)
            {
                filmingMode();
            }
            else
            {
                droneUpdate();
            }

            normalCameraUpdate();

            if (InputManager.GetControl(InputControl.ToggleCamera, InputEventType.DOWN))
            {
                ToggleMode();
            }
        }
        /// <summary>
        /// Records the cursor at the start of a drag; another press while dragging keeps the
        /// existing reference.
        /// </summary>
        public void startMovement()
        {
            if (!mDragging)
            {
                mDragging = true;
                mMouseDownAtScreen = InputManager.screenPosition;
            }
        }

        /// <summary>
        /// Zeroing matters because normalCameraUpdate applies mTempTargetOffset every frame, so a
        /// leftover value would keep panning after release.
        /// </summary>
        public void stopMovement()
        {
            if (mDragging)
            {
                mTempTargetOffset = Vector3.zero;
                mDragging = false;
            }
        }

        /// <summary>
        /// Turns cursor motion since last frame into a pan offset. In 2D, dividing by
        /// -1/ScaleFactor gives jump times world units per pixel: with ScaleFactor -0.05, a 20
        /// pixel drag gives 1 unit. In 3D the offset is jump times the square root of the distance
        /// from the terrain centre, over 100. At distance 100 the same drag gives 2 units, so far
        /// views pan faster.
        /// </summary>
        private void move()
        {
            Vector3 jump = InputManager.screenPosition - mMouseDownAtScreen;
            mTempTargetOffset = jump / (mCurrentMode == CameraMode.TwoD ? -1f / ScaleFactor : 100f / Mathf.Sqrt(DistanceFromCentre));
        }

        /// <summary>
        /// Bakes the applied offset into the stored target and restarts the drag from the current
        /// cursor, so the next move() measures only new motion.
        /// </summary>
        private void resetMovement(Vector3 targetPosition)
        {
            target.position = targetPosition;
            mMouseDownAtScreen = InputManager.screenPosition;
        }

        /// <summary>
        /// Sets the zoom distance without easing. Under CAMERALOCK it only copies the distance a
        /// transition wrote. Otherwise the wheel steps by scroll times zoomSpeed, and held ZoomIn
        /// or ZoomOut steps by 0.01 times zoomSpeed. With zoomSpeed 10 and distance 100, a scroll
        /// of 0.1 gives 99. Each result is clamped to the mode's distance range.
        /// </summary>
        private void zoom()
        {
            if (CAMERALOCK)
            {
                mZoomDistance = mTargetDistance;
                return;
            }

            float scroll = InputManager.scrollWheel;
            if (scroll != 0)
            {
                mTargetDistance = Mathf.Clamp(mZoomDistance - scroll * zoomSpeed, distanceMin, distanceMax);
            }

            if (InputManager.GetControl(InputControl.ZoomIn, InputEventType.HOLDPAUSE, true))
            {
                mTargetDistance = Mathf.Clamp(mZoomDistance -0.01f * zoomSpeed, distanceMin, distanceMax);
            }
            if (InputManager.GetControl(InputControl.ZoomOut, InputEventType.HOLDPAUSE, true))
            {
                mTargetDistance = Mathf.Clamp(mZoomDistance - -0.01f * zoomSpeed, distanceMin, distanceMax);
            }

            mZoomDistance = mTargetDistance;
        }

        /// <summary>
        /// Starting distance, used until the first update or transition replaces it.
        /// </summary>
        private float mZoomDistance = 100f;

        /// <summary>
        /// The camera sits at -mZoomDistance along the rotated local Z, around the point
        /// -target.position. The target is stored negated throughout this class, which is why pan
        /// code subtracts offsets. When ignoreSmooth is true, smoothing is skipped. When
        /// ignoreCameraLock is true, the foreground-terrain clamp is skipped. Transitions pass both.
        /// </summary>
        private void normalCameraUpdate(bool ignoreSmooth = false, bool ignoreCameraLock = false)
        {
            zoom(); // put calculating a new distance first to allow for this to affect the rotation immediately. Better for camera collision

            // Following writes the negated position of the followed transform, matching how target
            // is stored.
            if (cameraBaseTransform != null && followSelection)
            {
                target.position = -cameraBaseTransform.position;
            }
            // Rotation snaps to the target rotation; any easing comes only from the smoothing
            // branch below.
            mRotation = mTargetRotation;

            Vector3 position = new Vector3(0, 0, -mZoomDistance);
            // This frame's drag offset is applied on top of the stored target, and resetMovement
            // below takes it into target.position.
            Vector3 pos = -target.position - mRotation * mTempTargetOffset;

            // Clamps the focus, not the camera, into the foreground terrain box. Transitions skip
            // this so they can reach views outside it.
            if (mCurrentSettings.cameraLock && !ignoreCameraLock)
            {
                pos = lockFocusPositionToForegroundTerrain(pos);
            }

            mPosition = mRotation * position + pos;

            // Collision is tested from the focus without the drag offset, and it only acts in
            // ThreeD.
            if (mCurrentSettings.cameraCollision)
            {
                mPosition = collisionWithFloor(mPosition, -target.position);
            }

            // If the terrain clamp moved pos, the clamped value is what gets stored, so the target
            // stays inside the box.
            resetMovement(-pos);

            // The height clamp comes after collision, so it overrides the collision result.
            mPosition.y = Mathf.Clamp(mPosition.y, minY, 1000);

            // Smoothing uses unscaled time, so the camera still eases while the game is paused.
            // The velocity variables start at zero on each call, so each frame's step starts from
            // rest.
            if (mCurrentSettings.smoothCamera && !ignoreSmooth)
            {
                Vector3 velocity = Vector3.zero;
                transform.position = Vector3.SmoothDamp(transform.position, mPosition, ref velocity, mCurrentSettings.smoothCameraSpeed, 10000, Time.unscaledDeltaTime);

                Vector3 rotatedEulerAngle = transform.rotation.eulerAngles;
                Vector3 targetEulerAngle = mRotation.eulerAngles;

                Vector3 angularVelocity = Vector3.zero;

                // Each axis is damped separately with SmoothDampAngle, so going from 350 to 10
                // degrees takes the 20 degree way round.
                rotatedEulerAngle.x = Mathf.SmoothDampAngle(rotatedEulerAngle.x, targetEulerAngle.x, ref angularVelocity.x, mCurrentSettings.smoothRotateSpeed, 10000, Time.unscaledDeltaTime);
                rotatedEulerAngle.y = Mathf.SmoothDampAngle(rotatedEulerAngle.y, targetEulerAngle.y, ref angularVelocity.y, mCurrentSettings.smoothRotateSpeed, 10000, Time.unscaledDeltaTime);
                rotatedEulerAngle.z = Mathf.SmoothDampAngle(rotatedEulerAngle.z, targetEulerAngle.z, ref angularVelocity.z, mCurrentSettings.smoothRotateSpeed, 10000, Time.unscaledDeltaTime);

                transform.rotation = Quaternion.Euler(rotatedEulerAngle);
            }
            else
            {
                transform.position = mPosition;
                transform.rotation = mRotation;
            }
        }

        /// <summary>
        /// Moves the focus 0.5 world units per frame while a key is held. Because target is
        /// negated, subtracting moves the real focus forward: toward the screen top in 2D and along
        /// the view direction in 3D. Each key is passed to InputManager.UseControl after use.
        /// </summary>
        private void droneUpdate()
        {
            float camMoveFactor = 0.5f;
            if (InputManager.GetControl(InputControl.CameraForward, InputEventType.HOLD))
            {
                target.position -= mRotation * (CurrentMode == CameraMode.TwoD ? Vector3.up : Vector3.forward) * camMoveFactor;
                InputManager.UseControl(InputControl.CameraForward);
            }
            if (InputManager.GetControl(InputControl.CameraBackward, InputEventType.HOLD))
            {
                target.position -= mRotation * (CurrentMode == CameraMode.TwoD ? Vector3.down : Vector3.back) * camMoveFactor;
                InputManager.UseControl(InputControl.CameraBackward);
            }
            if (InputManager.GetControl(InputControl.CameraLeft, InputEventType.HOLD))
            {
                target.position -= mRotation * Vector3.left * camMoveFactor;
                InputManager.UseControl(InputControl.CameraLeft);
            }
            if (InputManager.GetControl(InputControl.CameraRight, InputEventType.HOLD))
            {
                target.position -= mRotation * Vector3.right * camMoveFactor;
                InputManager.UseControl(InputControl.CameraRight);
            }
        }

        /// <summary>
        /// Orbiting is refused in 2D, so the design view keeps its fixed rotation.
        /// </summary>
        public void startOrbit()
        {
            if (mCurrentMode == CameraMode.TwoD)
            {
                return;
            }

            mOrbiting = true;
            InputManager.UseControl(InputControl.CameraOrbit);
        }

        /// <summary>
        /// Always returns false; Go2D calls it to end any orbit before its transition.
        /// </summary>
        public bool stopOrbit()
        {
            mOrbiting = false;
            return false;
        }

        /// <summary>
        /// Adds mouse motion times orbitSpeed to yaw and pitch, so moving the mouse up lowers the
        /// pitch and tilts the view up. Either axis is clamped when its lock is set, and the result
        /// becomes the rotation the next update snaps to.
        /// </summary>
        private void orbit()
        {
            CursorManager.AddEyeCursor();
            orbitX += Input.GetAxis("Mouse X") * orbitSpeed;
            orbitY -= Input.GetAxis("Mouse Y") * orbitSpeed;

            if (xLock)
            {
                orbitX = ClampAngle(orbitX, xMinLimit, xMaxLimit);
            }
            if (yLock)
            {
                orbitY = ClampAngle(orbitY, yMinLimit, yMaxLimit);
            }

            mTargetRotation = Quaternion.Euler(orbitY, orbitX, 0);
        }

        /// <summary>
        /// Euler angles come back in 0 to 360, so a pitch of -10 reads as 350; ClampAngle folds it
        /// back before the limits apply.
        /// </summary>
        private void resetOrbitXY()
        {
            orbitX = mTargetRotation.eulerAngles.y;
            orbitY = mTargetRotation.eulerAngles.x;
        }

        /// <summary>
        /// Wraps once into -180..180 before clamping, so 350 becomes -10 and is then clamped. Only
        /// one wrap is done, so inputs beyond ±540 stay outside that range.
        /// </summary>
        public static float ClampAngle(float angle, float min, float max)
        {
            if (angle < -180f)
            {
                angle += 360f;
            }
            if (angle > 180f)
            {
                angle -= 360f;
            }
            return Mathf.Clamp(angle, min, max);
        }

        #endregion


        /// <summary>
        /// Starts an eased transition from the current view using the current settings' field of
        /// view; a time of zero means timeTakenToLerp.
        /// </summary>
        private void changeCamera(Quaternion endRotation, Vector3 endTarget, float endWidth, float timeTaken = 0)
        {
            if (timeTaken == 0)
            {
                timeTaken = timeTakenToLerp;
            }
            StartCoroutine(ChangeFieldOfViewWhilstKeepingSameDistance(Camera.main, mCurrentSettings.FieldOfView, endRotation, endTarget, endWidth, timeTaken));
        }

        /// <summary>
        /// Same as changeCamera, but applied in a single step.
        /// </summary>
        private void changeCameraInstant(Quaternion endRotation, Vector3 endTarget, float endWidth)
        {
            changeFieldOfViewWhilstKeepingSameDistanceInstant(Camera.main, mCurrentSettings.FieldOfView, endRotation, endTarget, endWidth);
        }

        /// <summary>
        /// Builds a 2D view that frames the level and returns its centre and full world width, or
        /// null when there are no up-slope points. With more than one flagged item, the items give
        /// the horizontal span. The up-slope points strictly between them give the vertical span,
        /// or the items do when no point lies there. The larger of horizontal span over aspect and
        /// vertical span times aspect times 0.6 is kept, and twice it is returned.
        /// </summary>
        private CentreInformation getCentreInformation()
        {
            List<Vector2> points = PlayTerrainBlock.GetUpSlopePoints();
            if (points.Count == 0)
            {
                return null;
            }

            List<MapItem> mapItems = BuildEditMode.allItems;
            mapItems = mapItems.FindAll(e => e.usedByCameraForCentring);
            // Sorting by x makes the first and last items the horizontal extremes.
            mapItems.Sort(delegate (MapItem a, MapItem b) { return a.position.x.CompareTo(b.position.x); });
            Vector2 maxPoint = Vector2.zero;
            Vector2 minPoint = Vector2.zero;

            float screenWidth, centreX, centreY;

            if (mapItems.Count > 1)
            {
                // Item positions are taken relative to MapHiderShower's transform before they are
                // compared with the up-slope points.
                Vector2 maxItem = mapItems[mapItems.Count - 1].position - SingletonA<MapHiderShower>.instance.transform.position;
                Vector2 minItem = mapItems[0].position - SingletonA<MapHiderShower>.instance.transform.position;
                points = points.FindAll(e => e.x > minItem.x && e.x < maxItem.x);
                points.Sort(delegate (Vector2 a, Vector2 b) { return a.y.CompareTo(b.y); });

                if (points.Count > 0)
                {
                    maxPoint = points[points.Count - 1];
                    minPoint = points[0];
                }
                else
                {
                    maxPoint = maxItem;
                    minPoint = minItem;
                }

                float sW = ((maxPoint.y - minPoint.y) * aspectRatio * 0.5f * 1.2f); // find screenwidth required to view all upslope tiles horizontally including an extra 20% border

                screenWidth = (maxItem.x - minItem.x) / aspectRatio;// find screenwidth required to view all items horizontally

                centreX = (minItem.x + maxItem.x) / 2;
                centreY = (minPoint.y + maxPoint.y) / 2;

                if (sW > screenWidth)
                {
                    screenWidth = sW;
                }
            }
            else
            {
                // With zero or one flagged item, the whole terrain width and its centre are used,
                // and the centre also stands in as the lowest point.
                screenWidth = TerrainEditMode.instance.terrain.width / aspectRatio;
                centreX = Centre.x;
                centreY = Centre.y;
                minPoint = Centre;
            }

            // finding height of screen (to help with moving camera down so all objects are within the lower portion of the screen, due to the main information being on the top of the screen)
            float screenHeight = (screenWidth * 2) / aspectRatio;
            float screenHeightBottom = centreY - (screenHeight * 0.4f);
            float offset = minPoint.y - screenHeightBottom; // keeping root stuff near the top 
            // Net effect: centreY becomes minPoint.y + 0.4 × screenHeight, so the lowest point
            // sits a tenth of the screen height above the bottom edge. Example: aspect 2, items at
            // x 0 and 40 and points at y 0 and 10 give 20 against 12, so 20 is kept. The screen
            // height is then 20, and centreY moves from 5 to 8.
            centreY += offset;

            // The centre is returned un-negated; callers negate it when they store it as a target.
            return new CentreInformation(new Vector2(centreX, centreY), screenWidth * 2);
        }

        /// <summary>
        /// Clamps x and z to the terrain block's extents about the world origin, and y to 8..80. If
        /// getting the bounds throws, the point is returned unchanged.
        /// </summary>
        private Vector3 lockFocusPositionToForegroundTerrain(Vector3 targ)
        {
            try
            {
                Bounds b = PlayTerrainBlock.GetBounds();
                float leftSide = -b.extents.x;
                float rightSide = b.extents.x;
                float topSide = -b.extents.y;
                float bottomSide = b.extents.y;
                float nearSide = -b.extents.z;
                float farSide = b.extents.z;

                targ.x = Mathf.Clamp(targ.x, leftSide, rightSide);
                targ.y = Mathf.Clamp(targ.y, 8, 80);
                targ.z = Mathf.Clamp(targ.z, nearSide, farSide);
                return targ;
            }
            catch
            {

            }

            return targ;
        }

        /// <summary>
        /// Static shortcut that shakes the camera for 0.2 seconds with offsets of up to 0.15 units.
        /// </summary>
        public static void CameraWobble()
        {
            instance.StartCoroutine(instance.ScreenWobble(0.2f, 0.15f));
        }
        /// <summary>
        /// Adds a fresh random offset on top of the previous one each frame, then restores the
        /// starting position. It uses scaled time, so it only advances while game time runs, and a
        /// transition's StopAllCoroutines ends it before the restore.
        /// </summary>
        private IEnumerator ScreenWobble(float duration = 0.2f, float magnitude = 0.15f)
        {
            Vector3 originalPosition = transform.position;
            float elapsed = 0;

            while (elapsed < duration)
            {
                Vector2 random = Random.insideUnitCircle;
                random *= magnitude;
                transform.position += (Vector3)random;

                elapsed += Time.deltaTime;
                yield return null;
            }

            transform.position = originalPosition;
        }


        /// <summary>
        /// Only acts in ThreeD. While a sphere of cameraRadius at the camera touches any collider,
        /// the camera steps 0.1 units toward the focus until it is clear or within 0.01 of the
        /// focus. A camera 5 units deep takes up to 50 checks.
        /// </summary>
        private Vector3 collisionWithFloor(Vector3 position, Vector3 target)
        {
            if (mCurrentMode != CameraMode.ThreeD)
            {
                return position;
            }

            Vector3 direction = position - target;
            direction = Vector3.Normalize(direction);
            RaycastHit[] rs = Physics.SphereCastAll(target, mCurrentSettings.cameraRadius, direction);

            Vector3 cameraPosition = position;

            bool overlapping = Physics.CheckSphere(position, mCurrentSettings.cameraRadius);

            while (!cameraPosition.Approx(target, 0.01f) && overlapping)
            {
                cameraPosition = Vector3.MoveTowards(cameraPosition, target, 0.1f);
                overlapping = Physics.CheckSphere(cameraPosition, mCurrentSettings.cameraRadius);
            }
            return cameraPosition;
        }


        #region CameraPositions

        /// <summary>
        /// Applies a view in one step. width / aspect is the vertical extent, and dividing it by
        /// 2·tan(fov/2) gives the distance that fits it. Width 40, aspect 2 and 60 degrees give 20
        /// / 1.155 ≈ 17.3.
        /// </summary>
        private void changeFieldOfViewWhilstKeepingSameDistanceInstant(Camera cam, float endFoV, Quaternion endRotation, Vector3 endTarget, float endWidth)
        {

            mTargetRotation = endRotation;
            target.position = endTarget;

            cam.fieldOfView = endFoV;
            outlineCamera.fieldOfView = cam.fieldOfView;
            mTargetDistance = endWidth / aspectRatio / (2 * Mathf.Tan(Mathf.PI / 180 * cam.fieldOfView / 2));

            normalCameraUpdate(true, true);
        }
        #endregion

        /// <summary>
        /// Stores the outgoing mode's view so the matching Go call can return to it. The 2D
        /// rotation is always saved as identity, and riderCam saves nothing.
        /// </summary>
        private void tempSaveSettings()
        {
            switch (mCurrentMode)
            {
                case CameraMode.TwoD:
                    target2D = target.position;
                    rotation2D = Quaternion.identity;
                    zoom2D = getScreenWidthWorld();
                    break;
                case CameraMode.ThreeD:
                    target3D = target.position;
                    rotation3D = transform.rotation;
                    zoom3D = getScreenWidthWorld();
                    break;
                case CameraMode.riderCam:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Measures the world width the current zoom shows. It moves the camera to identity
        /// rotation around the origin, reads ScreenWidthWorld, then restores the target and updates
        /// again, so the result depends on distance and field of view, not on where the camera
        /// looks. The restored rotation is the visible transform rotation, which becomes
        /// mTargetRotation.
        /// </summary>
        private float getScreenWidthWorld()
        {
            Quaternion currentRot = transform.rotation;
            Vector3 currTarg = target.position;
            mTargetRotation = Quaternion.identity;
            target.position = Vector3.zero;
            normalCameraUpdate(true, true);
            float screenWidth = ScreenWidthWorld;
            mTargetRotation = currentRot;
            target.position = currTarg;
            normalCameraUpdate(true, true);
            return screenWidth;
        }

        /// <summary>
        /// Same framing as getCentreInformation, but it finds map items in the scene by type, uses
        /// their local positions, and writes the result straight into the stored 2D view.
        /// </summary>
        public void Recentre2dValues()
        {
            List<Vector2> points = PlayTerrainBlock.GetUpSlopePoints();
            if (points.Count == 0)
            {
                return;
            }

            List<MapItem> mapItems = new List<MapItem>(FindObjectsOfType<MapItem>());
            mapItems = mapItems.FindAll(e => e.usedByCameraForCentring);
            mapItems.Sort(delegate (MapItem a, MapItem b) { return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x); });
            Vector2 maxPoint = Vector2.zero;
            Vector2 minPoint = Vector2.zero;

            float screenWidth, centreX, centreY;

            if (mapItems.Count > 1)
            {
                Vector2 maxItem = mapItems[mapItems.Count - 1].transform.localPosition;
                Vector2 minItem = mapItems[0].transform.localPosition;
                points = points.FindAll(e => e.x > minItem.x && e.x < maxItem.x);
                points.Sort(delegate (Vector2 a, Vector2 b) { return a.y.CompareTo(b.y); });

                if (points.Count > 0)
                {
                    maxPoint = points[points.Count - 1];
                    minPoint = points[0];
                }
                else
                {
                    maxPoint = maxItem;
                    minPoint = minItem;
                }

                float sW = ((maxPoint.y - minPoint.y) * aspectRatio * 0.5f * 1.2f); // find screenwidth required to view all upslope tiles horizontally including an extra 20% border

                screenWidth = (maxItem.x - minItem.x) / aspectRatio;// find screenwidth required to view all items horizontally

                centreX = (minItem.x + maxItem.x) / 2;
                centreY = (minPoint.y + maxPoint.y) / 2;

                if (sW > screenWidth)
                {
                    screenWidth = sW;
                }
            }
            else
            {
                screenWidth = TerrainEditMode.instance.terrain.width / aspectRatio;
                centreX = Centre.x;
                centreY = Centre.y - SingletonA<MapHiderShower>.instance.transform.position.y;
                minPoint = Centre;
            }

            // finding height of screen (to help with moving camera down so all objects are within the lower portion of the screen, due to the main information being on the top of the screen)
            float screenHeight = (screenWidth * 2) / aspectRatio;
            float screenHeightBottom = centreY - (screenHeight * 0.4f);
            float offset = minPoint.y - screenHeightBottom; // keeping root stuff near the top 
            centreY += offset;

            target2D = -new Vector2(centreX, centreY);
            rotation2D = Quaternion.identity;
            zoom2D = screenWidth * 2;
        }

        public static CameraMode GetMode()
        {
            return instance.mCurrentMode;
        }

        /// <summary>
        /// Only switches between TwoD and ThreeD; in riderCam it does nothing.
        /// </summary>
        public void ToggleMode()
        {
            switch (mCurrentMode)
            {
                case CameraMode.TwoD:
                    Go3D(timeTakenToLerp);
                    break;
                case CameraMode.ThreeD:
                    Go2D(timeTakenToLerp);
                    break;
            }
        }

        public void Go2D()
        {
            Go2D(timeTakenToLerp);
        }

        /// <summary>
        /// Ends any orbit, and when already in 2D without force only reasserts the 2D state.
        /// Otherwise it saves the current view and flags TwoD at once, so drag scaling, orbit
        /// refusal and collision behave as 2D during the move. The orthographic settings,
        /// OrthoBlocker and the Camera2D event are applied only in the completion callback.
        /// </summary>
        public void Go2D(float time, bool force = false)
        {   
            stopOrbit();

            if (mCurrentMode == CameraMode.TwoD && !force)
            {
                OrthoBlocker.SetState(true);
                EventManager.TriggerEvent(GameEvent.Camera2D);
                return;
            }

            UnityEngine.Events.UnityAction transitionComplete = null;
            transitionComplete = delegate {
                OrthoBlocker.SetState(true);
                mCurrentMode = CameraMode.TwoD;
                mCurrentSettings = orthographicSettings; 
                EventManager.TriggerEvent(GameEvent.Camera2D);
                transitionComplete = null;
            };


            if (!inTransition)
            {
                tempSaveSettings();
            }

            mCurrentMode = CameraMode.TwoD;

            // Stops a running transition or wobble so only one coroutine drives the camera.
            StopAllCoroutines();
            StartCoroutine(ChangeFieldOfViewWhilstKeepingSameDistance(Camera.main, orthographicSettings.FieldOfView, rotation2D, target2D, zoom2D, time, transitionComplete));

            EnvironmentManager.SmoothFogOff(time);

        }

        /// <summary>
        /// Mirrors Go2D, except that the blocker, the Camera3D event and the perspective settings
        /// are applied before the transition rather than when it ends.
        /// </summary>
        public void Go3D(float time, bool force = false)
        {
            if (mCurrentMode == CameraMode.ThreeD && !force)
            {
                return;
            }

            OrthoBlocker.SetState(false);
            EventManager.TriggerEvent(GameEvent.Camera3D);

            if (!inTransition)
            {
                tempSaveSettings();
            }

            mCurrentMode = CameraMode.ThreeD;
            mCurrentSettings = perspectiveSettings;

            StopAllCoroutines();
            StartCoroutine(ChangeFieldOfViewWhilstKeepingSameDistance(Camera.main, perspectiveSettings.FieldOfView, rotation3D, target3D, zoom3D, time));
            EnvironmentManager.SmoothFogOn(time);
        }

        /// <summary>
        /// Tweens the transform directly without updating target, rotation or distance. Once the
        /// lock lifts, normalCameraUpdate rebuilds the transform from that state.
        /// </summary>
        public void LoadCameraInformation(float Fov, CameraInformation ci, float time, UnityEngine.Events.UnityAction callback =null)
        {
            StopAllCoroutines();
            StartCoroutine(ChangeCameraPositionAndRotation(ci.rotation, ci.position, Fov, time, callback));
        }

        /// <summary>
        /// Only changes the stored 3D view; the next Go3D moves there.
        /// </summary>
        public void Set3DCameraPositionFarAway()
        {
            target3D = farAway.position;
            zoom3D = farAway.zoomDistance;
            rotation3D = farAway.rotation;
        }

        /// <summary>
        /// Tweens to the far-away pose over the map hider's hide time. mCurrentMode and the stored
        /// views are left unchanged.
        /// </summary>
        public static void GoFarAway()
        {
            SelectionBox.Deselect(true);
            OrthoBlocker.SetState(false);
            EventManager.TriggerEvent(GameEvent.Camera3D);

            SingletonA<CameraController>.instance.StopAllCoroutines();
            SingletonA<CameraController>.instance.StartCoroutine(SingletonA<CameraController>.instance.ChangeCameraPositionAndRotation(SingletonA<CameraController>.instance.farAway.rotation, SingletonA<CameraController>.instance.farAway.position, SingletonA<CameraController>.instance.perspectiveSettings.FieldOfView, SingletonA<MapHiderShower>.instance.timeForHide));
           
            EnvironmentManager.SmoothFogOn(SingletonA<MapHiderShower>.instance.timeForHide);
        }

        /// <summary>
        /// Recomputes the 2D view and tweens the transform to where normalCameraUpdate would place
        /// it: identity rotation, at -target2D minus the distance along z. The callback then writes
        /// the matching rotation, target and distance, so the pose is reproduced when input
        /// resumes. The move uses the show time, while the fog fades over the hide time.
        /// </summary>
        public static void ComeBackIn()
        {
            SingletonA<CameraController>.instance.Reset2DCameraPosition();

            UnityEngine.Events.UnityAction transitionComplete = null;
            transitionComplete = delegate {
                SingletonA<CameraController>.instance.mTargetRotation = SingletonA<CameraController>.instance.rotation2D;
                SingletonA<CameraController>.instance.target.position = SingletonA<CameraController>.instance.target2D;

                SingletonA<CameraController>.instance.mTargetDistance = SingletonA<CameraController>.instance.zoom2D / SingletonA<CameraController>.instance.aspectRatio / (2 * Mathf.Tan(Mathf.PI / 180 * SingletonA<CameraController>.instance.orthographicSettings.FieldOfView / 2));

                SingletonA<CameraController>.instance.resetOrbitXY();
                OrthoBlocker.SetState(true);
                SingletonA<CameraController>.instance.mCurrentMode = CameraMode.TwoD;
                SingletonA<CameraController>.instance.mCurrentSettings = SingletonA<CameraController>.instance.orthographicSettings;
                EventManager.TriggerEvent(GameEvent.Camera2D);
                transitionComplete = null;
            };


            SingletonA<CameraController>.instance.mCurrentMode = CameraMode.TwoD;

            float distance = SingletonA<CameraController>.instance.zoom2D / SingletonA<CameraController>.instance.aspectRatio / (2 * Mathf.Tan(Mathf.PI / 180 * SingletonA<CameraController>.instance.orthographicSettings.FieldOfView / 2));

            Vector3 positionOfCamera = new Vector3(0, 0, -distance) + -SingletonA<CameraController>.instance.target2D;

            SingletonA<CameraController>.instance.StopAllCoroutines();

            SingletonA<CameraController>.instance.StartCoroutine(SingletonA<CameraController>.instance.ChangeCameraPositionAndRotation(Quaternion.identity, positionOfCamera, SingletonA<CameraController>.instance.orthographicSettings.FieldOfView, SingletonA<MapHiderShower>.instance.timeForShow, transitionComplete));

            EnvironmentManager.SmoothFogOff(SingletonA<MapHiderShower>.instance.timeForHide);
        }

        /// <summary>
        /// Eases to the computed level framing with identity rotation, in the current mode's field
        /// of view; it does nothing when there are no up-slope points.
        /// </summary>
        public void CentreCamera()
        {
            CentreInformation ci = getCentreInformation();
            if (ci == null)
            {
                return;
            }
            
            StopAllCoroutines();
            StartCoroutine(ChangeFieldOfViewWhilstKeepingSameDistance(Camera.main, mCurrentSettings.FieldOfView, Quaternion.identity, -ci.position, ci.screenWidth, timeTakenToLerp));

        }

        public void Reset2DCameraPosition()
        {
            CentreInformation ci = getCentreInformation(); 
            if (ci == null)
            {
                Debug.Log("no centre info");
                return;
            }

            target2D = -ci.position;
            zoom2D = ci.screenWidth;
            rotation2D = Quaternion.identity;
        }

        public void Reset3DCameraPosition()
        {
            CentreInformation ci = getCentreInformation();
            if (ci == null)
            {
                return;
            }
            target3D = -ci.position;
            zoom3D = ci.screenWidth;
            rotation3D = Quaternion.identity;
        }

        /// <summary>
        /// Runs on every MapLoaded event: it refreshes both stored views, then moves to the new
        /// framing.
        /// </summary>
        private void resetCameraPositions()
        {
            Reset3DCameraPosition();
            Reset2DCameraPosition();
            CentreCamera();

        }

        /// <summary>
        /// Main transition. Each frame eases t with SmoothStep and interpolates rotation, target,
        /// field of view and world width, then derives the distance that shows that width, so the
        /// visible width changes smoothly as the field of view changes. Time is unscaled, and a
        /// totalTime of zero skips the loop. The end state is applied once more after the loop,
        /// orbit angles are resynced, and the callback runs while both flags are still set.
        /// </summary>
        IEnumerator ChangeFieldOfViewWhilstKeepingSameDistance(Camera cam, float endFoV, Quaternion endRotation, Vector3 endTarget, float endWidth, float totalTime, UnityEngine.Events.UnityAction callback = null)
        {
            CAMERALOCK = true;
            float elapsedTime = 0f;

            inTransition = true;

            // The start width is measured rather than read from a stored value, so the tween
            // begins from what is on screen.
            float startWidth = getScreenWidthWorld();
            float startFOV = Camera.main.fieldOfView;
            Vector3 startTarget = target.position;
            Quaternion startRotation = transform.rotation;

            float t = 0f;

            while (elapsedTime < totalTime)
            {
                t = Mathf.Clamp01(elapsedTime / totalTime);
                t = Mathf.SmoothStep(0.0f, 1.0f, t);

                mTargetRotation = Quaternion.Lerp(startRotation, endRotation, t);
                float width = Mathf.Lerp(startWidth, endWidth, t);
                target.position = Vector3.Lerp(startTarget, endTarget, t);

                cam.fieldOfView = Mathf.Lerp(startFOV, endFoV, t);
                outlineCamera.fieldOfView = cam.fieldOfView;
                mTargetDistance = width / aspectRatio / (2 * Mathf.Tan(Mathf.PI / 180 * cam.fieldOfView / 2));

                normalCameraUpdate(true, true); // call directly for instantaneous update

                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            t = 1.0f;

            mTargetRotation = Quaternion.Lerp(startRotation, endRotation, t);
            float finalWidth = Mathf.Lerp(startWidth, endWidth, t);
            target.position = Vector3.Lerp(startTarget, endTarget, t);
            cam.fieldOfView = Mathf.Lerp(startFOV, endFoV, t);
            outlineCamera.fieldOfView = cam.fieldOfView;
            mTargetDistance = finalWidth / aspectRatio / (2 * Mathf.Tan(Mathf.PI / 180 * cam.fieldOfView / 2));

            normalCameraUpdate(true, true); // call directly for instantaneous update

            resetOrbitXY();

            if (callback != null)
            {
                callback.Invoke();
            }

            inTransition = false;
            CAMERALOCK = false;
        }

        /// <summary>
        /// Tweens the transform itself rather than the controller's state. inputControls returns
        /// early while CAMERALOCK is set, so the per-frame update does not overwrite it. The
        /// previous lock value is restored afterwards rather than cleared.
        /// </summary>
        IEnumerator ChangeCameraPositionAndRotation(Quaternion endRotation, Vector3 endPosition, float endFOV, float totalTime, UnityEngine.Events.UnityAction callback =null)
        {
            bool tempCameraLock = CAMERALOCK;
            CAMERALOCK = true;
            float elapsedTime = 0f;

            inTransition = true;

            float startFOV = Camera.main.fieldOfView;
            Vector3 startPosition = transform.position;
            Quaternion startRotation = transform.rotation;

            float t = 0f;

            while (elapsedTime < totalTime)
            {
                t = Mathf.Clamp01(elapsedTime / totalTime);
                t = Mathf.SmoothStep(0.0f, 1.0f, t);

                transform.rotation = Quaternion.Lerp(startRotation, endRotation, t);
                transform.position = Vector3.Lerp(startPosition, endPosition, t);
                Camera.main.fieldOfView = Mathf.Lerp(startFOV, endFOV, t);
                outlineCamera.fieldOfView = Camera.main.fieldOfView;

                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            t = 1.0f;

            Camera.main.fieldOfView = Mathf.Lerp(startFOV, endFOV, t);
            outlineCamera.fieldOfView = Camera.main.fieldOfView;
            transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
            transform.position = Vector3.Lerp(startPosition, endPosition, t);

            CAMERALOCK = tempCameraLock;

            if (callback != null)
            {
                callback.Invoke();
            }

            inTransition = false;
        }

        /// <summary>
        /// Static and shared by every instance; while set, it blocks inputControls and user zoom.
        /// </summary>
        public static bool CAMERALOCK = false;

        /// <summary>
        /// Listeners are added before the values are set, so each assignment fires its listener and
        /// any value the slider clamps to its range is written back into filmSettings.
        /// </summary>
        void Awake()
        {
            zoomSlider.onValueChanged.AddListener(ZoomSlider);
            panSlider.onValueChanged.AddListener(PanSlider);
            rotateSlider.onValueChanged.AddListener(RotateSlider);
            zoomSlider.value = filmSettings.zoomSpeed;
            panSlider.value = filmSettings.panSpeed;
            rotateSlider.value = filmSettings.rotateSpeed;

        }

        /// <summary>
        /// F1 toggles following cameraBaseTransform, and F10 shows or hides the filming panel.
        /// </summary>
        private void filmingMode()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                followSelection = !followSelection;
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                toggleFilmingPanel();
            }

            filmingOrbit();
            filmingZoom();
            filmingPan();
        }

        private void toggleFilmingPanel()
        {
            filmingPanel.SetActive(!filmingPanel.activeSelf);
        }

        public void PanSlider(float value)
        {
            filmSettings.panSpeed = value;
        }

        public void RotateSlider(float value)
        {
            filmSettings.rotateSpeed = value;
        }

        public void ZoomSlider(float value)
        {
            filmSettings.zoomSpeed = value;
        }

        /// <summary>
        /// Steps the target distance by zoomSpeed for each frame a keypad key is held; the
        /// following normalCameraUpdate's zoom() copies it into mZoomDistance.
        /// </summary>
        void filmingZoom()
        {
            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                mTargetDistance = Mathf.Clamp(mZoomDistance - filmSettings.zoomSpeed, distanceMin, distanceMax);
            }
            if (Input.GetKey(KeyCode.KeypadMinus))
            {
                mTargetDistance = Mathf.Clamp(mZoomDistance + filmSettings.zoomSpeed, distanceMin, distanceMax);
            }
        }

        /// <summary>
        /// Keypad 4 and 6 change yaw, and 8 and 2 change pitch, by rotateSpeed per frame held,
        /// under the same locks as orbit. It does not check the mode, so it also turns the 2D view.
        /// </summary>
        void filmingOrbit()
        {
            if (Input.GetKey(KeyCode.Keypad6))
            {
                orbitX -= filmSettings.rotateSpeed;
            }
            if (Input.GetKey(KeyCode.Keypad4))
            {
                orbitX += filmSettings.rotateSpeed;
            }
            if (Input.GetKey(KeyCode.Keypad8))
            {
                orbitY += filmSettings.rotateSpeed;
            }
            if (Input.GetKey(KeyCode.Keypad2))
            {
                orbitY -= filmSettings.rotateSpeed;
            }

            if (xLock)
            {
                orbitX = ClampAngle(orbitX, xMinLimit, xMaxLimit);
            }
            if (yLock)
            {
                orbitY = ClampAngle(orbitY, yMinLimit, yMaxLimit);
            }

            mTargetRotation = Quaternion.Euler(orbitY, orbitX, 0);
        }

        /// <summary>
        /// Arrow keys move the focus along the camera's own axes by panSpeed per frame; subtracting
        /// is needed because target is stored negated.
        /// </summary>
        void filmingPan()
        {
            if (Input.GetKey(KeyCode.RightArrow))
            {
                target.position -= mRotation * Vector3.right * filmSettings.panSpeed;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                target.position -= mRotation * Vector3.left * filmSettings.panSpeed;
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                target.position -= mRotation * Vector3.up * filmSettings.panSpeed;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                target.position -= mRotation * Vector3.down * filmSettings.panSpeed;
            }
        }
    }
}
