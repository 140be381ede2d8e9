/*
 * Runs the main menu. On init it raises the map-unloaded event, shows the home screen and
 * subscribes a cancel handler that asks before quitting. On the first load only, it moves
 * non-empty graph data in every level save into that save's level data, loads the menu map
 * instantly and places the camera at the home view; later inits use the normal menu load. Moving
 * between the home screen and the workshop records the mode, swaps the button groups, moves the
 * camera, and adds or removes a High-priority cancel handler for the workshop. finish removes both
 * handlers, shows the main canvas again, unlocks the camera and raises the exit event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Core;
using CarriedAway.CameraControls;
using CarriedAway.InputControls;
using CarriedAway.UI;
using System.Collections.Generic;
using CarriedAway.Sandbox;
using CarriedAway.Lang;

namespace CarriedAway.MainMenu
{
    /// <summary>
    /// The main menu gamemode, manages the camera and the menu screens
    /// </summary>
    public class MainMenuGameMode : GameMode
    {
        /// <summary>
        /// Cached result of the scene lookup done by instance.
        /// </summary>
        private static MainMenuGameMode mainMenu;
        /// <summary>
        /// When true, the first load clears save data once per VersionTracker.version. It is false
        /// here and nothing in this class sets it.
        /// </summary>
        private bool clearData = false;
        /// <summary>
        /// Returns the cached menu, searching the scene on first use. It throws rather than
        /// returning null when no MainMenuGameMode exists, so callers never need a null check.
        /// </summary>
        public static MainMenuGameMode instance
        {
            get
            {
                if (mainMenu == null)
                {
                    mainMenu = FindObjectOfType<MainMenuGameMode>();
                }
                if (mainMenu == null)
                {
                    throw new System.Exception("Main menu game mode script not attached to any gameobject");
                }
                return mainMenu;
            }
        }

        public Canvas mainCanvas;

        [Header("Homescreen")]
        public Canvas homeScreenCanvas;
        public GameObject homeScreenButtons;
        public CameraInformation homescreenCamera;
        public Animator pisteMapAnimator;

        [Header("Workshop")]
        public WorkshopCanvas workshopCanvas;
        public CameraInformation workshopCamera;

        public GameObject returnToHomescreenButton;

        [Header("Credits")]
        public GameObject credits;

        /// <summary>
        /// Localized text used as the quit dialog's title.
        /// </summary>
        public StringSet.LanguageKey quitAreYouSureSting;

        /// <summary>
        /// Records whether the menu is at the home screen or the workshop, so PlaceCameraAutomatic
        /// can return the camera to the current view.
        /// </summary>
        private mainMenuMode mode;
        /// <summary>
        /// Marks the first init, which runs the one-off save migration and the instant load instead
        /// of the normal one.
        /// </summary>
        private bool firstLoad = true;

        protected override void doUpdate()
        {

        }

        // Use this for initialization
        private void Awake()
        {
            MainMenuGameMode.instance.firstLoad = true;
        }

        protected override void init()
        {
            EventManager.TriggerEvent(GameEvent.MapUnloaded);
            homeScreenCanvas.gameObject.SetActive(true);
            InputManager.Subscribe(inputEvents, ActionPriority.Medium);
            if (firstLoad)
            {
                Debug.Log("Running GraphSave converter");
                // Each asset under Resources "Levels" is refreshed from disk before it is checked.
                List<MapSave> allSaves = new List<MapSave>(Resources.LoadAll<MapSave>("Levels"));
                int count = 0;
                allSaves.ForEach(e =>
                {
                    e.LoadFromDisk();
                    if (e.graphSave != null)
                    {
                        // A save is migrated if any of its three lists has entries. For example, 0
                        // nodes, 0 links and 3 wheels still move the graph into levelSave, write
                        // it to disk and add 1 to the count. A graph that is present but fully
                        // empty stays where it is.
                        if (e.graphSave.nodes.Count > 0 || e.graphSave.links.Count > 0 || e.graphSave.wheels.Count > 0)
                        {
                            e.levelSave.graphSave = e.graphSave;
                            e.graphSave = null;
                            e.SaveToDisk();
                            count++;
                        }
                    }
                });
                Debug.LogFormat("Saved {0} graph saves!", count);
                MapEditor.instance.InstantLoadMainMenu();
                OnLoaded();
                // A time of 0 places the camera at the home view without animating, and there is
                // no callback to run.
                PlaceCamera(0f, homescreenCamera, null);
                firstLoad = false;
                if (clearData)
                {
                    // The key includes the version, so the clear runs once per version. A missing
                    // key reads as 1 (clear), and the key is then stored as 0.
                    string clearKey = "CLEAR" + VersionTracker.version;
                    if (PlayerPrefs.GetInt(clearKey, 1) == 1)
                    {
                        SettingsManager.ClearSaveDataStatic();
                        PlayerPrefs.SetInt(clearKey, 0);
                        PlayerPrefs.Save();
                    }
                }
            }
            else
            {
                MapEditor.instance.LoadMainMenu();
            }

        }

        void inputEvents()
        {
            if (InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN))
            {
                // Cancel from the home screen opens a yes/no box. No only hides it, while Yes
                // hides it and then quits.
                YesNoDialog yesNo = UIPopupManager.GiveMeYesNoBox();
                yesNo.title = quitAreYouSureSting.Get();
                yesNo.noCallback = delegate
                {
                    yesNo.Hide();
                };
                yesNo.yesCallback = delegate
                {
                    yesNo.Hide();
                    CloseApplication();
                };
                yesNo.OnShow();
            }
        }

        /// <summary>
        /// Sets time to normal speed, hides the main canvas and announces that the menu is being
        /// entered. finish reverses the canvas and the event.
        /// </summary>
        public void OnLoaded()
        {
            TimeManager.SetSpeed(TimeManager.normalSpeed);
            hideUI();
            EventManager.TriggerEvent(GameEvent.MainMenuEntering);
        }

        protected override void finish()
        {
            InputManager.UnSubscribe(inputEvents, ActionPriority.Medium);
            // The workshop handler is removed here too, because leaving the menu from the workshop
            // never passes through GoToHomeScreen.
            InputManager.UnSubscribe(workshopInputEvents, ActionPriority.High);

            showUI();
            CameraController.CAMERALOCK = false;
            EventManager.TriggerEvent(GameEvent.MainMenuExiting);

        }


        /// <summary>
        /// Moves the camera back to the view that matches the current mode, over the given number
        /// of seconds.
        /// </summary>
        public void PlaceCameraAutomatic(float timeTaken)
        {
            if (mode == mainMenuMode.homescreen)
            {
                GoToHomeScreen(timeTaken);
            }
            else if (mode == mainMenuMode.workshop)
            {
                GoToWorkshop(timeTaken);
            }
        }


        public void ToggleCredits()
        {
            credits.SetActive(!credits.activeSelf);
        }

        public void GoToWorkshop(float timeTaken = 0.6f)
        {
            // A request that arrives during a camera move is dropped, so mode, buttons and
            // subscriptions can't fall out of step with the camera.
            if(CameraController.instance.inTransition)
            {
                return;
            }
            mode = mainMenuMode.workshop;
            homeScreenButtons.SetActive(false);
            // The return button and the workshop contents appear only when the camera move
            // finishes. The home buttons are hidden at once.
            UnityEngine.Events.UnityAction callback = delegate {
                returnToHomescreenButton.SetActive(true);   
                workshopCanvas.LoadWorkshop();
            };
            PlaceCamera(timeTaken, workshopCamera, callback);
            InputManager.Subscribe(workshopInputEvents, ActionPriority.High);
        }

        public void GoToHomeScreen(float timeTaken = 0.6f)
        {
            if (CameraController.instance.inTransition)
            {
                return;
            }
            mode = mainMenuMode.homescreen;
            returnToHomescreenButton.SetActive(false);

            UnityEngine.Events.UnityAction callback = delegate {
                homeScreenButtons.SetActive(true);
            };
            PlaceCamera(timeTaken, homescreenCamera, callback);
            InputManager.UnSubscribe(workshopInputEvents, ActionPriority.High);
        }

        void workshopInputEvents()
        {
            if(InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN))
            {
                GoToHomeScreen();
                // Marks the cancel control as used once the return to the home screen has started.
                InputManager.UseControl(InputControl.CancelCurrentOperation);
            }
        }

        void hideUI()
        {
            mainCanvas.gameObject.SetActive(false);
        }

        void showUI()
        {
            mainCanvas.gameObject.SetActive(true);
        }

        /// <summary>
        /// Moves to the home view only and takes no callback. The overload below takes any target
        /// and an optional callback run when the move ends.
        /// </summary>
        public void PlaceCamera(float time)
        {
            if (homescreenCamera == null)
            {
                return;
            }
            CameraController.CAMERALOCK = true;
            CameraController.instance.LoadCameraInformation(CameraController.instance.perspectiveSettings.FieldOfView, homescreenCamera, time);
        }

        public void PlaceCamera(float time, CameraInformation camInfo, UnityEngine.Events.UnityAction callback = null)
        {
            // The check looks at homescreenCamera, not camInfo, so a missing home view stops every
            // move made through this overload.
            if (homescreenCamera == null)
            {
                return;
            }
            CameraController.CAMERALOCK = true;
            CameraController.instance.LoadCameraInformation(CameraController.instance.perspectiveSettings.FieldOfView, camInfo, time, callback);
        }

        /// <summary>
        /// Called from the Yes button of the quit dialog.
        /// </summary>
        public void CloseApplication()
        {
            Application.Quit();
        }
    }
}
