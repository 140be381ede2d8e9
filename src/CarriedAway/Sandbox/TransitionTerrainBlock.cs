using UnityEngine;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Terrain Blocks/Transition")]
	public class TransitionTerrainBlock : TerrainBlock
	{
		public AnimationCurve transitionCurve; // This is for the depth direction.

		public override int Nx
		{
			get
			{
				// Both neighbours must be set through SetPrevNextBlocks. A null neighbour throws.
				return Mathf.Max(mPrevBlock.backTransitionNx, mNextBlock.frontTransitionNx);
			}
		}

		public override float GetHeight(float x, float z)
		{
			throw new System.NotImplementedException();
		}

		protected override void finish(float zOffset, Transform parent)
		{
			base.finish(zOffset, parent);
		}

		protected override Vector3 getVertex(int x, int z, float pointSpacing, float xOffset, float zOffset, out float realX, out float realZ)
		{
			int nx = Nx;
			int nz = depthPS;

			float tPreCurve = getTPreCurve(z, nz);
			float tPostCurve = getTPostCurve(tPreCurve);

			// Work out which point is closest for the prev block
			int prevIndex = Mathf.RoundToInt((float)x / nx * mPrevBlock.backTransitionNx);

			// Work out which point is closest for the next block
			int nextIndex = Mathf.RoundToInt((float)x / nx * mNextBlock.frontTransitionNx);

			Vector3 prevVec = mPrevBlock.GetBackTransitionPoint(prevIndex);
			Vector3 nextVec = mNextBlock.GetFrontTransitionPoint(nextIndex);

			// Distort the points
			if (z > 0 && z < nz - 1)
			{
				// The random offsets are indexed by the neighbour's column, so matching columns
				// get the same jitter.
				int prevOffsetIndex = prevIndex * depthPS + z;
				int nextOffsetIndex = nextIndex * depthPS + z;
				prevVec.x += mRandomOffsets[prevOffsetIndex].x;
				prevVec.z += mRandomOffsets[prevOffsetIndex].y;
				nextVec.x += mRandomOffsets[nextOffsetIndex].x;
				nextVec.z += mRandomOffsets[nextOffsetIndex].y;
			}

			// Work out the new position, slerp or lerp, don't mind
			Vector3 returnVec = Vector3.Lerp(prevVec, nextVec, tPreCurve);
			float returnY = returnVec.y;

			// Sort out the surface roughness calculation if it is not one of the front or back edges
			if (z > 0 && z < nz - 1)
			{
				float prevY = mPrevBlock.GetHeight(returnVec.x, returnVec.z);
				float nextY = mNextBlock.GetHeight(returnVec.x, returnVec.z);

				// Positions are blended linearly, while heights follow transitionCurve between the
				// two neighbours' surfaces.
				returnY = tPostCurve * nextY + (1 - tPostCurve) * prevY;
				returnY = applyRoughSurface(returnVec.x, returnVec.z, returnY);
			}

			realX = returnVec.x;
			realZ = returnVec.z;
			returnVec.y = returnY;

			// A tiny X bias per column keeps columns from ever sharing an identical position once
			// they are clamped to the same edge point.
			returnVec.x += 0.0001f * x;

			return returnVec;
		}

		// For the depth offset
		private float getTPreCurve(int z, int Nz)
		{
			// At Nz = 1 this divides by zero.
			return (1f / (Nz - 1)) * z;
		}

		private float getTPostCurve(int z, int Nz)
		{
			float tPreCurve = getTPreCurve(z, Nz);
			return getTPostCurve(tPreCurve);
		}

		private float getTPostCurve(float tPreCurve)
		{
			return transitionCurve.Evaluate(tPreCurve);
		}

		private float getPointSpacingAtZ(int z, int Nz)
		{
			float pointSpacingDiff = (mNextBlock.pointSpacing - mPrevBlock.pointSpacing) / (Nz - 1);
			return mPrevBlock.pointSpacing + pointSpacingDiff * z;
		}
	}
}
