/*
 * Runs the map editor as a game mode and moves whole maps in and out of the editing tools. Loading
 * pushes a MapSave's terrain, map items, level settings and objectives into the static edit modes,
 * and saving pulls them back out into currentMapSave before writing it to disk. Animated loads are
 * chained through MapHiderShower.doneEvent: each step sets the callback before starting a hide or
 * show, and the callback runs when that move ends. Static lockMode lets a single MapEditorMode
 * claim exclusive use of the editor until it unlocks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CarriedAway.Core;
using CarriedAway.UI;
using CarriedAway.InputControls;
using CarriedAway.CameraControls;
using CarriedAway.Selection;
using CarriedAway.Builder;
using CarriedAway.LevelSelect;
using CarriedAway.TerrainGeneration;
using CarriedAway.Steam.Workshop;
using CarriedAway.MainMenu;

namespace CarriedAway.Sandbox
{
    public class MapEditor : GameMode
    {
        /// <summary>
        /// Marks the first init so that it can hand control straight to the main menu.
        /// </summary>
        private void Awake()
        {
            firstLoad = true;
        }

		public static string autosaveFilename = "Autosave";

		private static MapEditor mapEditor;
		
		public Transform mapParent;
		public InGameEditor inGameEditor;
		
		private static int mTowerCollidersLayer = -1;
		private static int mGameItemColliderLayer = -1;
		private MapSave mCurrentMap;

		public static UnityAction selectionCallback;

		public PlayTerrainBlock foreground;
		public MountainGenerator backgroundMountains;
		public WorkshopItemPopup workshopUploadPanel;

		private static MapEditorMode lockMode;
		public MapSave mainMenuMap;
		public PisteMapViewer pisteMap;

		private bool firstLoad;
		
		/// <summary>
		/// Finds the component lazily and caches it. Throws rather than returning null, so callers
		/// can dereference the result directly.
		/// </summary>
		public static MapEditor instance
		{
			get
			{
				if(mapEditor == null)
				{
					mapEditor = GameObject.FindObjectOfType<MapEditor>();
				}
				
				if(mapEditor == null)
				{
					throw(new System.Exception("Map Editor script not attached to any gameobject"));
				}
				
				return mapEditor;
			}
		}

		/// <summary>
		/// The getter never returns null: if no map is set, it creates and stores an empty MapSave,
		/// so even a read can replace a null map.
		/// </summary>
		public static MapSave currentMapSave
		{
			set
			{
				instance.mCurrentMap = value;
			}
			get
			{
				if(instance.mCurrentMap == null)
				{
					instance.mCurrentMap = ScriptableObject.CreateInstance<MapSave>();
				}
				
				return instance.mCurrentMap;
			}
		}

		/// <summary>
		/// Caches a single-bit layer mask, with -1 meaning not yet computed. If "map" were layer 8,
		/// the mask would be 1 &lt;&lt; 8 = 256.
		/// </summary>
		public static int towerCollidersLayer
		{
			get
			{
				if(mTowerCollidersLayer == -1)
				{
					mTowerCollidersLayer = 1 << LayerMask.NameToLayer("map");
				}
				
				return mTowerCollidersLayer;
			}
		}

		public static int gameItemCollsionLayer
		{
			get
			{
				if (mGameItemColliderLayer == -1)
				{
					mGameItemColliderLayer = 1 << LayerMask.NameToLayer("gameCollisionItems");
				}
				
				return mGameItemColliderLayer;
			}
		}

		/// <summary>
		/// selectionCallback is passed by value here, so assigning it later does not change what
		/// the selection box holds.
		/// </summary>
		protected override void init()
		{
			InputManager.Subscribe(inputControls, ActionPriority.Medium);
			SelectionBox.AddSelectionTypeAndAction(typeof(MapItem), selectionCallback); 

	        Graph.ChangeToMode(GraphType.None);
			UndoManager.Clear();

            EventManager.TriggerEvent(GameEvent.MapEditorEntering);

			// Only the first init switches to the main menu; firstLoad is cleared so later inits
			// stay in the editor.
			if (firstLoad)
			{
				GameModeManager.SetGameMode(GameModeType.MainMenu);
				firstLoad = false;
			}
		}

		/// <summary>
		/// Blocks entry while the current map is edit-locked; actualLoad sets that flag.
		/// </summary>
		public override bool readyToInit()
		{
			return !currentMapSave.editLock;
		}

		protected override void doUpdate()
		{
		}

		protected override void finish()
		{
			InputManager.UnSubscribe(inputControls, ActionPriority.Medium);
			SelectionBox.RemoveSelectionTypeAndAction(typeof(MapItem), selectionCallback); 

			// A map with no name would have no file name, so it is saved under the autosave name.
			if(string.IsNullOrEmpty(currentMapSave.levelNameNonTranslated))
			{
				currentMapSave.levelNameNonTranslated = MapEditor.autosaveFilename;
				// save() takes the name from the level-name label, so the label gets it too (as in SaveAsButton).
				LevelSettingsEditorMode.instance.levelName.text = currentMapSave.levelNameNonTranslated;
			}

			// Failures are only logged, so the exiting event below still fires when the save
			// throws.
			try{
				Save();
			}
			catch
			{
				Debug.Log("Had problems saving!");
			}

            EventManager.TriggerEvent(GameEvent.MapEditorExiting);
		}

		private void inputControls()
		{
			if(InputManager.GetControl(InputControl.Undo, InputEventType.DOWN, false, false))
			{
				Undo();
			}
			if(InputManager.GetControl(InputControl.Redo, InputEventType.DOWN, false, false))
			{
				Redo();
			}

			if(InputManager.GetControl(InputControl.SandboxToBuilder, InputEventType.DOWN, false, false))
			{
				GameModeManager.instance.ToBuilder();
			}

			// Marking the control used stops other input handlers from acting on the same press.
			if(InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, false, false))
			{
				UIPopupManager.ExitToMainMenu();
				InputManager.UseControl(InputControl.CancelCurrentOperation);
			}
		}

		public void Undo()
		{
			// Deselecting first means undo and redo never act while an item is still selected.
			BuildEditMode.Deselect();
			UndoManager.Undo();
		}

		public void Redo()
		{
			BuildEditMode.Deselect();
			UndoManager.Redo();
		}

		public void SaveAsButton()
		{
			SaveDialog save = UIPopupManager.GiveMeSaveBox();
			save.button1Label = "Cancel";
			save.button2Label = "Save";

			save.button1Callback = ()=>{save.Hide();};
			save.initFilename = currentMapSave.levelNameNonTranslated;

			save.button2Callback = () =>{
		
				// Strips every leading '$', so "$$Valley" becomes "Valley"; characters later in
				// the name are kept.
				currentMapSave.levelNameNonTranslated = save.fileName.TrimStart(new char[]{'$'});

				LevelSettingsEditorMode.instance.levelName.text = currentMapSave.levelNameNonTranslated;

				Save();
				save.Hide();
			};

			save.OnShow();
		}

		public void SaveButton()
		{
			// An unnamed or autosave map goes through Save As so that it gets a real name; any
			// other map is saved again in place.
			if(string.IsNullOrEmpty(currentMapSave.levelNameNonTranslated) || currentMapSave.levelNameNonTranslated == MapEditor.autosaveFilename)
			{
				SaveAsButton();
			}
			else
			{
				Save();
			}
		}

		public void UploadButton()
		{
			workshopUploadPanel.Show();
		}

		public void LoadButton()
		{
			LoadDialog loadBox = UIPopupManager.GiveMeLoadBox();
			loadBox.title ="Load Map";
			loadBox.button1Label ="Cancel";
			loadBox.button2Label ="Load";
			loadBox.path="saves/";
			loadBox.filter="*";

			loadBox.button1Callback = ()=>{loadBox.Hide();};
			// Both buttons only close the dialog; loading happens on a file click.
			loadBox.button2Callback = ()=>{ loadBox.Hide();};
			loadBox.fileClickCallback = () =>{
				
				load(loadBox.selectedFile);
				
			};

			loadBox.OnShow();
		}

		public static void Save()
		{
			instance.save();
		}

		/// <summary>
		/// A null selection does nothing. The extension is dropped before loading, so "Valley.map"
		/// is passed as "Valley".
		/// </summary>
		private void load(FileInfo fi)
		{
			if(fi == null)
			{
				return;
			}
			var toLoad = ScriptableObject.CreateInstance<MapSave>();
			toLoad.LoadFromDisk(Path.GetFileNameWithoutExtension(fi.Name));
			instantLoad(toLoad);
		}

		/// <summary>
		/// Only starts the transition: the actual load runs as doneEvent after the hide animation
		/// ends.
		/// </summary>
		public void Load(MapSave ms, GameModeType gameModeType, bool editLock)
		{
			CameraController.GoFarAway();

			MapHiderShower.doneEvent = ()=>{actualLoad(ms, gameModeType, editLock);};

			UIHider.Hide();

			MapHiderShower.Hide();

            AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);
		}

		/// <summary>
		/// Swaps in the main menu map at once with no animation, clearing both the unqualified
		/// UndoManager and the Builder one.
		/// </summary>
		public void InstantLoadMainMenu()
		{
			currentMapSave = mainMenuMap;

			Graph.Clear();
			UndoManager.Clear();
			CarriedAway.Builder.UndoManager.Clear();
			CarriedAway.Builder.InGameMapItemEditor.Clear();

			LevelSettingsEditorMode.Load(currentMapSave.levelSettings, string.Empty);

			TerrainEditMode.Load(currentMapSave.terrainData, false);
			BuildEditMode.Load(currentMapSave.mapItems);

			CameraController.instance.Go3D(CameraController.instance.timeTakenToLerp, false);

			EventManager.TriggerEvent(GameEvent.MapLoaded);
		}

		/// <summary>
		/// Works in two stages: when the hide ends, the map is swapped while out of view, and a
		/// second doneEvent is set before Show so that the UI and input come back only when the
		/// show ends.
		/// </summary>
		public void LoadMainMenu()
		{
			MapHiderShower.doneEvent = ()=>{
				
				MapHiderShower.InstantShow();
				currentMapSave = mainMenuMap;
				
				Graph.Clear();
				UndoManager.Clear();
				CarriedAway.Builder.UndoManager.Clear();
				CarriedAway.Builder.InGameMapItemEditor.Clear();
				
				LevelSettingsEditorMode.Load(currentMapSave.levelSettings, string.Empty);
				
				TerrainEditMode.Load(currentMapSave.terrainData, false);
				BuildEditMode.Load(currentMapSave.mapItems);
				
				MapHiderShower.InstantHide();

				MainMenuGameMode.instance.PlaceCameraAutomatic(MapHiderShower.instance.timeForShow);
				MapHiderShower.doneEvent = ()=>{
					
					EventManager.TriggerEvent(GameEvent.LevelTransitionEnd);
					UIHider.Show();
					InputManager.ignoreInput = false;

                    MainMenuGameMode.instance.OnLoaded();
				};
				
				MapHiderShower.Show();
				AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);
			};
			
			UIHider.Hide();

            pisteMap.Hide();

			InputManager.ignoreInput = true;
            CameraController.CAMERALOCK = true;

            CameraController.GoFarAway();
			
			MapHiderShower.Hide();
			AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);
		}

		/// <summary>
		/// Uses the same two-stage transition as LoadMainMenu, but ends the current mode, builds a
		/// blank map and calls Init once the show completes.
		/// </summary>
		public void LoadSandbox()
		{
			MapHiderShower.doneEvent = ()=>{
				GameModeManager.FinishCurrentGameMode();

				NewMap();
				
				MapHiderShower.InstantHide();

				CameraController.ComeBackIn();

				MapHiderShower.doneEvent = ()=>{
					EventManager.TriggerEvent(GameEvent.LevelTransitionEnd);
					UIHider.Show();
                    Init();
					InputManager.ignoreInput = false;
					CameraController.CAMERALOCK = false;
                    EventManager.TriggerEvent(GameEvent.MapLoaded);
				};

				MapHiderShower.Show();
				AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);
			};
			
			UIHider.Hide();

            pisteMap.Hide();

			InputManager.ignoreInput = true;
            CameraController.CAMERALOCK = true;

            CameraController.GoFarAway();
			
			MapHiderShower.Hide();
			AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);
		}

		private void actualLoad(MapSave ms, GameModeType gameModeType, bool editLock)
		{
			// The running mode is finished before any map data is replaced.
			GameModeManager.FinishCurrentGameMode();

			MapHiderShower.InstantShow();
			ms.LoadFromDisk();

			currentMapSave = ms;

			Graph.Clear();
			UndoManager.Clear();

			LevelSettingsEditorMode.Load(currentMapSave.levelSettings, currentMapSave.isCampaignLevel ? currentMapSave.levelNameTranslated : string.Empty);

			TerrainEditMode.Load(currentMapSave.terrainData, false);
			BuildEditMode.Load(currentMapSave.mapItems);
			Objectives.ObjectiveController.Load(currentMapSave);

			Graph.Load(currentMapSave);
			InGameMapItemEditor.Load(currentMapSave);
			CarriedAway.Builder.Grid.TemporaryDisable();
			
			// Set after LoadFromDisk, so the caller's value wins over anything read from the file.
			currentMapSave.editLock = editLock;

			InputManager.ignoreInput = true;
            CameraController.CAMERALOCK = true;
            MapHiderShower.InstantHide();

			CameraController.ComeBackIn();

            EventManager.TriggerEvent(GameEvent.LevelTransitionBegin);

			MapHiderShower.Show();
			AkSoundEngine.PostEvent("Play_Level_Transition", this.gameObject);

			// Assigned after Show() has started. This relies on the move not finishing inside that
			// call, which holds only while timeForShow is positive.
			MapHiderShower.doneEvent = ()=>{
				
				EventManager.TriggerEvent(GameEvent.LevelTransitionEnd);
				UIHider.Show();
				InputManager.ignoreInput = false;
				CameraController.CAMERALOCK = false;
				GameModeManager.SetGameMode(gameModeType);
				EventManager.TriggerEvent(GameEvent.MapLoaded);
			};

		}

		/// <summary>
		/// Loads with no transition and no change of game mode, for picks made in the editor's own
		/// load dialog.
		/// </summary>
		private void instantLoad(MapSave ms)
		{
			ms.LoadFromDisk();
			
			currentMapSave = ms;
			
			Graph.Clear();
			UndoManager.Clear();
			InGameMapItemEditor.Clear();

			LevelSettingsEditorMode.Load(currentMapSave.levelSettings, string.Empty);

			TerrainEditMode.Load(currentMapSave.terrainData, false);
			BuildEditMode.Load(currentMapSave.mapItems);
			Objectives.ObjectiveController.Load(currentMapSave);

            EventManager.TriggerEvent(GameEvent.MapLoaded);
		}

		/// <summary>
		/// Collects the current state of each edit mode into currentMapSave and writes it to disk
		/// under the map's current name.
		/// </summary>
		private void save()
		{
			currentMapSave.terrainData = TerrainEditMode.Save();
			currentMapSave.mapItems = BuildEditMode.Save();
			currentMapSave.levelSettings = LevelSettingsEditorMode.Save();
			Objectives.ObjectiveController.Save(currentMapSave);

			currentMapSave.SaveToDisk();
		}

		/// <summary>
		/// Takes a snapshot into a fresh MapSave without objectives and never writes it to disk;
		/// currentMapSave is left unchanged.
		/// </summary>
		public static MapSave TempSave()
		{
			MapSave save = ScriptableObject.CreateInstance<MapSave>();
			save.terrainData = TerrainEditMode.Save();
			save.mapItems = BuildEditMode.Save();
			save.levelSettings = LevelSettingsEditorMode.Save();
			return save;
		}

		/// <summary>
		/// Clears every editor and reseeds the terrain. It then stores the cleared state in a new
		/// MapSave, so a save made right away writes a blank map.
		/// </summary>
		public void NewMap()
		{
			LevelSettingsEditorMode.Clear();

			foreground.RandomSeed();
			backgroundMountains.RandomSeed();
			
			BuildEditMode.Clear();
			TerrainEditMode.Clear();
			Graph.Clear();
			InGameMapItemEditor.Clear();

			currentMapSave = ScriptableObject.CreateInstance<MapSave>();
			currentMapSave.terrainData = TerrainEditMode.Save();
			currentMapSave.mapItems = BuildEditMode.Save();
			currentMapSave.levelSettings = LevelSettingsEditorMode.Save();
		}

		/// <summary>
		/// True when no mode holds the lock or when the caller is the holder.
		/// </summary>
		public static bool CanIDoStuff(MapEditorMode mode)
		{
			return (lockMode == null || mode == lockMode);
		}

		/// <summary>
		/// Overwrites any existing holder without asking it.
		/// </summary>
		public static void StealLock(MapEditorMode mode)
		{
			lockMode = mode;
		}

		/// <summary>
		/// Only the holder can release the lock, so a mode that lost it cannot clear another mode's
		/// lock.
		/// </summary>
		public static void UnLockMe(MapEditorMode mode)
		{
			if(mode == lockMode)
			{
				lockMode = null;
			}
		}

		/// <summary>
		/// Enables or disables the Canvas components under this object; by default
		/// GetComponentsInChildren skips inactive objects.
		/// </summary>
		public static void ShowUI(bool value)
		{
			List<Canvas> canvii = new List<Canvas>(instance.GetComponentsInChildren<Canvas>());
			
			foreach(Canvas c in canvii)
			{
				c.enabled = value;
			}
		}
    }
}
