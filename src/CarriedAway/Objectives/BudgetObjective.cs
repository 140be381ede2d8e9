/*
 * Tracks a spending cap as an objective. Each MoneySpent event compares BudgetController.spent
 * with the budget and marks the objective Failed when spending goes over, otherwise Pending.
 * Static helpers work on one scene instance that is found lazily, and they refresh the objective
 * after changing the cap.
 */
using UnityEngine;
using CarriedAway.Builder;

namespace CarriedAway.Objectives
{
	public class BudgetObjective :Objective {

		private static BudgetObjective budgetObjective;
		private int budget;

		/// <summary>
		/// Caches the first instance found in the scene. If there is none, it logs an error and
		/// returns null, and the static helpers below then throw on dereference.
		/// </summary>
		public static BudgetObjective instance
		{
			get{
				if(budgetObjective == null)
				{
					budgetObjective = FindObjectOfType<BudgetObjective>();
				}				
				if(budgetObjective == null){
					Debug.LogError("budgetObjective script not attached to any gameobject");
				}
				return budgetObjective;
			}
		}

		public static int TotalBudget
		{
			get{ return instance.budget; }
			set{ instance.budget = value; }
		}

		protected override void Awake ()
		{
			base.Awake ();
			EventManager.StartListening (GameEvent.MoneySpent, checkObjective);
		}

		void checkObjective()
		{
			// The test is strictly greater, so spending exactly the budget stays Pending.
			if (BudgetController.spent > budget) {
				status = ObjectiveStatus.Failed;
			} else {
				status = ObjectiveStatus.Pending;
			}
			UpdateObjective ();
		}

		protected override void ResetObjectives ()
		{
			base.ResetObjectives ();
			checkObjective ();
		}

		public static void SetBudget(int amount)
		{
			instance.budget = amount;
			instance.budget = instance.budget < 0 ? 0 : instance.budget;
			instance.UpdateObjective ();
		}

		public static void IncreaseBudget()
		{
			instance.budget += 100;
			instance.UpdateObjective ();
		}

		public static void DecreaseBudget()
		{
			// Steps of 100 are clamped at zero, so a budget of 50 becomes 0 rather than -50.
			instance.budget -= 100;
			instance.budget = instance.budget < 0 ? 0 : instance.budget;
			instance.UpdateObjective ();
		}

		public override int GetNumber ()
		{
			return budget; 
		}

		public override void SetNumber (int amount)
		{
			budget = amount;
		}

		public override string ToWords ()
		{
			return string.Format ("{0}", budget);
		}

	}

}
