/*
 * Counts collected stars against a total that the static helpers raise or lower. Collecting the
 * last star completes the objective. FinishObjective fails the objective if it is still pending.
 */
using UnityEngine;

namespace CarriedAway.Objectives
{
	public class CollectStars : Objective {
		private static CollectStars collectStars;
		private int totalStarCount;
		private int currentStarCount;

		public static CollectStars instance
		{
			get{
				if(collectStars == null)
				{
					collectStars = FindObjectOfType<CollectStars>();
				}
				
				if(collectStars == null){
					Debug.LogError("collectStars script not attached to any gameobject");
				}
				return collectStars;
			}
		}

		protected override void ResetObjectives ()
		{
			currentStarCount = 0;
			base.ResetObjectives ();
		}

		public static void StarCollected()
		{
			// Once complete, further stars are ignored and the count stops changing.
			if (instance.status == ObjectiveStatus.Complete) {
				return;
			}

			instance.currentStarCount++;
			// Uses >= so reaching the total completes the objective. With a total of 0, the first
			// star completes it.
			if (instance.currentStarCount >= instance.totalStarCount) {
				instance.ObjectiveCompleted();
			} else {
			instance.UpdateObjective();
			}
		}

		public static void IncreaseStarCount()
		{
			instance.totalStarCount++;
			instance.UpdateObjective ();
		}

		public static void DecreaseStarCount()
		{
			// Clamps at zero instead of going negative.
			instance.totalStarCount = instance.totalStarCount <= 0 ? 0 : instance.totalStarCount-1;
			instance.UpdateObjective ();
		}

		public override string ToWords ()
		{
			return string.Format ("{0}/{1}", currentStarCount, totalStarCount);
		}

		/// <summary>
		/// Only a Pending status becomes Failed, and Complete or already Failed is kept.
		/// </summary>
		public override void FinishObjective ()
		{
			if (status == ObjectiveStatus.Pending) {
				status = ObjectiveStatus.Failed;
			}
		}	
	}
}
