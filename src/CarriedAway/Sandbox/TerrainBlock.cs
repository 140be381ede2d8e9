/*
 * Base for one depth section of terrain. Subclass getVertex turns each point of an Nx by depthPS
 * grid into a vertex, which Generate feeds to MeshFormer; it can then add a 2D polygon collider
 * along one z slice. PlayTerrainBlock drives it in order: SetVars fixes width, depth and start
 * positions; SetPrevNextBlocks and Init link neighbours and cache the first and last vertex rows
 * for transition blocks to blend between; Generate builds the mesh and returns its end z. Border
 * tenting, Perlin roughness and seeded random offsets are helpers for subclass vertex code.
 */
using CarriedAway.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
	public abstract class TerrainBlock : ScriptableObject
	{
		/// <summary>
		/// Read by PlayTerrainBlock.SetVars, which places the whole row so this block's middle
		/// lands at z equal to the offset.
		/// </summary>
		public bool centreThisBlock = false;
		public float centreThisBlockOffset = 0;
		/// <summary>
		/// World distance between grid points. The 0.1 minimum keeps the divisions by it finite.
		/// </summary>
		[Range(.1f, 100)]
		public float pointSpacing;

		[Header("Surface Distortion")]
		[Range(0f, 3f)]
		public float parallelDistortion;
		/// <summary>
		/// Scales and heights used by applyRoughSurface.
		/// </summary>
		public float perpendicularDistortionDensity;
		public float perpendicularDistortionMaxHeight;

		[Header("Depth")]
		public float depth;
		public bool addAdditionalDepthOnWidth = false;
		public float depthToWidthRatio;

		[Header("Collider Settings")]
		public bool add2DCollider = false;
		public string layer2DCollider;
		public float collider2DCentreOffset = 0;

		/// <summary>
		/// Set by SetVars; mWidth and mDepth include any border and extra depth.
		/// </summary>
		protected float mWidth;
		protected float mDepth;
		protected float mStartX;
		protected float mStartZ;

		protected float mBorderSize;
		protected float mTentBottomY;
		protected AnimationCurve mTentRolloffCurve;

		protected float mCurrentZ = 0;
		/// <summary>
		/// Summed depth of all enabled blocks; applyBorder uses it to find the far z border.
		/// </summary>
		protected float mTotalDepth = 0;
		/// <summary>
		/// Depth of the enabled blocks before this one; it is added to mStartZ when the edge rows
		/// are cached.
		/// </summary>
		protected float mThisBlockZ = 0;
		protected TerrainBlock mPrevBlock;
		protected TerrainBlock mNextBlock;

		/// <summary>
		/// Not serialized, so each load starts enabled and toggles are not saved with the asset.
		/// </summary>
		[NonSerialized]
		private bool mEnabled = true;

		/// <summary>
		/// Indexed as x * depthPS + z, with x.y holding the z offset.
		/// </summary>
		protected List<Vector2> mRandomOffsets = new List<Vector2>();

		/// <summary>
		/// Written by Generate; ContainsPoint and the collider placement read them.
		/// </summary>
		[HideInInspector]
		public float thisBlockStartZ = 0;
		[HideInInspector]
		public float thisBlockEndZ = 0;
		[HideInInspector]
		public float thisBlockMidZ { get { return (thisBlockStartZ + thisBlockEndZ) / 2; } }

		#region Getters

		/// <summary>
		/// Example: mWidth 30 with spacing 2 gives 15 points.
		/// </summary>
		public int widthPS { get { return (int)(mWidth / pointSpacing); } }
		public int depthPS { get { return (int)(mDepth / pointSpacing); } }

		/// <summary>
		/// Grid column count; transition blocks override it from their neighbours' edge rows.
		/// </summary>
		public virtual int Nx { get { return widthPS; } }

		private List<Vector3> mFrontTransitionPoints = new List<Vector3>();
		private List<Vector3> mBackTransitionPoints = new List<Vector3>();
		public int frontTransitionNx { get; set; }
		public int backTransitionNx { get; set; }
		public List<Vector3> frontTransitionPoints { get { return mFrontTransitionPoints; } }
		public List<Vector3> backTransitionPoints { get { return mBackTransitionPoints; } }

		public Vector3 GetFrontTransitionPoint(int index)
		{
			// Clamps to the first or last cached point. Example: with 5 points, -1 returns [0] and
			// 7 returns [4].
			if (index < 0)
			{
				return mFrontTransitionPoints[0];
			}
			if (index >= frontTransitionNx)
			{
				return mFrontTransitionPoints[frontTransitionNx - 1];
			}
			return mFrontTransitionPoints[index];
		}

		public Vector3 GetBackTransitionPoint(int index)
		{
			if (index < 0)
			{
				return mBackTransitionPoints[0];
			}
			if (index >= backTransitionNx)
			{
				return mBackTransitionPoints[backTransitionNx - 1];
			}
			return mBackTransitionPoints[index];
		}

		public bool enabled
		{
			get
			{
				return mEnabled;
			}
			set
			{
				mEnabled = value;
			}
		}

		/// <summary>
		/// minY and maxY hold meaningful values only after Generate has run.
		/// </summary>
		public float minX { get { return mStartX; } }
		public float maxX { get { return mStartX + mWidth; } }
		public float minZ { get { return thisBlockStartZ; } }
		public float maxZ { get { return thisBlockEndZ; } }

		protected float mMinY = 0;
		protected float mMaxY = 0;
		public float minY { get { return mMinY; } }
		public float maxY { get { return mMaxY; } }

		#endregion Getters

		#region Height

		protected Vector3 getVertex(int x, int z, float pointSpacing, float xOffset, float zOffset)
		{
			// Overload for callers that need only the vertex.
			return getVertex(x, z, pointSpacing, xOffset, zOffset, out _, out _);
		}

		public abstract float GetHeight(float x, float z);

		protected abstract Vector3 getVertex(int x, int z, float pointSpacing, float xOffset, float zOffset, out float realX, out float realZ);

		public void SetPrevNextBlocks(TerrainBlock prevBlock, TerrainBlock nextBlock)
		{
			mPrevBlock = prevBlock;
			mNextBlock = nextBlock;
		}

		#endregion Height

		public virtual void SetVars(float width, float startX, float startZ, float borderSize, float tentBottomY,
			AnimationCurve tentRolloffCurve, float totalDepth, int zBorderDirection, float thisBlockZ)
		{
			// Example: width 20 with border 5 gives mWidth 30 starting 5 left of startX.
			mWidth = width + borderSize * 2;
			mStartX = startX - borderSize;
			mBorderSize = borderSize;

			mTentBottomY = tentBottomY;
			mTentRolloffCurve = tentRolloffCurve;

			mTotalDepth = totalDepth;
			mThisBlockZ = thisBlockZ;

			// Recomputed from depth each time, so the extra width and border depth never
			// accumulate.
			mDepth = depth;
			// Add the additional width to depth if it is intended
			if (addAdditionalDepthOnWidth)
			{
				mDepth += depthToWidthRatio * mWidth;
			}

			mStartZ = startZ;
			// Add border if a border is present
			if (zBorderDirection == -1 || zBorderDirection == 1)
			{
				// The border is added once, for the front or the back block.
				mDepth += borderSize;
			}
		}

		public virtual void Init()
		{
			// The edge rows use mStartX, mStartZ and mThisBlockZ, so SetVars must have run.
			generateFrontBackEdgePoints();
		}

		public float Generate(float xOffset, float zOffset, Transform parent,
			bool showMeshGrid, bool generateMeshColliders, bool reduceVerts)
		{
			int nz = depthPS;
			int nx = Nx;
			float realZ;

			// The outputs from this bad boy
			float endZ = 0;

			// Redraws all offsets from the current Random state, which generate seeds beforehand.
			generateRandomOffsets(true);

			thisBlockStartZ = zOffset;
			// The height range is taken from this generation's vertices alone.
			mMinY = Mathf.Infinity;
			mMaxY = -Mathf.Infinity;

			// Begin the MeshFormer
			MeshFormer.BeginTemplateMesh(nx, nz);
				// The PreMesh Part
				// Set up all the verts
				for (int z = 0; z < nz; z++)
				{
					for (int x = 0; x < nx; x++)
					{
						// endZ receives the last out value. After the loops, it holds the real z
						// of the final vertex and marks the block's end; with an empty grid it
						// stays 0.
						Vector3 vertexForMeshFormer = getVertex(x, z, pointSpacing, mStartX + xOffset, zOffset, out realZ, out endZ);
						MeshFormer.TemplateMeshVertexHeight(x, z, vertexForMeshFormer);

						// Assign minY/maxY for geometry calculations
						mMinY = Mathf.Min(vertexForMeshFormer.y, mMinY);
						mMaxY = Mathf.Max(vertexForMeshFormer.y, mMaxY);
					}
				}

				// Create mesh parent
				Transform meshParent = new GameObject(string.Format(@"{0} Mesh Parent", name)).transform;
				meshParent.SetParent(parent, false);
				meshParent.gameObject.layer = parent.gameObject.layer;

				// End the MeshFormer
				MeshFormer.EndTemplateMesh(meshParent, parallelDistortion, showMeshGrid, generateMeshColliders, reduceVerts);

			// The end is recorded before finish, because finish reads thisBlockMidZ.
			thisBlockEndZ = endZ;

			finish(endZ, meshParent);

			//Reset depth after used up
			mDepth = depth;

			return endZ;
		}

		protected virtual void finish(float zOffset, Transform parent)
		{
			if (add2DCollider)
			{
				// Places the collider slice at the block's middle z, shifted by the configured
				// offset.
				float zMid = thisBlockMidZ + collider2DCentreOffset;
				add2DColliderAtZ(zMid, parent);
			}
		}

		public bool ContainsPoint(Vector3 pos)
		{
			// Both ends are exclusive, so a point exactly on a boundary belongs to no block.
			return (pos.z > thisBlockStartZ && pos.z < thisBlockEndZ);
		}

		protected float applyBorder(float realX, float realZ, float h)
		{
			// A zero border returns the height unchanged, which also avoids dividing by zero
			// below.
			if (mBorderSize == 0)
			{
				return h;
			}

			float xPanning = 0; // 0 is no effect, 1 is full tent
			float zPanning = 0; // 0 is no effect, 1 is full tent
								// X Panning
			float _x_left = mStartX + mBorderSize;
			// The right edge is measured from the last grid point, (widthPS - 1) * pointSpacing,
			// not from mWidth.
			float _x_right = mStartX + (widthPS - 1) * pointSpacing - mBorderSize;
			float _z_back = mStartZ + mBorderSize;
			float _z_front = mStartZ + mTotalDepth - mBorderSize;

			// Left
			if (realX < _x_left)
			{
				xPanning = (_x_left - realX) / mBorderSize;
			}
			// Right
			else if (realX > _x_right)
			{
				xPanning = (realX - _x_right) / mBorderSize;
			}

			// Z Panning
			// Back
			if (realZ < _z_back)
			{
				zPanning = (_z_back - realZ) / mBorderSize;
			}
			// Front
			if (realZ > _z_front)
			{
				// If a point lies in both z borders, the front value replaces the back one.
				zPanning = (realZ - _z_front) / mBorderSize;
			}

			// Example: border 5, _x_left 5, realX 2 gives xPanning 0.6 and tentValue 0.4. If the
			// curve returns its input, h 10 and floor -20 give 4 - 12 = -8.
			float tentValue = (1 - xPanning) * (1 - zPanning);
			float curveTentValue = mTentRolloffCurve.Evaluate(tentValue);
			return h * curveTentValue + (1 - curveTentValue) * mTentBottomY;
		}

		protected float applyRoughSurface(float realX, float realZ, float h)
		{
			// Subtracting 0.5 centres the noise, so the surface moves up and down by up to about
			// half the max height.
			float roughValue = (Mathf.PerlinNoise(realX * perpendicularDistortionDensity, realZ * perpendicularDistortionDensity) - 0.5f)
				* perpendicularDistortionMaxHeight;
			return h + roughValue;
		}

		/// <summary>
		/// Runs in the editor when values change; keeps width and depth non-negative.
		/// </summary>
		private void OnValidate()
		{
			mWidth = Mathf.Max(0, mWidth);
			depth = Mathf.Max(0, depth);
		}

		#region Collider

		private PolygonCollider2D mCollider;
		public PolygonCollider2D collider { get { return mCollider; } }
		protected List<Vector2> mColliderPoints = new List<Vector2>();

		public List<Vector2> GetColliderPoints()
		{
			return mColliderPoints;
		}

		public List<Vector2> GetLineIntersection(Vector2 p1, Vector2 p2)
		{
			List<Vector2> rtnCollisions = new List<Vector2>();

			// Walks consecutive point pairs as an open polyline, so fewer than two points give an
			// empty list.
			int nColliderPoints = mColliderPoints.Count - 1;
			for (int icp = 0; icp < nColliderPoints; icp++)
			{
				Vector2 cp1 = mColliderPoints[icp];
				Vector2 cp2 = mColliderPoints[(icp + 1)];

				if (MathUtility.LineSegmentLineSegmentIntersection(p1, p2, cp1, cp2))
				{
					Vector2 pLineS = p2 - p1;
					Vector2 pLineA = cp2 - cp1;

					// After the segment test passes, the full lines are intersected to get the
					// point.
					rtnCollisions.Add(MathUtility.LineLineIntersection(p1, pLineS, cp1, pLineA));
				}
			}

			return rtnCollisions;
		}

		protected void add2DColliderAtZ(float z, Transform parent)
		{
			// Work out how far between two z blocks the 2D collider z should be positioned
			float zWithin = z - thisBlockStartZ;
			// Example: spacing 2 and zWithin 5 give zIndex 2 and a 0.5 blend between rows 2 and 3.
			int zIndex = (int)(zWithin / pointSpacing);
			int zNextIndex = zIndex + 1;

			// Work out tPerZ
			float zWithinIndexes = (zWithin - zIndex * pointSpacing) / pointSpacing;

			// Work out the points
			mColliderPoints.Clear();
			int nx = Nx;
			for (int x = 0; x < nx; x++)
			{
				Vector2 vert1 = getVertex(x, zIndex, pointSpacing, mStartX, thisBlockStartZ);
				Vector2 vert2 = getVertex(x, zNextIndex, pointSpacing, mStartX, thisBlockStartZ);
				// Linear blend of the two rows, using only x and y.
				Vector2 addVert = zWithinIndexes * vert2 + (1 - zWithinIndexes) * vert1;

				mColliderPoints.Add(addVert);
			}

			// Create gameobject
			GameObject collider2DGO = new GameObject(string.Format(@"{0} 2D Collider", name));
			collider2DGO.transform.SetParent(parent, false);
			collider2DGO.layer = LayerMask.NameToLayer(layer2DCollider);
			Vector3 v3 = collider2DGO.transform.position;
			// Only z is moved; the points stay in x and y.
			v3.z = z;
			collider2DGO.transform.position = v3;

			mCollider = collider2DGO.AddComponent<PolygonCollider2D>();

			List<Vector2> addPoints = new List<Vector2>(mColliderPoints);
			// Two points at y -50 under the last and first surface points close the polygon below
			// the surface.
			Vector2 lastPoint = addPoints[addPoints.Count - 1];
			lastPoint.y = -50;
			Vector2 firstPoint = addPoints[0];
			firstPoint.y = -50;
			addPoints.Add(lastPoint);
			addPoints.Add(firstPoint);
			mCollider.points = addPoints.ToArray();

			Rigidbody2D rigidbody2D = collider2DGO.AddComponent<Rigidbody2D>();
			// Kinematic, so physics does not move the collider, with full kinematic contacts
			// enabled.
			rigidbody2D.isKinematic = true;
			rigidbody2D.useFullKinematicContacts = true;
		}

		#endregion Collider

		#region Utility

		protected void getRealXZ(int x, int z, float pointSpacing, float xOffset, float zOffset, out float realX, out float realZ, bool distort = true)
		{
			// Undistorted grid position: index times spacing plus offset.
			realX = x * pointSpacing + xOffset;
			realZ = z * pointSpacing + zOffset;

			if (distort)
			{
				// Ignore the 1st and last line
				if (z == 0) { return; }
				if (z == depthPS - 1) { return; }
				// Example: depthPS 5, x 3, z 2 reads offset 17.
				int index = x * depthPS + z;
				realX += mRandomOffsets[index].x;
				realZ += mRandomOffsets[index].y;
			}
		}

		#endregion Utility

		#region Sort out the random

		public virtual void RandomSeed()
		{
			generateRandomOffsets(true);
		}

		protected virtual void generateRandomOffsets(bool force = false)
		{
			int nx = Nx;
			// Allocates one extra row. Example: Nx 4 and depthPS 5 give 24 offsets.
			int nzAddOne = depthPS + 1;
			int maxLength = nx * nzAddOne;
			int lenRandomOffsets = mRandomOffsets.Count;
			// Forcing clears and redraws all offsets; otherwise only missing entries are added.
			if (force)
			{
				mRandomOffsets.Clear();
				lenRandomOffsets = 0;
			}
			else if (lenRandomOffsets >= maxLength)
			{
				return;
			}

			float range = pointSpacing * parallelDistortion;
			for (int i = 0; i < maxLength - lenRandomOffsets; i++)
			{
				mRandomOffsets.Add(new Vector2(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range)));
			}
		}

		protected virtual void generateFrontBackEdgePoints()
		{
			// Transition blocks have no edge rows of their own; they blend between their
			// neighbours' rows.
			if (this is TransitionTerrainBlock) { return; }

			frontTransitionPoints.Clear();
			backTransitionPoints.Clear();

			// Front points
			int z = 0;
			for (int x = 0; x < Nx; x++)
			{
				// Row 0 and row depthPS - 1 are sampled in world z, offset by the depth of the
				// blocks before this one.
				Vector3 vert = getVertex(x, z, pointSpacing, mStartX, mThisBlockZ + mStartZ);
				frontTransitionPoints.Add(vert);
			}

			// Back points
			z = depthPS - 1;
			for (int x = 0; x < Nx; x++)
			{
				Vector3 vert = getVertex(x, z, pointSpacing, mStartX, mThisBlockZ + mStartZ);
				backTransitionPoints.Add(vert);
			}

			// Cache the front and back transition nx
			frontTransitionNx = frontTransitionPoints.Count;
			backTransitionNx = backTransitionPoints.Count;
		}

		#endregion Sort out the random
	}
}
