/*
 * A tutorial step, one unit wide and not resizable, that holds the tutorial back until the player
 * drags the rope as expected. On start it draws a ghost rope from the first start hut to the first
 * end hut through the configured wheels. It passes the expected wheel directions to
 * TutorialManager and waits for TutorialActionPassed. Ending it unsubscribes and destroys the
 * ghost.
 */
using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Lifts;
using CarriedAway.Utilities;

namespace CarriedAway.Tutorials
{
	public class RopeHandleAction : Action
	{
		public List<bool> wheelsClockwise;
		public List<Vector2> wheelPositions;

		private GameObject mGhost;

		public override bool canResize { get { return false; } }

		protected override void setDefaults()
		{
			base.setDefaults();
			width = 1;
			label = "Rope Handle";
		}

		public override void StartAction()
		{
			base.StartAction();

			// Progress is blocked before the listener is added, so only a passed rope drag can
			// release it.
			notClearToProceed();

			createGhost();

			TutorialManager.SetNextExpectedRopeDrag(wheelsClockwise);

			EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
		}

		public override void EndAction()
		{
			base.EndAction();

			EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);

			deleteGhost();
		}

		private void createGhost()
		{
			List<StartHut> startHuts = LiftManager.GetStartHuts();
			List<EndHut> endHuts = LiftManager.GetEndHuts();
			// With no hut of either kind there is no rope to show, so no ghost is made and mGhost
			// stays null.
			if (startHuts.Count == 0 || endHuts.Count == 0)
			{
				return;
			}

			LineRenderer ropeGhostLR = Instantiate(TutorialManager.ropeGhost);
			mGhost = ropeGhostLR.gameObject;
			Vector2 startPos = startHuts[0].exitTransform.position;
			Vector2 endPos = endHuts[0].exitTransform.position;

			Vector3[] ropeGhostPositions = WheelUtility.GenerateRopePointsFromWheelPositions(startPos, endPos, wheelsClockwise, wheelPositions).ConvertAll(v => (Vector3) v).ToArray();
			ropeGhostLR.positionCount = ropeGhostPositions.Length;
			ropeGhostLR.SetPositions(ropeGhostPositions);

			float length = 0;
			for (int i = 0; i < ropeGhostPositions.Length - 1; i++)
			{
				length += Vector3.Distance(ropeGhostPositions[i], ropeGhostPositions[i + 1]);
			}

			// Tiles the texture once per two units of rope; a rope 8 long gives a scale of 4.
			ropeGhostLR.material.mainTextureScale = new Vector2(length / 2, 1f);
		}

		private void deleteGhost()
		{
			if (mGhost != null)
			{
				Destroy(mGhost);
				mGhost = null;
			}
		}
	}
}
