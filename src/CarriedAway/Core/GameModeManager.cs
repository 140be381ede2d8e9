/*
 * Keeps one GameMode component per GameModeType and moves the game between them. Awake builds the
 * lookup from every GameMode that Unity has loaded. Start initialises whichever mode the current
 * type names, and Update forwards each frame to that mode's DoUpdate unless the type is None.
 * SetGameMode handles the switch: the tutorial may veto it, except a switch to MainMenu, and the
 * target mode must report it is ready. It then unpauses time, finishes the current mode,
 * initialises the target and reports the action to the tutorial. FinishCurrentGameMode ends the
 * current mode and sets the type to None, so Update stops driving any mode.
 */
using CarriedAway.Sandbox;
using CarriedAway.Tutorials;
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Core
{
	public class GameModeManager : SingletonB<GameModeManager>
	{
		/// <summary>
		/// Key into mAllGameModes for the running mode; None means no mode is updated each frame.
		/// </summary>
		private GameModeType mCurrentGameModeType;
		/// <summary>
		/// Filled once in findAllGameModes, keyed by each component's own type field;
		/// Dictionary.Add throws if two components share a type.
		/// </summary>
		private Dictionary<GameModeType, GameMode> mAllGameModes;
		private GameMode mBuilder;
		private GameMode mMapEditor;
		private GameMode mSimulation;
		private GameMode mMainMenu;

		public static GameModeType CurrentGameModeType
		{
			get
			{
				return instance.mCurrentGameModeType;
			}
			set
			{
				instance.mCurrentGameModeType = value;
			}
		}

		//get current GameMode
		private GameMode mCurrentGameMode
		{
			get
			{
				return getGameMode(mCurrentGameModeType);
			}
		}

		private void Awake()
		{
			findAllGameModes();
		}

		private void Start()
		{
			// Start runs after every Awake, so the lookup exists here; it initialises whatever
			// type the field holds at this moment.
			mCurrentGameMode.Init();
		}

		private void Update()
		{
			// After FinishCurrentGameMode, no mode runs until SetGameMode initialises one.
			if (CurrentGameModeType == GameModeType.None)
				return;
			mCurrentGameMode.DoUpdate();
		}

		public void ToBuilder()
		{
			SetGameMode(GameModeType.Builder);
		}

		public void ToSimulation()
		{
			SetGameMode(GameModeType.Simulation);
		}

		public void ToMapEditor()
		{
			SetGameMode(GameModeType.MapEditor);
		}

		public void ToMainMenu()
		{
			SetGameMode(GameModeType.MainMenu);
		}

		public static void FinishCurrentGameMode()
		{
			instance.mCurrentGameMode.Finish();
			// With the type at None, the next SetGameMode only calls Init on the target, because
			// the current mode was already finished here.
			CurrentGameModeType = GameModeType.None;
		}

		//changes the game mode
		public static void SetGameMode(GameModeType gameModeType)
		{
			// MainMenu passes even when the tutorial blocks the change, so the player can always
			// leave to the menu.
			if (TutorialManager.BlockGameModeChange(gameModeType) && gameModeType != GameModeType.MainMenu)
			{
				return;
			}

			GameMode newGameMode = instance.getGameMode(gameModeType);
			//check if new mode ready to init
			if (!newGameMode.readyToInit())
				return;

			// Reached only when both checks pass, so a refused switch leaves the pause state and
			// the running mode untouched.
			TimeManager.UnPause();
			// Each branch finishes the current mode before initialising the target; choosing the
			// mode already running restarts it with Finish then Init.
			if (instance.mCurrentGameModeType == GameModeType.None)
			{
				switch (gameModeType)
				{
					case GameModeType.Builder:
						instance.mBuilder.Init();
						break;
					case GameModeType.MapEditor:
						instance.mMapEditor.Init();
						break;
					case GameModeType.Simulation:
						instance.mSimulation.Init();
						break;
					case GameModeType.MainMenu:
						instance.mMainMenu.Init();
						break;
				}
			}
			else if (instance.mCurrentGameModeType == GameModeType.Builder)
			{
				instance.mBuilder.Finish();
				switch (gameModeType)
				{
					case GameModeType.Builder:
						instance.mBuilder.Init();
						break;
					case GameModeType.MapEditor:
						instance.mMapEditor.Init();
						break;
					case GameModeType.Simulation:
						instance.mSimulation.Init();
						break;
					case GameModeType.MainMenu:
						instance.mMainMenu.Init();
						break;
				}
			}
			else if (instance.mCurrentGameModeType == GameModeType.MapEditor)
			{
				instance.mMapEditor.Finish();
				switch (gameModeType)
				{
					case GameModeType.MapEditor:
						instance.mMapEditor.Init();
						break;
					case GameModeType.Builder:
						instance.mBuilder.Init();
						break;
					case GameModeType.Simulation:
						// MapEditor to Simulation passes through a Builder Init and Finish first,
						// so Builder's setup and teardown run between the editor and the
						// simulation.
						instance.mBuilder.Init();
						instance.mBuilder.Finish();
						instance.mSimulation.Init();
						break;
					case GameModeType.MainMenu:
						instance.mMainMenu.Init();
						break;
				}
			}
			else if (instance.mCurrentGameModeType == GameModeType.Simulation)
			{
				instance.mSimulation.Finish();
				switch (gameModeType)
				{
					case GameModeType.Simulation:
						instance.mSimulation.Init();
						break;
					case GameModeType.Builder:
						instance.mBuilder.Init();
						break;
					case GameModeType.MapEditor:
						// Simulation to MapEditor likewise runs Builder Init and Finish before the
						// editor starts.
						instance.mBuilder.Init();
						instance.mBuilder.Finish();
						instance.mMapEditor.Init();
						break;
					case GameModeType.MainMenu:
						instance.mMainMenu.Init();
						break;
				}
			}
			else if (instance.mCurrentGameModeType == GameModeType.MainMenu)
			{
				instance.mMainMenu.Finish();
				switch (gameModeType)
				{
					case GameModeType.Builder:
						instance.mBuilder.Init();
						break;
					case GameModeType.MapEditor:
						// From the main menu, the editor is entered through
						// MapEditor.instance.LoadSandbox instead of calling mMapEditor.Init here.
						MapEditor.instance.LoadSandbox();
						break;
					case GameModeType.Simulation:
						instance.mSimulation.Init();
						break;
					case GameModeType.MainMenu:
						instance.mMainMenu.Init();
						break;
				}
			}
			// Reported after every switch that got past the checks, a same-mode restart included.
			TutorialManager.ActionPassed();
		}

		//returns the Gamemode script that has the given GameModeType
		private GameMode getGameMode(GameModeType gameMode)
		{
			// A type with no registered component throws KeyNotFoundException.
			return mAllGameModes[gameMode];
		}

		//find all the gameMode scripts
		private void findAllGameModes()
		{
			// Resources.FindObjectsOfTypeAll also returns inactive objects, so modes whose
			// GameObjects are disabled are still found.
			List<GameMode> lAllGameModes = new List<GameMode>(Resources.FindObjectsOfTypeAll<GameMode>());
			mAllGameModes = new Dictionary<GameModeType, GameMode>();
			lAllGameModes.ForEach((e) =>
			{
				mAllGameModes.Add(e.type, e);
			});
			// All four types must be present here, or Awake throws before any mode can run.
			mBuilder = getGameMode(GameModeType.Builder);
			mMapEditor = getGameMode(GameModeType.MapEditor);
			mSimulation = getGameMode(GameModeType.Simulation);
			mMainMenu = getGameMode(GameModeType.MainMenu);
		}
	}
}
