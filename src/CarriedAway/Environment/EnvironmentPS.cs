/*
 * Shows this particle system only in 3D camera mode, hiding its object on the Camera2D event and
 * showing it on Camera3D after fitting the emitter to the terrain bounds. When testScene is set,
 * all camera handling is skipped.
 */
using UnityEngine;
using CarriedAway.CameraControls;
using CarriedAway.Sandbox;

namespace CarriedAway.Environment
{
	public class EnvironmentPS : MonoBehaviour 
	{
		public static bool 				testScene = false;

		private MeshRenderer			mMeshRenderer;
		private ParticleSystem			mParticleSystem;

		void Awake()
		{
			mParticleSystem = GetComponent<ParticleSystem>();
		}

		private void Start()
		{
			if ( !testScene && CameraController.GetMode() == CameraController.CameraMode.TwoD)
			{
				turnOff();
			}
		}

		void OnEnable()
		{
			if ( !testScene )
			{
				EventManager.StartListening( GameEvent.Camera2D, turnOff );
				EventManager.StartListening( GameEvent.Camera3D, turnOn );
			}
		}

		/// <summary>
		/// Listeners are removed here rather than in OnDisable, because turnOff disables the object
		/// and it must still hear Camera3D to come back.
		/// </summary>
		void OnDestroy()
		{
			if ( !testScene )
			{
				EventManager.StopListening( GameEvent.Camera2D, turnOff );
				EventManager.StopListening( GameEvent.Camera3D, turnOn );
			}
		}

		private void turnOff()
		{
			transform.gameObject.SetActive( false );
		}

		private void turnOn()
		{
			setBoundariesToMap();
			transform.gameObject.SetActive( true );
		}

		private void setBoundariesToMap()
		{
			Bounds 	mapBounds = PlayTerrainBlock.GetBounds();
			
			var shape = mParticleSystem.shape;
			// The emitter sits at the top of the map and spans its full size. For example, center
			// (0,5,0) and size (100,10,100) give position (0,10,0) and scale (100,10,100).
			shape.position = new Vector3( mapBounds.center.x, mapBounds.max.y, mapBounds.center.z );
			shape.scale = new Vector3(  mapBounds.size.x, mapBounds.size.y, mapBounds.size.z );
		}
	}
}
