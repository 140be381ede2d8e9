/*
 * A game mode that runs the built level. On init it turns off selection, subscribes its input
 * handler, announces entry, moves the camera to 3D, selects the first rider, turns off the toolbox
 * and starts the environment sound. While active, input can deselect, toggle pause or the stress
 * indicator, or return to the builder, and the skybox rotates on each input tick. A level-complete
 * event shows the passed screen once per run and records completion for campaign levels. Finish
 * reverses the init steps and hides that screen.
 */
using UnityEngine;
using CarriedAway.UI;
using CarriedAway.InputControls;
using CarriedAway.Core;

namespace CarriedAway.Simulation {
	public class SimulationMode : GameMode {
		/// <summary>
		/// Stops repeated level-complete events in one run from showing the screen more than once.
		/// It is reset in init.
		/// </summary>
		private bool mLevelOver = false;
		public LevelComplete levelPassed;
    public GameObject actionBlocker;

		public static bool canPlay {
			get {
				return true;
			}
		}

		/// <summary>
		/// These listeners stay registered for as long as the component is enabled, whether or not
		/// this mode is the active one.
		/// </summary>
		void OnEnable()
		{
			EventManager.StartListening(GameEvent.LevelComplete, levelComplete);
			EventManager.StartListening(GameEvent.Resumed, startSFX);
			EventManager.StartListening(GameEvent.Paused, stopSFX);
		}

		void OnDisable()
		{
			EventManager.StopListening(GameEvent.LevelComplete, levelComplete);
			EventManager.StopListening(GameEvent.Resumed, startSFX);
			EventManager.StopListening(GameEvent.Paused, stopSFX);
		}

		protected override void init()
		{
			mLevelOver = false;
			Selection.SelectionBox.CanSelect = false;
			InputManager.Subscribe(inputControls, ActionPriority.Medium);
			EventManager.TriggerEvent(GameEvent.SimulationModeEntering);
			CameraControls.CameraController.instance.Go3D(CameraControls.CameraController.instance.timeTakenToLerp);
			Riders.RiderMovement.SelectFirstRider();
			ToolBoxManager.TurnOff();
			startSFX();
		}

		void inputControls() {
			if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.CLICK)) {
				Selection.SelectionBox.Deselect();
			}

			if (InputManager.GetControl(InputControl.Pause, InputEventType.DOWN)) {
				TimeManager.TogglePause();
			}

			if (InputManager.GetControl(InputControl.ToggleStress, InputEventType.DOWN)) {
				Builder.Graph.instance.ForceIndicatorToggle();
			}

			// Unlike cancel below, stopping sets IgnoreLoad before it returns to the builder.
			if (InputManager.GetControl(InputControl.StartStopSimulation, InputEventType.DOWN)) {
				StopSimulation();
				InputManager.UseControl(InputControl.StartStopSimulation);
			}

      if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN)) {
        GameModeManager.SetGameMode(GameModeType.Builder);
        InputManager.UseControl(InputControl.CancelCurrentOperation);
      }

			rotateSkyBox();
		}

		protected override void doUpdate() {
			Analytics.AnalyticsTracker.SimulationUpdate();
		}

		protected override void finish()
		{
			InputManager.UnSubscribe(inputControls, ActionPriority.Medium);
			Selection.SelectionBox.CanSelect = true;
			EventManager.TriggerEvent(GameEvent.SimulationModeExiting);
			stopSFX();
			levelPassed.Hide();
		}

		public void StopSimulation() {
			Builder.InGameEditor.IgnoreLoad = true;
			GameModeManager.SetGameMode(GameModeType.Builder);
		}

		public override bool readyToInit()
		{
			// canPlay always returns true, so this mode is always ready to initialize.
			return SimulationMode.canPlay;
		}

		void levelComplete() {
			if (mLevelOver) return;
			mLevelOver = true;
			if (Sandbox.MapEditor.currentMapSave.isCampaignLevel) {
				Sandbox.MapEditor.currentMapSave.LevelComplete();
			}
			levelPassed.Show();
		}

		void startSFX()
		{
			Sandbox.LevelSettingsEditorMode.instance.styleSettings.environmentStyle.PlaySFX();
		}

		void stopSFX()
		{
			Sandbox.LevelSettingsEditorMode.instance.styleSettings.environmentStyle.StopSFX();
		}

		void rotateSkyBox()
		{
			Sandbox.LevelSettingsEditorMode.instance.styleSettings.environmentStyle.RotateSkyBox();
		}
	}
}
