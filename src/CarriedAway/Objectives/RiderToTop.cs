/*
 * Objective met when enough riders reach the top during a simulation run. Each RiderAtTop event
 * adds one to the running count and completes the objective once the count reaches the target
 * total. The static methods used by the editor template change the target and keep it at zero or
 * above. Entering or leaving simulation zeroes the running count through ResetObjectives.
 */
using UnityEngine;

namespace CarriedAway.Objectives
{
	public class RiderToTop : Objective
	{
		static RiderToTop riderToTop;

		public static RiderToTop instance
		{
			get
			{
				// Found on first use and cached after that.
				if (riderToTop == null)
					riderToTop = FindObjectOfType<RiderToTop>();

				if (riderToTop == null)
					Debug.LogError("riderToTop script not attached to any gameobject");

				return riderToTop;
			}
		}

		int totalRiderCount;
		int currentRiderCount;

		public static int TotalRiders
		{
			get
			{
				return instance.totalRiderCount;
			}
			set
			{
				instance.totalRiderCount = value;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			EventManager.StartListening(GameEvent.RiderAtTop, riderAtTop);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			EventManager.StopListening(GameEvent.RiderAtTop, riderAtTop);
		}

		private void riderAtTop()
		{
			if(status == ObjectiveStatus.Complete)
			{
				return;
			}
			currentRiderCount = currentRiderCount + 1;

			// With a total of 3, the third rider makes the count 3 and completes the objective;
			// with a total of 0, the first rider does. Later riders return early above.
			if (currentRiderCount >= totalRiderCount)
			{
				ObjectiveCompleted();
			}
			else
			{
				instance.UpdateObjective();
			}
		}

		protected override void ResetObjectives()
		{
			currentRiderCount = 0;
			base.ResetObjectives();
		}

		public static void IncreaseRiderCount()
		{
			instance.totalRiderCount++;
			instance.UpdateObjective();
		}

		public static void DecreaseRiderCount()
		{
			instance.totalRiderCount = instance.totalRiderCount <= 0 ? 0 : instance.totalRiderCount - 1;
			instance.UpdateObjective();

		}

		public static void SetRiderCount(int count)
		{
			instance.totalRiderCount = count <= 0 ? 0 : count;
			instance.UpdateObjective();
		}

		public override int GetNumber()
		{
			return totalRiderCount;
		}

		public override void SetNumber(int amount)
		{
			// Assigned as loaded, with no clamping or UI refresh; ObjectiveController.load
			// refreshes afterwards.
			totalRiderCount = amount;
		}

		public override string ToWords()
		{
			// Shows riders so far over the target, such as "2/5".
			return string.Format("{0}/{1}", currentRiderCount, totalRiderCount);
		}
	}
}
