/*
 * A serializable, labelled list of tutorial actions that can report the furthest end point reached
 * by any of its actions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Tutorials
{
	[System.Serializable]
	public class ActionList
	{
		public string label;
		public List<Action> actionList = new List<Action>();

		private List<Action> mToRemove = new List<Action>();

		public int Count { get { return actionList.Count; } }

		public Action this[int key] { get { return actionList[key]; } }

		public void Add(Action actionToAdd)
		{
			actionList.Add(actionToAdd);
		}

		public int GetEndIndex()
		{
			int endIndex = 0;
			for (int i = 0; i < actionList.Count; i++)
			{
				// Action might have deleted itself
				if (actionList[i] == null)
				{
					continue;
				}

				// Starts from 0, so an empty list, or one holding only nulls, reports 0; actions
				// ending at 3 and 7 give 7.
				endIndex = Mathf.Max(endIndex, actionList[i].end);
			}
			return endIndex;
		}
	}
}
