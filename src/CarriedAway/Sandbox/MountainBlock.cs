/*
 * Builds mountain terrain from Perlin noise. SetVars fixes the height scale, getVertex places each
 * grid point at its real XZ position, and GetHeight samples the noise, clamps it, scales it, then
 * applies the inherited border and rough-surface passes. RandomSeed moves the noise sample origin.
 */
using UnityEngine;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Terrain Blocks/Mountains")]
	public class MountainBlock : TerrainBlock
	{
		[Header("Mountain Settings")]
		public float height;
		public bool addAdditionalHeightOnWidth;
		public float heightToWidthRatio;
		public float density;
		[Range(0.0f, 1.0f)]
		public float maxHeight;
		[Range(0.0f, 1.0f)]
		public float minHeight;
		public float xSeed;
		public float zSeed;

		protected float mHeight;
		
		public override void SetVars(float width, float startX, float startZ, float borderSize, float tentBottomY, AnimationCurve tentRolloffCurve, float totalDepth, int zBorderDirection, float thisBlockZ)
		{
			base.SetVars(width, startX, startZ, borderSize, tentBottomY, tentRolloffCurve, totalDepth, zBorderDirection, thisBlockZ);

			mHeight = height;
			
			// SetVars must run before GetHeight because it sets mHeight: with height 10, ratio 0.2
			// and width 50, mHeight is 10 + 0.2 * 50 = 20.
			if (addAdditionalHeightOnWidth)
			{
				mHeight += heightToWidthRatio * mWidth;
			}
		}
		
		protected override Vector3 getVertex(int x, int z, float pointSpacing, float xOffset, float zOffset, out float realX, out float realZ)
		{
			getRealXZ(x, z, pointSpacing, xOffset, zOffset, out realX, out realZ);
			
			float height = GetHeight(realX, realZ);
			
			return new Vector3(realX, height, realZ);
		}

		public override float GetHeight(float realX, float realZ)
		{
			float xCoord = realX * density + xSeed;
			float zCoord = realZ * density + zSeed;
			
			float sample = Mathf.PerlinNoise(xCoord, zCoord);
			// Noise outside the [minHeight, maxHeight] band becomes flat plateaus or floors before
			// scaling.
			sample = Mathf.Clamp(sample, minHeight, maxHeight);
			sample *= mHeight;
			
			sample = applyBorder(realX, realZ, sample);
			sample = applyRoughSurface(realX, realZ, sample);
			
			return sample;
		}

		public override void RandomSeed()
		{
			// The int overload returns whole numbers, so each seed falls in [-100000, 99999].
			xSeed = Random.Range(-100000, 100000);
			zSeed = Random.Range(-100000, 100000);
			
			base.RandomSeed();	
		}
	}
}
