/*
 * Base class for game modes: Init records the mode type, activates the object and runs the
 * subclass setup, DoUpdate forwards each tick, and Finish runs cleanup before deactivating.
 */
using UnityEngine;

namespace CarriedAway.Core
{
	public abstract class GameMode : MonoBehaviour {

		public GameModeType type;

		public virtual bool readyToInit()
		{
			return true;
		}

		//The lowercase names avoid clashing with Unity's own method names
		public void Init()
		{
			GameModeManager.CurrentGameModeType = type;
			gameObject.SetActive (true);
			init ();
		}	
		public void DoUpdate()
		{
			doUpdate();
		}	
		public void Finish()
		{
			finish ();			
			gameObject.SetActive (false);
		}

		protected abstract void init();
		protected abstract void doUpdate();
		protected abstract void finish();
	}
}
