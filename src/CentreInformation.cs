/*
 * Pairs a 2D screen position with a screen width in one value.
 */
using UnityEngine;

public class CentreInformation
{
	public Vector2    position;
	public float      screenWidth;

	public CentreInformation(Vector2 position, float screenWidth)
	{
		this.position = position;
		this.screenWidth = screenWidth;
	}
}
