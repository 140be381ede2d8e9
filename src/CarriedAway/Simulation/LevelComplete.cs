/*
 * Drives the level-complete panel. After a short realtime delay, Show plays its animation and
 * picks a navigation button from the kind of map being played. It then fills the leaderboard and
 * score and builds one medal per active objective. A coroutine reveals the medals one at a time,
 * and the trophy appears after the last one if all objectives are complete. While shown, the panel
 * takes input at high priority so that cancel closes it; Hide undoes the activation and the
 * subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CarriedAway.Objectives;
using CarriedAway.Leaderboards;
using CarriedAway.Sandbox;
using CarriedAway.InputControls;
using CarriedAway.GIF;
using CarriedAway.Analytics;
using CarriedAway.Core;
using CarriedAway.LevelSelect;
using CarriedAway.Steam.Workshop;
using CarriedAway.Builder;

namespace CarriedAway.Simulation
{
    public class LevelComplete : MonoBehaviour
    {

        public LeaderboardGO leaderboard;
        public Text scoreText;
        public Image levelTypeIcon;
        public Image levelDifficultyIcon;
        public GameObject mainPanel;
        public GameObject scorePanel;
        public GIFRecorderManager replayPanel;
        public Button pistemapButton;
        public Button backToWorkshopButton;
        public Button uploadToWorkshopButton;
        public Button scoreButton;
        public GameObject bunting;

        public Medal medalPrefab;
        private List<Medal> medals = new List<Medal>();
        
        public GameObject trophy;
        public GameObject medalPanel;
        public float timeBetweenMedals;
        public float startWaitTime;

        public Animator animator;

        public void Show()
        {
            gameObject.SetActive(true);

            // The score button works only for campaign levels and workshop maps.
            scoreButton.interactable = MapEditor.currentMapSave.isCampaignLevel || MapEditor.currentMapSave is WorkshopSave;

            StartCoroutine(show());
        }

        IEnumerator show()
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so the delay still runs while the
            // simulation is paused or slowed.
            yield return new WaitForSecondsRealtime(0.5f);

            animator.SetTrigger( "LevelComplete" );
            // Activated again in case Hide ran during the delay.
            gameObject.SetActive(true);

            // All three buttons are hidden first so exactly one ends up visible. Workshop maps get
            // back-to-workshop, other campaign levels get the map button, and the rest get upload.
            backToWorkshopButton.gameObject.SetActive( false );
            pistemapButton.gameObject.SetActive( false );
            uploadToWorkshopButton.gameObject.SetActive( false );

            if (MapEditor.currentMapSave is WorkshopSave)
            { backToWorkshopButton.gameObject.SetActive(true); }
            else if (MapEditor.currentMapSave.isCampaignLevel)
            { pistemapButton.gameObject.SetActive(true); }
            else
            { uploadToWorkshopButton.gameObject.SetActive(true); }

            leaderboard.PopulateAroundMe(MapEditor.currentMapSave);
            // The score shown is the budget spent.
            scoreText.text = BudgetController.spent.ToString();

            AkSoundEngine.PostEvent( "Play_Star_Collect", gameObject );

            createMedals();

            getLevelIcon();

            bunting.SetActive(true);

            // Input is taken only after the delay, so cancel cannot close the panel before it
            // appears.
            InputManager.Subscribe(inputEvents, ActionPriority.High);
        }

        public void Hide()
        {
            animator.SetTrigger( "HideLevelComplete" );

            medalPanel.SetActive(false);
            bunting.SetActive(false);
            gameObject.SetActive(false);
            trophy.SetActive(false);

            InputManager.uiPanelHasFocus = false;

            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
        }

        void inputEvents()
        {
            // Consuming cancel keeps lower-priority subscribers from also acting on the same
            // press.
            if(InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN, true, false))
            {
                InputManager.UseControl(InputControl.CancelCurrentOperation);
                Hide();
            }
        }

        public void NextLevelButtonOnClick()
        {
            AnalyticsTracker.LevelComplete();
        }

        public void HideButtonOnClick()
        {
            Hide();
        }

        /// <summary>
        /// Closes the panel and then returns to the builder through the game mode manager.
        /// </summary>
        public void TryAgainButtonOnClick()
        {
            Hide();
            SingletonB<GameModeManager>.instance.ToBuilder();
        }

        /// <summary>
        /// Picks the show or hide trigger from the score panel's current visibility, and always
        /// closes the replay panel.
        /// </summary>
        public void ScoreButton()
        {
            if (scorePanel.activeSelf)
            {
                animator.SetTrigger( "HideScore" );
            }
            else
            {
                animator.SetTrigger( "ShowScore" );
            }
          
            replayPanel.ClosePanel();
        }

        public void ReplayButton()
        {
            scorePanel.SetActive(false);
            replayPanel.Toggle();
        }

        public void NextButton()
        {
            scorePanel.SetActive(false);
            replayPanel.ClosePanel();
            Hide();
        }

        void createMedals()
        {
            medalPanel.SetActive(true);
            // Medals from an earlier showing are destroyed first, so repeated Show calls don't
            // stack them.
            clearMedals();

            foreach(Objective objective in ObjectiveController.Objectives.FindAll(delegate (Objective e) { return e.active; }))
            {
                Medal medal = Instantiate(medalPrefab, medalPanel.transform, false);

                medal.Init(objective);

                medals.Add(medal);
            }

            StartCoroutine(showMedals());
        }

        void clearMedals()
        {
            foreach (Medal medal in medals)
            {
                Destroy(medal.gameObject);
            }

            medals.Clear();
        }

        /// <summary>
        /// Waits startWaitTime, then starts each medal timeBetweenMedals apart. For example, 1 s
        /// and 0.5 s with three medals start them at 1, 1.5 and 2 s, and the trophy check follows
        /// at 2.5 s.
        /// </summary>
        IEnumerator showMedals()
        {
            yield return new WaitForSecondsRealtime(startWaitTime);

            foreach (Medal medal in medals)
            {
                medal.startAnimation();
                yield return new WaitForSecondsRealtime(timeBetweenMedals);
            }

            // The trophy is shown only when every objective is complete and is hidden otherwise.
            trophy.SetActive(ObjectiveController.GetAllObjectivesComplete);
        }

        void getLevelIcon()
        {
            SingletonA<PisteMapViewer>.instance.SetLevelIcon(MapEditor.currentMapSave, levelTypeIcon, levelDifficultyIcon, true);
        }
    }
}
