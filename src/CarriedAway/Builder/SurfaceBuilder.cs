/*
 * Shows a spinning marker on the terrain under the pointer while the player builds the Jump graph
 * in 2D, and exposes the chosen ground point for placement. Input is handled only in 2D: the
 * handler subscribes on enable and on the Camera2D event, and on Camera3D it unsubscribes and
 * hides the marker. On each input tick the pointer is projected onto the slope, the code decides
 * whether the marker shows, and the point is pushed into the ground along the slope rotation. The
 * result is stored in mPosition for GetPlacePosition.
 */
using UnityEngine;
using CarriedAway.InputControls;
using CarriedAway.Analytics;
using CarriedAway.Tutorials;

namespace CarriedAway.Builder {
	public class SurfaceBuilder : SingletonA<SurfaceBuilder> {
		public float spinSpeed = 0.1f;
		public bool isActive = false;
		public GameObject marker;
		public GameObject innerMarker;
		public float activateDistance;
		public float activateInnerDistance;
		public float groundInsetAmount = 0;

		private Vector3 mPosition;
		private Quaternion mRotation;

		void OnEnable()
		{
			going2D();
			EventManager.StartListening(GameEvent.Camera2D, going2D);
			EventManager.StartListening(GameEvent.Camera3D, going3D);
		}

		void OnDisable()
		{
			InputManager.UnSubscribe(inputControls, ActionPriority.High);
			EventManager.StopListening(GameEvent.Camera2D, going2D);
			EventManager.StopListening(GameEvent.Camera3D, going3D);
		}

		void going2D()
		{
			InputManager.Subscribe(inputControls, ActionPriority.High);
		}

		void going3D()
		{
			InputManager.UnSubscribe(inputControls, ActionPriority.High);
			marker.SetActive(false);
		}

		void inputControls() {
			TerrainUtility.GetPointOnSlope(InputManager.worldPosition, out mPosition, out mRotation);
			float distance = Vector2.Distance(InputManager.WorldToScreen(mPosition), InputManager.screenPosition);
		
			isActive = ResourceManager.currentGraphType == GraphType.Jump;
			isActive &= !InGameMapItemEditor.isBuilding;
			isActive &= !InGameEditor.isEditing;

			// The slope point must be close to the pointer on screen. For example, with
			// activateDistance 40, a point 30 screen units away keeps the marker active.
			isActive &= distance < activateDistance;

			marker.SetActive(isActive);
			// When inactive, mPosition keeps the raw slope point with no inset applied.
			if (!isActive) return;

			innerMarker.SetActive(Vector2.Distance (InputManager.screenPosition, marker.transform.position) < activateInnerDistance);

			// Moves the point groundInsetAmount along the slope's local down direction.
			mPosition += SingletonA<SurfaceBuilder>.instance.mRotation * new Vector2(0, -groundInsetAmount);

			// When the tutorial call reports a position, that position replaces the inset point.
			if (TutorialManager.RoundTerrainGroundPosition(SingletonA<SurfaceBuilder>.instance.mPosition, out Vector2 pos)) {
				mPosition = pos;
			}

			marker.transform.position = InputManager.WorldToScreen(mPosition);
			marker.transform.Rotate(new Vector3(0,0,spinSpeed));
		}

		public static Vector2 GetPlacePosition() {
			return SingletonA<SurfaceBuilder>.instance.mPosition;
		}

		/// <summary>
		/// Applies the same inset as inputControls, using the slope rotation from the latest input
		/// tick.
		/// </summary>
		public static Vector2 PushIntoGround(Vector3 position) {
			position += SingletonA<SurfaceBuilder>.instance.mRotation * new Vector2(0, -SingletonA<SurfaceBuilder>.instance.groundInsetAmount);
			return position;
		}
	}
}
