/*
 * Objective that fails when the event chosen in listeningEvent fires; its text comes from the
 * settings' toWords key.
 */
using UnityEngine;

namespace CarriedAway.Objectives
{

	public class ObjectiveSafetyTracker : Objective
	{
		public GameEvent listeningEvent;

		protected override void Awake()
		{
			base.Awake();
			EventManager.StartListening(listeningEvent, ObjectiveFailed);
		}

		public override string ToWords()
		{
			return settings.toWords.Get();
		}
	}
}
