/*
 * Holds one straight rope segment between two wheels, stored as its two end points. Distance and
 * closest-point queries pass those points to MathUtility.
 */
using UnityEngine;

using CarriedAway.Utilities;

namespace CarriedAway.Builder {
	public class ManualRopeLine {
		public ManualRopeWheel previousWheel;
		public ManualRopeWheel nextWheel;
		public Vector2 point1;
		public Vector2 point2;
		
		public ManualRopeLine(ManualRopeWheel previousWheel, ManualRopeWheel nextWheel, Vector2 point1, Vector2 point2)
		{
			this.previousWheel = previousWheel;
			this.nextWheel = nextWheel;
			this.point1 = point1;
			this.point2 = point2;
		}
		
		/// <summary>
		/// Returns the squared distance, so comparisons need no square root.
		/// </summary>
		public float SquaredDistanceFromLine(Vector2 point)
		{
			return MathUtility.CalculateSquaredDistBetweenPointAndLine(point, this.point1, this.point2);
		}
		
		public Vector2 GetClosestPoint(Vector2 point)
		{
			return MathUtility.CalculateClosestPointOnLine(point, this.point1, this.point2);
		}
	}
}
