/*
 * A tutorial asset made of parallel action lists; its length is the furthest end of any list.
 * Removal of lists is queued and takes effect only when RemoveAllQueued runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Tutorials
{
	[CreateAssetMenu(menuName = "Tutorial/Tutorial")]
	public class Tutorial : ScriptableObject
	{
		public List<ActionList> actions = new List<ActionList>();

		private List<ActionList> mToRemove = new List<ActionList>();

		/// <summary>
		/// Returns the end of the longest action list.
		/// </summary>
		/// <returns>The tutorial length.</returns>
		public  int GetTutorialLength()
		{
			int endIndex = 0;
			foreach (ActionList actionList in actions)
			{
				endIndex = Mathf.Max(endIndex, actionList.GetEndIndex());
			}
			return endIndex;
		}

		public void QueueRemove(ActionList actionListToRemove)
		{
			mToRemove.Add(actionListToRemove);
		}

		/// <summary>
		/// Returns true whenever the queue held anything, even if a queued list was no longer in
		/// actions; the queue is emptied either way.
		/// </summary>
		public bool RemoveAllQueued()
		{
			bool removedList = false;
			foreach (ActionList actionListToRemove in mToRemove)
			{
				actions.Remove(actionListToRemove);
				removedList = true;
			}
			mToRemove.Clear();
			return removedList;
		}

		public void CleanUp()
		{
			foreach (ActionList actionList in actions)
			{
				// Calls EndAction on each action without checking whether it was started.
				for (int i = 0; i < actionList.Count; i++)
				{
					actionList[i].EndAction();
				}
			}
		}
	}
}
