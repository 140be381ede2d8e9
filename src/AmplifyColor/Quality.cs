/*
 * Quality levels with implicit values: Mobile is 0, Standard is 1.
 */
using UnityEngine;


namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard,
	}
}
