/*
 * Shapes a play surface whose cross-section in X and height follows a smooth curve extruded along
 * Z. SetPoints brackets the caller's points with ground-level end points and calls
 * moveAlongBezier, which splits them into runs at Hard points, fits cubic Bezier control points
 * per run and samples them into mCurvePoints. getVertex and GetHeight read those samples, and
 * getVertex also records the first and last Z rows, which finish turns into flat side meshes. Init
 * rebuilds the curve before base initialisation and clears the recorded rows afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CarriedAway.Utilities;

namespace CarriedAway.Sandbox
{
	public class PlaySurfaceBlock : TerrainBlock
	{
		public static int bezierAccuracy = 50;
		
		int mNumXPoints;

		public override int Nx
		{
			get { return mNumXPoints; }
		}
		
		/// <summary>
		/// Parallel lists: mSlopePointTypes[i] is the type of mSlopePoints[i], so both must have
		/// the same length.
		/// </summary>
		List<Vector2> mSlopePoints = new List<Vector2>();
		List<SlopePointType> mSlopePointTypes = new List<SlopePointType>();
		List<Vector2> mCurvePoints = new List<Vector2>();
		/// <summary>
		/// SetPoints returns this list object itself, so later rebuilds change what callers hold.
		/// </summary>
		List<Vector2> mLinePoints = new List<Vector2>();
		
		/// <summary>
		/// Rows at z == 0 and z == depthPS - 1, gathered by getVertex and consumed by formSides.
		/// </summary>
		List<Vector2> mFrontSidePoints = new List<Vector2>();
		List<Vector2> mBackSidePoints = new List<Vector2>();

		public override void Init()
		{
			moveAlongBezier();
			
			base.Init();
			
			mFrontSidePoints.Clear();
			mBackSidePoints.Clear();
		}
		
		protected override void finish(float zOffset, Transform parent)
		{
			base.finish(zOffset, parent);
			
			// The front face is built with reversed winding and the back face with normal winding,
			// so the two point opposite ways.
			formSides(thisBlockStartZ, false, mFrontSidePoints, parent);
			formSides(thisBlockEndZ, true, mBackSidePoints, parent);
		}
		
		protected override Vector3 getVertex(int x, int z, float pointSpacing, float xOffset, float zOffset, out float realX, out float realZ)
		{
			Vector2 centerPoint = mCurvePoints[x];
			
			getRealXZ(x, z, pointSpacing, xOffset, zOffset, out realX, out realZ);
			
			Vector3 vertex;
			
			// The last column has no next sample to move toward, so it sits on the final curve
			// point with no random offset.
			if (x == (Nx - 1))
			{
				vertex = centerPoint;
			}
			else
			{
				Vector2 nextPoint = mCurvePoints[x + 1];
				
				Vector2 dir = (nextPoint - centerPoint).normalized;
				
				// With xOffset 2.5 and pointSpacing 10 the vertex lies 25% of the way to the next
				// sample.
				vertex = Vector2.Lerp(centerPoint, nextPoint, xOffset / pointSpacing);
			
				// Flattened index with z varying fastest: depthPS 5, x 2, z 3 gives 13.
				int i = x * depthPS + z;
				
				try
				{
					// Only interior rows are offset, along the curve direction, so the first and
					// last rows stay on the curve.
					if (z > 0 && z < (depthPS - 1))
					{
						vertex.x += mRandomOffsets[i].x * dir.x;
						vertex.y += mRandomOffsets[i].x * dir.y;
					}
				}
				catch
				{
					// An out-of-range index is logged and the vertex keeps its unoffset position.
					Debug.LogFormat("Trying {0}, size {1}", i, mRandomOffsets.Count);
				}
			}
			
			
			
			// Border and rough surface are evaluated at the vertex's interpolated and offset X,
			// not at realX.
			vertex.y = applyBorder(vertex.x, realZ, vertex.y);
			vertex.y = applyRoughSurface(vertex.x, realZ, vertex.y);
			
			vertex.z = realZ;	
			
			if (z == 0)
			{
				mFrontSidePoints.Add(vertex);
			}
			
			if (z == (depthPS - 1))
			{
				mBackSidePoints.Add(vertex);
			}
			
			return vertex;
		}

		/// <summary>
		/// Interpolates each segment that spans realX and keeps the lowest result, so the lower
		/// branch wins where the curve overlaps itself. Example: p1 (0, 2), p2 (10, 6), realX 2.5
		/// gives 0.25 * 6 + 0.75 * 2 = 3.
		/// </summary>
		public override float GetHeight(float realX, float realZ)
		{
			int lastIndex = mCurvePoints.Count - 1;
			float height = 100000f;
			
			if (realX >= mCurvePoints[0].x && realX <= mCurvePoints[lastIndex].x)
			{
				for (int i = 0; i < lastIndex; i++)
				{
					Vector2 p1 = mCurvePoints[i];
					Vector2 p2 = mCurvePoints[i + 1];

					if (realX >= p1.x && realX <= p2.x)
					{
						float p2x_amt = (realX - p1.x) / (p2.x - p1.x);
						
						float height2 = p2x_amt * p2.y + (1 - p2x_amt) * p1.y;
						
						if (height2 < height)
						{
							height = height2;
						}
					}
					else if (realX < p1.x && realX >= p2.x)
					{
						// Segments that run right to left are interpolated the same way with their
						// end points swapped.
						float p1x_amt = (realX - p2.x) / (p1.x - p2.x);
					
						float height2 = p1x_amt * p1.y + (1 - p1x_amt) * p2.y;
					
						if (height2 < height)
						{
							height = height2;
						}
					}
				}
			}
			else
			{
				// Outside the curve's X span the base height is zero before border and rough
				// surface are added.
				height = 0f;
			}
			
			height = applyBorder(realX, realZ, height);
			height = applyRoughSurface(realX, realZ, height);
			
			return height;
		}

		
		
		/// <summary>
		/// Closes the row into a polygon by dropping to y = -10 under the last point and then under
		/// the first, triangulates it, and sets every triangle at zPos. The result goes into a
		/// child named Sides that takes the parent's layer, built through MeshFormer in the order
		/// BeginMesh, MakeTri, FormMesh. An empty row creates no object.
		/// </summary>
		void formSides(float zPos, bool backFacing, List<Vector2> sidePoints, Transform parent)
		{
			int pointCount = sidePoints.Count;
			
			if (pointCount == 0) { return; }
			
			List<Vector2> sidePointsTemp = new List<Vector2>(sidePoints);
			
			// Adding the last point's foot before the first point's sends the outline along the
			// top and back along the bottom without crossing itself.
			Vector2 lastPoint = sidePoints[pointCount - 1];
			lastPoint.y = -10;
			sidePointsTemp.Add(lastPoint);
			
			Vector2 firstPoint = sidePoints[0];
			firstPoint.y = -10;
			sidePointsTemp.Add(firstPoint);
			
			Triangulator tria = new Triangulator(sidePointsTemp.ToArray());
			int[] indices = tria.Triangulate();
			
			int i;
			int indicesSize = indices.Length;
			
			MeshFormer.BeginMesh();
			
			for (i = 0; i < indicesSize; i += 3)
			{
				Vector3 a = sidePointsTemp[indices[i]];
				Vector3 b = sidePointsTemp[indices[i + 1]];
				Vector3 c = sidePointsTemp[indices[i + 2]];
				
				a.z = zPos;
				b.z = zPos;
				c.z = zPos;
				
				if (backFacing)
				{
					MeshFormer.MakeTri(a, b, c);
				}
				else
				{
					MeshFormer.MakeTri(a, c, b);
				}
			}
			
			Transform sides = new GameObject("Sides").transform;
			
			sides.SetParent(parent, false);
			
			sides.gameObject.layer = parent.gameObject.layer;
			
			MeshFormer.FormMesh(sides);
		}
		
		/// <summary>
		/// Requires at least two slope points. Runs start and end at Hard points, with Curve points
		/// between them.
		/// </summary>
		void moveAlongBezier()
		{			
			List<List<Vector2>> lists = new List<List<Vector2>>();
			List<Vector2> list = new List<Vector2>();
			
			mCurvePoints.Clear();
			mLinePoints.Clear();
			
			int i;
			int slopePointCount = mSlopePoints.Count;
			
			for (i = 0; i < slopePointCount; i++)
			{
				// A Hard point closes the current run and, through i--, is visited again to open
				// the next one. Types Hard, Curve, Hard, Hard give runs [0,1,2] and [2,3]. The
				// trailing one-point list [3] is never stored, and the final point is added after
				// sampling instead.
				if (mSlopePointTypes[i] == SlopePointType.Curve || (mSlopePointTypes[i] == SlopePointType.Hard && list.Count == 0))
				{
					list.Add(mSlopePoints[i]);
				}
				else
				{
					list.Add(mSlopePoints[i]);
					
					lists.Add(new List<Vector2>(list));
					
					list.Clear();
					
					i--;
				}
			}
			
			int j;
			int listsCount = lists.Count;
			int lineIndex = 0;
			int pointCount = 0;
			
			// Total knots minus the number of runs gives the segment count: runs of 3 and 2 knots
			// give 5 - 2 = 3.
			lists.ForEach(l => l.ForEach(p => pointCount++));
			
			pointCount -= lists.Count;
			
			for (j = 0; j < listsCount; j++)
			{
				List<Vector2> curList = lists[j];
				
				Vector2[] knots = curList.ToArray();
				Vector2[] p1s;
				Vector2[] p2s;
				
				getControlPoints(knots, out p1s, out p2s);
				
				int segmentCount = knots.Length - 1;
				
				for (i = 0; i < segmentCount; i++)
				{
					Vector2 knot0 = curList[i];
					Vector2 p1 = p1s[i];
					Vector2 p2 = p2s[i];
					Vector2 knot1 = curList[i + 1];
	
					float t = 0;
					
					Vector3 point = knot0;
					// Starts far away so the first sample of each segment is always kept.
					Vector3 lastPoint = Vector3.right * 100000000000000f;
				
					// t never reaches 1, so a segment's end knot comes from the next segment's t =
					// 0 sample or, for the last segment, from the point added after the loop.
					for (int k = 0; k < bezierAccuracy; k++)
					{
						t = 1.0f / bezierAccuracy * k;
					
						point = getBezierPoint(knot0, p1, p2, knot1, t);
					
						if (Vector2.Distance(lastPoint, point) < pointSpacing)
						{
							continue;
						}
					
						mCurvePoints.Add(point);
						
						// lineIndex counts segments across all runs, so the first and last
						// segments add nothing to mLinePoints.
						if (lineIndex > 0 && lineIndex < (pointCount - 1))
						{
							mLinePoints.Add(point);
						}
						
						lastPoint = point;
					}
					
					lineIndex++;
				}
			}
			
			// Add the last point
			mCurvePoints.Add(mSlopePoints[mSlopePoints.Count - 1]);
			// After SetPoints this is the last caller-supplied point, because the final slope
			// point is the added ground-level end.
			mLinePoints.Add(mSlopePoints[mSlopePoints.Count - 2]);
			
			mNumXPoints = mCurvePoints.Count;				
		}
		
		/// <summary>
		/// Needs mStartX and mWidth set beforehand, and points and pointTypes of equal length. The
		/// added end points are Hard, so every run is closed.
		/// </summary>
		public List<Vector2> SetPoints(List<Vector2> points, List<SlopePointType> pointTypes)
		{
			mSlopePoints = new List<Vector2>(points);
			mSlopePointTypes = new List<SlopePointType>(pointTypes);
			
			mSlopePoints.Insert(0, new Vector2(mStartX, 0));
			mSlopePoints.Add(new Vector2(mStartX + mWidth, 0));
			
			mSlopePointTypes.Insert(0, SlopePointType.Hard);
			mSlopePointTypes.Add(SlopePointType.Hard);
			
			moveAlongBezier();
			
			return mLinePoints;
		}
		
		/// <summary>
		/// Keeps each transition point whose vertical segment down to y = -100000 crosses the point
		/// polyline fewer than three times, which drops points with more of the polyline below
		/// them. The Nx counts follow the filtered lists.
		/// </summary>
		protected override void generateFrontBackEdgePoints()
		{
			base.generateFrontBackEdgePoints();
			
			List<Vector3> newFrontPoints = new List<Vector3>(frontTransitionPoints);
			frontTransitionPoints.Clear();
			
			int i;
			int pointCount = newFrontPoints.Count;
			
			for (i = 0; i < pointCount; i++)
			{
				Vector3 point1 = newFrontPoints[i];
				Vector3 point2 = new Vector2(point1.x, -100000);
				
				int intersections = 0;
				int j;
				
				for (j = 0; j < pointCount - 1; j++)
				{
					Vector3 edge1 = newFrontPoints[j];
					Vector3 edge2 = newFrontPoints[j + 1];
					
					if (MathUtility.LineSegmentLineSegmentIntersection(point1, point2, edge1, edge2))
					{
						intersections++;
					}
				}
				
				if (intersections < 3)
				{
					frontTransitionPoints.Add(point1);
				}
			}
			
			List<Vector3> newBackPoints = new List<Vector3>(backTransitionPoints);
			backTransitionPoints.Clear();
			
			pointCount = newBackPoints.Count;
			
			for (i = 0; i < pointCount; i++)
			{
				Vector3 point1 = newBackPoints[i];
				Vector3 point2 = new Vector2(point1.x, -100000);
				
				int intersections = 0;
				int j;
				
				for (j = 0; j < pointCount - 1; j++)
				{
					Vector3 edge1 = newBackPoints[j];
					Vector3 edge2 = newBackPoints[j + 1];
					
					if (MathUtility.LineSegmentLineSegmentIntersection(point1, point2, edge1, edge2))
					{
						intersections++;
					}
				}
				
				if (intersections < 3)
				{
					backTransitionPoints.Add(point1);
				}
			}
			
			frontTransitionNx = frontTransitionPoints.Count;
			backTransitionNx = backTransitionPoints.Count;
		}
		
		/// <summary>
		/// Cubic Bernstein form with t clamped to [0, 1]; at t = 0.5 the weights are 1/8, 3/8, 3/8
		/// and 1/8.
		/// </summary>
		Vector3 getBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			t = Mathf.Clamp01(t);
		
			float onemt = 1 - t;
			return onemt * onemt * onemt * p0 +
				   3 * onemt * onemt * t * p1 +
				   3 * onemt * t * t * p2 +
				   t * t * t * p3;
		}
	
		/// <summary>
		/// Finds two inner control points per segment so the joined cubics pass smoothly through
		/// every knot. Throws on null or on fewer than two knots.
		/// </summary>
		void getControlPoints(Vector2[] knots, out Vector2[] p1s, out Vector2[] p2s)
		{
			if (knots == null)
			{
				throw new Exception("knots null");
			}
		
			int segmentCount = knots.Length - 1;
			
			if (segmentCount < 1)
			{
				throw new Exception("At least two knot points required");
			}
			
			// One segment becomes a straight line: knots (0, 0) and (3, 3) give p1 (1, 1) and p2
			// (2, 2).
			if (segmentCount == 1)
			{
				p1s = new Vector2[1];
				
				p1s[0].x = (2.0f * knots[0].x + knots[1].x) / 3.0f;
				p1s[0].y = (2.0f * knots[0].y + knots[1].y) / 3.0f;
				
				p2s = new Vector2[1];
				
				p2s[0].x = 2.0f * p1s[0].x - knots[0].x;
				p2s[0].y = 2.0f * p1s[0].y - knots[0].y;
				
				return;
			}
			
			// Each axis is solved separately with the same system, whose end rows hold the curve's
			// end conditions.
			float[] rhs = new float[segmentCount];
			int i;
			
			for (i = 1; i < segmentCount - 1; i++)
			{
				rhs[i] = 4.0f * knots[i].x + 2.0f * knots[i + 1].x;
			}
			
			rhs[0] = knots[0].x + 2.0f * knots[1].x;
			rhs[segmentCount - 1] = (8.0f * knots[segmentCount - 1].x + knots[segmentCount].x) / 2.0f;
			
			float[] xs = getFirstControlPoints(rhs);
			
			for (i = 1; i < segmentCount - 1; i++)
			{
				rhs[i] = 4.0f * knots[i].y + 2.0f * knots[i + 1].y;
			}
			
			rhs[0] = knots[0].y + 2.0f * knots[1].y;
			rhs[segmentCount - 1] = (8.0f * knots[segmentCount - 1].y + knots[segmentCount].y) / 2.0f;
			
			float[] ys = getFirstControlPoints(rhs);

			p1s = new Vector2[segmentCount];
			p2s = new Vector2[segmentCount];
			
			for (i = 0; i < segmentCount; i++)
			{
				p1s[i] = new Vector2(xs[i], ys[i]);
				
				if (i < (segmentCount - 1))
				{
					// Mirrors the next first control point through the shared knot, which matches
					// the tangents there.
					p2s[i] = new Vector2(2 * knots[i + 1].x - xs[i + 1], 2 * knots[i + 1].y - ys[i + 1]);
				}
				else
				{
					// The last second control point is the midpoint of the end knot and the last
					// first control point.
					p2s[i] = new Vector2((knots[segmentCount].x + xs[segmentCount - 1]) / 2, (knots[segmentCount].y + ys[segmentCount - 1]) / 2);
				}
			}
		}

		/// <summary>
		/// Solves a tridiagonal system with ones off the diagonal and a diagonal of 2, then 4,
		/// ending in 3.5. A forward sweep stores each 1/b in tmp, and back substitution then
		/// corrects x from the end.
		/// </summary>
		float[] getFirstControlPoints(float[] rhs)
		{
		    int n = rhs.Length;
		    float[] x = new float[n]; 
		    float[] tmp = new float[n];
		    float b = 2.0f;
		    
		    x[0] = rhs[0] / b;
		    
		    for (int i = 1; i < n; i++)
		    {
		        tmp[i] = 1 / b;
		        
		        b = (i < n - 1 ? 4.0f : 3.5f) - tmp[i];
		        
		        x[i] = (rhs[i] - x[i - 1]) / b;
		    }
		    
		    for (int i = 1; i < n; i++)
		    {
		        x[n - i - 1] -= tmp[n - i] * x[n - i];
		    }
		   
		    return x;
		}
	}
}
