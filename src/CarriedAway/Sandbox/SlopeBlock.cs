/*
 * Edits a terrain slope drawn from a fixed start to a fixed end through user points, each typed
 * Hard or Curve. The points are split into runs between Hard points, each run is fitted with a
 * smooth cubic Bezier spline, and the spline is sampled. The samples are used to pick the line
 * under the cursor and to show self-crossing in the error colour, while the visible line comes
 * from the terrain block's SetPoints. While subscribed, inputEvents drags a grabbed point or
 * inserts one where the bare line is pressed. SlopeLinePoint markers call back into
 * InitMovePointAt, RemovePointAt and TogglePointAt.
 */
using System.Collections.Generic;
using UnityEngine;
using CarriedAway;
using CarriedAway.InputControls;
using CarriedAway.Sandbox;
using UnityEngine.Assertions;
using CarriedAway.Utilities;
using Facepunch.Steamworks;

namespace CarriedAway.Sandbox
{
    [RequireComponent(typeof(LineRenderer))]
    public class SlopeBlock : MonoBehaviour
    {
        [HideInInspector]
        public bool blockSFX;
        [Header("Line Editing")]
        public float pointGrabDistance = 5f;
        public Color normalLineColour;
        public Color errorLineColour;
        public Color newPointColour;
        public Color existingPointColour;
        public SlopeLinePoint lineCurvePointTemplate;

        [Header("Events")]
        public UnityEngine.Events.UnityEvent moveEvent;
        public UnityEngine.Events.UnityEvent finishMoveEvent;

        public float lineWidth = 0.3f;
        public float highlightLineWidth = 0.6f;

        private Vector2 mStart;
        private Vector2 mEnd;
        /// <summary>
        /// Setting either end regenerates the samples and fires moveEvent through pointsUpdated;
        /// start and end are treated as Hard and are never part of slopePoints.
        /// </summary>
        public Vector2 start
        {
            get
            {
                return this.mStart;
            }
            set
            {
                this.mStart = value;
                this.pointsUpdated();
            }
        }

        public Vector2 end
        {
            get
            {
                return this.mEnd;
            }
            set
            {
                this.mEnd = value;
                this.pointsUpdated();
            }
        }

        /// <summary>
        /// Vertical range a dragged point is clamped to; horizontally it is clamped between start.x
        /// and end.x instead.
        /// </summary>
        public float maxHeight { get; set; }
        public float minHeight { get; set; }

        /// <summary>
        /// Depth stamped on every sample, drawn point and marker; Redraw sets it from the terrain
        /// block's mid Z, and screen-to-world conversions pass its negative.
        /// </summary>
        public float zPosition;

        private LineRenderer mLineRenderer;
        /// <summary>
        /// Where the dragged point was when the drag began, restored if RemovePointAt is called
        /// mid-drag.
        /// </summary>
        private Vector2 mBeganMovingAt;
        private bool mEdgeFound;
        private Vector2 mNearestEdgePoint;
        /// <summary>
        /// Offset from the cursor to the grabbed point on screen, kept so the point does not jump
        /// onto the cursor when picked up.
        /// </summary>
        private Vector2 mMovingPointScreenOffset;
        /// <summary>
        /// -1 when nothing is being dragged; otherwise an index into slopePoints.
        /// </summary>
        private int mMovingPointIndex = -1;
        private bool mAdjustmentMove;
        private bool mDrawing;
        private Transform mLinePointParent;
        private List<SlopeLinePoint> mLinePoints = new List<SlopeLinePoint>();

        private Color mCurrentLineColour;

        private void Awake()
        {
            // All markers are parented under this child so that clearLinePoints can remove them by
            // walking its children.
            this.mLineRenderer = base.GetComponent<LineRenderer>();
            this.mLinePointParent = new GameObject("Line Points").transform;
            this.mLinePointParent.SetParent(this.transform, false);
        }

        public void EnableEdit()
        {
            // mIsActive lets OnEnable resubscribe after the object is re-enabled; OnDisable always
            // unsubscribes but leaves the flag as it is.
            this.mIsActive = true;
            InputManager.Subscribe(this.inputEvents, ActionPriority.Medium);
            this.showDrawings();
        }

        public void DisableEdit()
        {
            this.mIsActive = false;
            InputManager.UnSubscribe(this.inputEvents, ActionPriority.Medium);
            this.hideDrawings();
        }

        bool mIsActive;
        private void OnEnable()
        {
            if (this.mIsActive)
            {
                InputManager.Subscribe(this.inputEvents, ActionPriority.Medium);
            }
        }

        private void OnDisable()
        {
            InputManager.UnSubscribe(this.inputEvents, ActionPriority.Medium);
        }

        private void showDrawings()
        {
            this.mDrawing = true;
            this.mLineRenderer.enabled = true;
            this.drawLinePoints();
        }

        private void hideDrawings()
        {
            this.mDrawing = false;
            this.mLineRenderer.enabled = false;
            this.clearLinePoints();
        }

        public void Save(ref List<global::Vector2S> points, ref List<SlopePointType> pointTypes)
        {
            // ConvertAll and the list constructor produce fresh lists, so later edits here do not
            // reach the saved data.
            points = this.slopePoints.ConvertAll((Vector2 e) => (global::Vector2S)e);      
            pointTypes = new List<SlopePointType>(this.slopePointTypes);
        }

        public void Load(ref List<global::Vector2S> points, ref List<SlopePointType> pointTypes)
        {
            // Replaces the contents in place without regenerating samples, firing moveEvent or
            // redrawing; call Redraw afterwards.
            this.slopePoints.Clear();
            this.slopePointTypes.Clear();
            this.slopePoints.AddRange(points.ConvertAll(e => (Vector2)e));
            this.slopePointTypes.AddRange(pointTypes);
        }

        /// <summary>
        /// User points between start and end, in order. slopePointTypes holds each point's type at
        /// the same index, and drawLinePoints reads both lists by one index, so every insert or
        /// removal must touch both.
        /// </summary>
        public List<Vector2> slopePoints = new List<Vector2>();

        public List<SlopePointType> slopePointTypes = new List<SlopePointType>();

        public void Redraw(PlaySurfaceBlock terrainBlock)
        {
            this.Redraw(terrainBlock, this.slopePoints, this.slopePointTypes);
        }

        public void Redraw(PlaySurfaceBlock terrainBlock, List<Vector2> slopePoints, List<SlopePointType> slopePointTypes)
        {
            // zPosition is set first because generateCurvePoints stamps it on every sample, and
            // the lists are copied so the caller's lists are not shared. Unlike pointsUpdated this
            // never fires moveEvent.
            this.zPosition = terrainBlock.thisBlockMidZ;
            this.slopePoints = new List<Vector2>(slopePoints);
            this.slopePointTypes = new List<SlopePointType>(slopePointTypes);

            this.generateCurvePoints();
            var finalPoints = terrainBlock.SetPoints(this.mAllPoints, this.mAllPointTypes).ConvertAll(e => 
            {
                var v3 = (Vector3)e;
                v3.z = this.zPosition;
                return v3;
            });
            this.mLineRenderer.positionCount = finalPoints.Count;
            this.mLineRenderer.SetPositions(finalPoints.ToArray());
            // generateCurvePoints has already chosen mCurrentLineColour, so the colours reflect
            // the overlap check just run.
            this.mLineRenderer.startColor = this.mCurrentLineColour;
            this.mLineRenderer.endColor = this.mCurrentLineColour;
            this.drawLinePoints();
        }

        private void generateCurvePoints()
        {
            // Builds start, the user points, then end, with start and end typed Hard.
            this.mAllPoints.Clear();
            this.mAllPointTypes.Clear();
            this.mAllPoints.Add(this.start);
            this.mAllPoints.AddRange(this.slopePoints);
            this.mAllPoints.Add(this.end);
            this.mAllPointTypes.Add(SlopePointType.Hard);
            this.mAllPointTypes.AddRange(this.slopePointTypes);
            this.mAllPointTypes.Add(SlopePointType.Hard);
            var curves = new List<List<Vector2>>();
            var curveSet = new List<Vector2>();
            for (int i = 0, n = this.mAllPoints.Count; i < n; i++)
            {

                // A Curve point, or a Hard point opening an empty run, joins the current run.
                if (this.mAllPointTypes[i] == SlopePointType.Curve || (this.mAllPointTypes[i] == SlopePointType.Hard && curveSet.Count == 0))
                {
                    curveSet.Add(this.mAllPoints[i]);
                }

                else
                {
                    // A Hard point on a non-empty run closes the run, and i-- revisits it so it
                    // also opens the next one. Example: types Hard, Curve, Hard, Hard give runs
                    // [0,1,2] and [2,3]. The end point is revisited into a fresh run that is never
                    // added, so every kept run holds at least two points and getControlPoints
                    // never throws here.
                    curveSet.Add(this.mAllPoints[i]);
                    curves.Add(new List<Vector2>(curveSet));
                    curveSet.Clear();
                    i--;
                }
            }
            this.mCurvePoints.Clear();
            this.mCurvePointIndices.Clear();
            // Counts segments across all runs; because neighbouring runs share their Hard point,
            // segment k always joins mAllPoints[k] to mAllPoints[k+1], which the insertion in
            // inputEvents relies on.
            int curvePointIndex = 0;
            for (int n = curves.Count, i = 0; i < n; i++)
            {
                var curve = curves[i];
                var knots = curve.ToArray();
                Vector2[] p1s;
                Vector2[] p2s;
                this.getControlPoints(knots, out p1s, out p2s);
                for (int j = 0, q = knots.Length - 1; j < q; j++)
                {
                    Vector2 p0 = curve[j];
                    Vector2 p1 = p1s[j];
                    Vector2 p2 = p2s[j];
                    Vector2 p3 = curve[j + 1];
                    var divisions = 50; //Detail value
                    float t = 0; //Percentage
                    var point = Vector3.zero;
                    // Each segment gives 50 samples at t = 0, 0.02 up to 0.98; t = 1 is skipped
                    // because it equals the next segment's start, and the line's end is added once
                    // after all runs.
                    for (float time = 0; time < divisions; time++)
                    {
                        t = 1f / divisions * time;
                        point = this.getBezierPoint(p0, p1, p2, p3, t);
                        point.z = this.zPosition;
                        this.mCurvePoints.Add(point);
                        this.mCurvePointIndices.Add(curvePointIndex);
                    }
                    curvePointIndex++;
                }
            }
            this.mCurvePoints.Add(this.end);
            // The end sample is tagged one past the last segment; inputEvents stops its search
            // before it, so the end can never be grabbed for insertion.
            this.mCurvePointIndices.Add(curvePointIndex);

            // The crossing test runs on the sampled spline, not on the line returned by SetPoints.
            if (this.checkPointsForOverlap(this.mCurvePoints.ConvertAll(e => (Vector2)e)))
            {
                this.mCurrentLineColour = this.errorLineColour;
            }

            else
            {
                this.mCurrentLineColour = this.normalLineColour;
            }
        }

        private List<Vector2> mAllPoints = new List<Vector2>();
        private List<SlopePointType> mAllPointTypes = new List<SlopePointType>();
        /// <summary>
        /// Rebuilt on each generateCurvePoints; mCurvePointIndices holds, for each sample in
        /// mCurvePoints, the segment it belongs to.
        /// </summary>
        private List<Vector3> mCurvePoints = new List<Vector3>();
        private List<int> mCurvePointIndices = new List<int>();

        /// <summary>
        /// Leaves only start and end, which form one straight segment once the samples are
        /// regenerated.
        /// </summary>
        public void Clear()
        {
            this.slopePoints.Clear();
            this.slopePointTypes.Clear();
        }

        /// <summary>
        /// The drag sound replays only after the point has moved more than one unit from here, a
        /// squared distance above 1.
        /// </summary>
        private Vector2 mLastSFXPosition;

        private void inputEvents()
        {
            // When the map editor reports that this mode cannot act, the line and markers are
            // hidden once and nothing else happens.
            if (!MapEditor.CanIDoStuff(TerrainEditMode.instance))
            {
                if (this.mDrawing)
                {
                    this.hideDrawings();
                }
                return;
            }
            if (!this.mDrawing)
            {
                this.showDrawings();
            }
            this.mDrawing = true;
            var screenPos = (Vector2)InputManager.screenPosition;
            var worldPos = InputManager.ScreenToWorld(screenPos, -this.zPosition, false);
            if (this.mMovingPointIndex != -1)
            {
                // The stored offset keeps the point where it was grabbed relative to the cursor.
                // The result is clamped, so with start.x 0 and end.x 10 a drag to x 12 holds the
                // point at x 10.
                var pointScreenPos = screenPos + this.mMovingPointScreenOffset;
                var pointWorldPos = InputManager.ScreenToWorld(pointScreenPos, -this.zPosition, false);
                var clampedX = Mathf.Clamp(pointWorldPos.x, this.start.x, this.end.x);
                var clampedY = Mathf.Clamp(pointWorldPos.y, this.minHeight, this.maxHeight);
                var clampedPoint = (Vector2)new Vector3(clampedX, clampedY);
                this.slopePoints[this.mMovingPointIndex] = clampedPoint;
                if (Vector2.SqrMagnitude(clampedPoint - this.mLastSFXPosition) > 1f)
                {
                    this.playTerrainMoveSFX();
                    this.mLastSFXPosition = clampedPoint;
                }
                // Releasing ends the drag, but this frame's position is still applied and
                // pointsUpdated still runs.
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, false, true)) { this.mMovingPointIndex = -1; }
                this.pointsUpdated();
                return;
            }

            // Finds the sample nearest the cursor on screen within pointGrabDistance. The end
            // sample is excluded, and edgePointIndex takes the segment of the sample that wins.
            var pointCount = this.mCurvePoints.Count;
            this.mEdgeFound = false;
            var smallestDistance = float.PositiveInfinity;
            int edgePointIndex = -1;

            for (int i = 0; i < pointCount-1; i++)
            {
                var point = this.mCurvePoints[i];
                point.z = this.zPosition;
                var screenPoint = (Vector2)(Camera.main.WorldToScreenPoint(point));
                var distance = Vector2.Distance(screenPos, screenPoint);
                if (distance < this.pointGrabDistance)
                {
                    if (distance < smallestDistance)
                    {
                        this.mEdgeFound = true;
                        this.mNearestEdgePoint = this.mCurvePoints[i];
                        edgePointIndex = this.mCurvePointIndices[i];
                        smallestDistance = distance;
                    }
                }
            }
            if (this.mEdgeFound)
            {
                // While the line is hovered this mode holds the editor lock and widens the line;
                // otherwise it releases the lock and restores the width.
                MapEditor.StealLock(TerrainEditMode.instance);
                this.mLineRenderer.widthMultiplier = this.highlightLineWidth;
                var pointFound = false;
                smallestDistance = float.PositiveInfinity;
                var pointIndex = 0;
                // A press is ignored here when a user point lies within pointGrabDistance, so a
                // new point is never inserted on top of an existing one.
                pointCount = this.slopePoints.Count;
                for (int i = 0; i < pointCount; i++)
                {
                    var point = (Vector3)this.slopePoints[i];
                    point.z = this.zPosition;
                    var screenPoint = (Vector2)(Camera.main.WorldToScreenPoint(point));
                    var distance = Vector2.Distance(screenPos, screenPoint);
                    if (distance < this.pointGrabDistance)
                    {
                        if (distance < smallestDistance)
                        {
                            pointFound = true;
                            smallestDistance = distance;
                            pointIndex = i;
                        }
                    }
                }
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, false, false) && !pointFound)
                {
                    // Segment k runs from mAllPoints[k], which is slopePoints[k-1], to
                    // slopePoints[k], so inserting at k places the new Hard point between them.
                    // Example: with no user points the only segment is 0 and the point becomes
                    // slopePoints[0]. The undo point is taken before the insert, and the press is
                    // consumed with UseControl.
                    UndoManager.AddUndoPoint();
                    var nextPointIndex = edgePointIndex;
                    this.slopePoints.Insert(nextPointIndex, this.mNearestEdgePoint);
                    this.slopePointTypes.Insert(nextPointIndex, SlopePointType.Hard);
                    this.beginMovingPointAt(nextPointIndex);
                    this.pointsUpdated();
                    InputManager.UseControl(InputControl.DrawAndBuild);
                }
            }
            else
            {
                this.mLineRenderer.widthMultiplier = this.lineWidth;
                MapEditor.UnLockMe(TerrainEditMode.instance);
            }
        }

        public void InitMovePointAt(int index)
        {
            // The undo point is taken before the drag, so undoing returns the point to where it
            // was picked up.
            UndoManager.AddUndoPoint();
            this.beginMovingPointAt(index);
        }

        public void RemovePointAt(int index)
        {
            // During a drag this cancels instead: the dragged point returns to where it started,
            // whatever index was passed, and nothing is removed or recorded for undo.
            if (this.mMovingPointIndex != -1)
            {
                this.slopePoints[this.mMovingPointIndex] = this.mBeganMovingAt;
                this.mMovingPointIndex = -1;
                this.pointsUpdated();
                return;
            }
            UndoManager.AddUndoPoint();
            this.slopePoints.RemoveAt(index);
            this.slopePointTypes.RemoveAt(index);
            this.pointsUpdated();
            this.playTerrainMoveSFX();
        }

        public void TogglePointAt(int index)
        {
            UndoManager.AddUndoPoint();
            // Curve becomes Hard; any other type becomes Curve.
            this.slopePointTypes[index] = this.slopePointTypes[index] == SlopePointType.Curve ? SlopePointType.Hard : SlopePointType.Curve;
            this.pointsUpdated();
            this.playTerrainMoveSFX();
        }

        private void beginMovingPointAt(int index)
        {
            this.mMovingPointIndex = index;
            // Passing -1 only clears the drag.
            if (this.mMovingPointIndex == -1) { return; }
            this.mBeganMovingAt = this.slopePoints[this.mMovingPointIndex];
            // The point is projected at zPosition depth so the offset is measured in the same
            // screen space as the cursor.
            var pointScreenPos = (Vector2)Camera.main.WorldToScreenPoint((Vector3)this.slopePoints[this.mMovingPointIndex] + Vector3.forward * this.zPosition);
            this.mMovingPointScreenOffset = pointScreenPos - (Vector2)InputManager.screenPosition;
        }

        private void playTerrainMoveSFX()
        {
            if (this.blockSFX) { return; }
            AkSoundEngine.PostEvent("Play_edit_terrain", this.gameObject);
        }

        /// <summary>
        /// Tests every pair of non-adjacent segments of the polyline; adjacent ones share an
        /// endpoint and are skipped by starting j at i+2. With fewer than four points no pair
        /// exists and the result is false.
        /// </summary>
        private bool checkPointsForOverlap(List<Vector2> points)
        {
            var pointCount = points.Count - 1;
            for (var i = 0; i < pointCount; i++)
            {
                var p0 = points[i];
                var p1 = points[i + 1];
                for (var j = i + 2; j < pointCount; j++)
                {
                    var p2 = points[j];
                    var p3 = points[j + 1];
                    if (MathUtility.LineSegmentLineSegmentIntersection(p0, p1, p2, p3)) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Regenerates samples and colour and notifies moveEvent listeners; it neither redraws the
        /// line nor rebuilds the markers.
        /// </summary>
        private void pointsUpdated()
        {
            this.generateCurvePoints();
            if (this.moveEvent != null) { this.moveEvent.Invoke(); }
        }

        /// <summary>
        /// One marker per user point, but not for start or end, placed in local space at zPosition
        /// and given its index and type. While hidden, old markers are still cleared but none are
        /// spawned.
        /// </summary>
        private void drawLinePoints()
        {
            this.clearLinePoints();
            if (!this.mDrawing) { return; }
            for (int i = 0, n = this.slopePoints.Count; i<n; i++)
            {
                var point = (Vector3)this.slopePoints[i];
                var pointObject = GameObject.Instantiate(this.lineCurvePointTemplate, this.mLinePointParent, false);
                var localPos = point;
                localPos.z = this.zPosition;
                pointObject.transform.localPosition = localPos;
                pointObject.slopeBlock = this;
                pointObject.index = i;
                pointObject.SetType(this.slopePointTypes[i]);
                mLinePoints.Add(pointObject);
            }
        }

        private void clearLinePoints()
        {
            // Object.Destroy is deferred to the end of the frame, so old markers remain as
            // children until then.
            foreach (Transform child in this.mLinePointParent)
            { Object.Destroy(child.gameObject); }
            this.mLinePoints.Clear();
        }

        private Vector3 getBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t )
        {
            // Cubic Bezier in Bernstein form. Example: t = 0.5 gives (p0 + 3p1 + 3p2 + p3) / 8.
            t = Mathf.Clamp01(t);
            float oneMinusT = 1f - t;
            Vector3 output = oneMinusT * oneMinusT * oneMinusT * p0 + 3f * oneMinusT * oneMinusT * t * p1 + 3f * oneMinusT * t * t * p2 + t * t * t * p3;
            return output;
        }

        /// <summary>
        /// Gives two control points per segment so the joined cubics pass through every knot
        /// smoothly. The first control points come from a tridiagonal system solved separately for
        /// x and y; each second control point mirrors the next first one about their shared knot,
        /// and the last lies halfway between the final knot and the last first control point.
        /// </summary>
        private void getControlPoints(Vector2[] knots, out Vector2[] p1s, out Vector2[] p2s)
        {
            if (knots == null) { throw new System.Exception("knots null"); }
            int n = knots.Length - 1;
            if (n < 1) { throw new System.Exception("At least two knot points required"); }

            // Example: knots (0,0) and (3,0) give controls (1,0) and (2,0), a third of the way
            // from each end.
            if (n == 1)
            {
                // Special case: Bezier curve should be a straight line.
                p1s = new Vector2[1];
                // 3P1 = 2P0 + P3
                p1s[0].x = (2 * knots[0].x + knots[1].x) / 3f;
                p1s[0].y = (2 * knots[0].y + knots[1].y) / 3f;

                p2s = new Vector2[1];
                // P2 = 2P1 – P0
                p2s[0].x = 2 * p1s[0].x - knots[0].x;
                p2s[0].y = 2 * p1s[0].y - knots[0].y;
                return;
            }

            // Calculate first Bezier control points
            // Right hand side vector
            float[] rhs = new float[n];

            // Set right hand side x values
            for (int i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].x + 2 * knots[i + 1].x;
            // The end rows differ from the middle rows because the ends have a neighbour on one
            // side only; the last row is halved, which matches the 3.5 diagonal in
            // getFirstControlPoints.
            rhs[0] = knots[0].x + 2 * knots[1].x;
            rhs[n - 1] = (8 * knots[n - 1].x + knots[n].x) / 2f;
            // Get first control points x-values
            float[] x = this.getFirstControlPoints(rhs);

            // Set right hand side y values
            for (int i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].y + 2 * knots[i + 1].y;
            rhs[0] = knots[0].y + 2 * knots[1].y;
            rhs[n - 1] = (8 * knots[n - 1].y + knots[n].y) / 2f;
            // Get first control points y-values
            float[] y = this.getFirstControlPoints(rhs);

            // Fill output arrays.
            p1s = new Vector2[n];
            p2s = new Vector2[n];
            // Example: knots with x 0, 1, 2 give first controls 1/3 and 4/3 and second controls
            // 2/3 and 5/3, so evenly spaced collinear knots yield evenly spaced controls.
            for (int i = 0; i < n; ++i)
            {
                // First control point
                p1s[i] = new Vector2(x[i], y[i]);
                // Second control point
                if (i < n - 1)
                    p2s[i] = new Vector2(2 * knots[i + 1].x - x[i + 1], 2 * knots[i + 1].y - y[i + 1]);
                else
                    p2s[i] = new Vector2((knots[n].x + x[n - 1]) / 2, (knots[n].y + y[n - 1]) / 2);
            }
        }

        /// <summary>
        /// Thomas algorithm for a tridiagonal system with 1 off the diagonal and a diagonal of 2,
        /// then 4s, then 3.5; tmp keeps each elimination factor for back-substitution. Example: rhs
        /// 2 and 5 give x0 = 1, then b = 3 and x1 = 4/3, and back-substitution makes x0 = 1/3.
        /// </summary>
        private float[] getFirstControlPoints(float[] rhs)
        {
            int n = rhs.Length;
            float[] x = new float[n]; // Solution vector.
            float[] tmp = new float[n]; // Temp workspace.

            float b = 2;
            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++) // Decomposition and forward substitution.
            {
                tmp[i] = 1 / b;
                b = (i < n - 1 ? 4.0f : 3.5f) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.

            return x;
        }
    }
}
