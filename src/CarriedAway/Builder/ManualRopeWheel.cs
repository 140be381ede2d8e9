/*
 * Describes one wheel the rope wraps around: its center, radius, winding direction and where the
 * rope enters and leaves it. CalculatePositions turns the wrap angle and full-turn count into
 * points along the arc. It must run before AdjustPositions, which shifts those points along with
 * the wheel.
 */
using System.Collections.Generic;

using UnityEngine;

using CarriedAway.Utilities;

namespace CarriedAway.Builder {
	
	[System.Serializable]
	public class ManualRopeWheel {
		public Vector3 position;
		public float radius;
		public bool clockwise;
		
		public Vector3 ropeEnter;
		public Vector3 ropeExit;
		public int fullCircleCount;
		public float angle;
		public List<Vector3> pointsAroundCircle;
		
		public ManualRopeWheel(Vector3 position, float radius, bool clockwise)
		{
			this.position = position;
			this.radius = radius;
			this.clockwise = clockwise;
			this.fullCircleCount = 0;
		}
		
		public void CalculatePositions()
		{
			float totalAngle = 0;
			if(fullCircleCount == 0){
				totalAngle = angle;
			} else if(angle > 270f){
				totalAngle = (fullCircleCount-1)*360 + angle;
			} else {
				totalAngle = (fullCircleCount)*360 + angle;
			}
			this.pointsAroundCircle = MathUtility.PositionsAroundWheel(ropeEnter, ropeExit, position, radius, totalAngle, clockwise ? 1 : -1, 10);
		}
		
		public void AdjustPositions(Vector3 changeInPosition)
		{
			if(changeInPosition == Vector3.zero)
				return;
			
			this.position += changeInPosition;
			this.ropeEnter += changeInPosition;
			this.ropeExit += changeInPosition;
			
			for(int i = 0; i < this.pointsAroundCircle.Count; i++)
				this.pointsAroundCircle[i] += changeInPosition;
		}
	}
}
