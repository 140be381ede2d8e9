/*
 * Adds an asset-menu entry for a play-surface block with no behaviour of its own.
 */
using UnityEngine;
using CarriedAway.Utilities;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Terrain Blocks/Down Slope")]
	public class DownSlopeTerrainBlock : PlaySurfaceBlock
	{
	}
}
