/*
 * Base class for level objectives, plus the record that stores one of them in a map save. Each
 * Objective registers with ObjectiveController in Awake and resets to Pending both on entering and
 * on leaving simulation. Subclasses report progress through ObjectiveCompleted or ObjectiveFailed,
 * which notify the controller. ObjectiveSaveOnDisk copies an objective's flags, number and
 * settings type, so the controller can write them and later apply them.
 */
using UnityEngine;
using System;
using CarriedAway.Sandbox;

namespace CarriedAway.Objectives
{
	[Serializable]
	public class ObjectiveSaveOnDisk
	{
		public bool active;
		public bool primary;
		public int number;
		public int type;
		public bool completed;

		public ObjectiveSaveOnDisk() { }

		public ObjectiveSaveOnDisk(Objective o)
		{
			active = o.active;
			primary = o.isObjective;
			number = o.GetNumber();
			// completed is not set here; it starts false and only checkCompletion raises it.
			type = (int)o.settings.type;        
		}


		public bool checkCompletion()
		{
			// Finds the live objective by the stored type; an objective that is neither primary
			// nor medal counts as passed.
			var o = ObjectiveController.GetObjective((ObjectiveType)type);
			if(!o.active)
			{
				return true;
			}
			// The stored flag is sticky and stays true after a later reset, while the return value
			// reflects only the current status.
			completed |= o.status == ObjectiveStatus.Complete;
			return o.status == ObjectiveStatus.Complete;
		}
	}

	public abstract class Objective : MonoBehaviour
	{
		/// <summary>
		/// Used throughout the controller to decide which objectives appear in the bar and count
		/// toward completion.
		/// </summary>
		public bool active { get { return isObjective || isMedal; } }
		public ObjectiveSettings settings;
		public bool isObjective = false;
		public bool isMedal = false;
		public ObjectiveStatus status = ObjectiveStatus.Pending;

		/// <summary>
		/// Primary objectives with this flag are left out of the first completion pass in
		/// ObjectiveController.checkLevelStatus and are finished only after the others complete.
		/// </summary>
		public bool waitingObjective = false;
		public ObjectiveTemplate objectiveTemplate;

		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		protected virtual void Awake()
		{
			registerObjective();
			EventManager.StartListening(GameEvent.SimulationModeEntering, OnSimEnter);
			// Resetting on exit as well means outside simulation every status reads Pending again.
			EventManager.StartListening(GameEvent.SimulationModeExiting, ResetObjectives);
		}

		protected virtual void OnSimEnter()
		{
			ResetObjectives();
		}

		protected virtual void ResetObjectives()
		{
			status = ObjectiveStatus.Pending;
			UpdateObjective();
		}

		private void registerObjective()
		{
			ObjectiveController.RegisterObjective(this);
		}

		private void unRegisterObjective()
		{
			ObjectiveController.UnRegisterObjective(this);
		}

		public void UpdateObjective()
		{
			ObjectiveController.instance.UpdateUI();
		}

		public virtual int GetNumber()
		{
			return 0;
		}

		public virtual void SetNumber(int amount)
		{
		}

		public void ObjectiveCompleted()
		{
			status = ObjectiveStatus.Complete;
			ObjectiveController.ObjectiveComplete(this);
		}

		public void ObjectiveFailed()
		{
			// Once the level is complete, a late failure event cannot overwrite the result.
			if (ObjectiveController.levelComplete)
				return;
			status = ObjectiveStatus.Failed;
			ObjectiveController.instance.UpdateUI();
		}

		public virtual void FinishObjective()
		{
			if (ObjectiveController.levelComplete)
				return;
			// Only a Pending objective is promoted; Failed or Complete stays as it is.
			if (status == ObjectiveStatus.Pending)
			{
				status = ObjectiveStatus.Complete;
			}
		}

		public abstract string ToWords();
	}
}
