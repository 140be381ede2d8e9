/*
 * Asset holding the border width, tent floor height, border falloff curve and ordered terrain
 * blocks that PlayTerrainBlock reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Play Terrain Plugin")]
	public class PlayTerrainPlugIn : ScriptableObject
	{
		[Range(0f, 100f)]
		public float borderSize;
		[Range(-100f, 0f)]
		public float tentBottomY;
		public AnimationCurve tentRolloffCurve;
		public List<TerrainBlock> terrainBlocks;
	}
}
