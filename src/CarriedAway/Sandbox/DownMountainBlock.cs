/*
 * Samples clamped Perlin noise as the parent mountain block does, but scales it by the smaller of
 * this block's height and the next block's height at the same point.
 */
using UnityEngine;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Terrain Blocks/Down Mountains")]
	public class DownMountainBlock : MountainBlock
	{
		public override float GetHeight(float realX, float realZ)
		{
			float xCoord = realX * density + xSeed;
			float zCoord = realZ * density + zSeed;
			
			float sample = Mathf.PerlinNoise(xCoord, zCoord);
			sample = Mathf.Clamp(sample, minHeight, maxHeight);
			
			// With mHeight 20 and a next-block height of 5, the sample is scaled by 5.
			sample *= Mathf.Min(mHeight, mNextBlock.GetHeight(realX, realZ));
			
			sample = applyBorder(realX, realZ, sample);
			sample = applyRoughSurface(realX, realZ, sample);
				
			return sample;	
		}
	}
}
