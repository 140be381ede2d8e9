/*
 * Up-slope block; the static getters on PlayTerrainBlock locate it by this type.
 */
using UnityEngine;

namespace CarriedAway.Sandbox
{
	[CreateAssetMenu(menuName = "Terrain Blocks/Up Slope")]
	public class UpSlopeTerrainBlock : PlaySurfaceBlock
	{
	}
}
