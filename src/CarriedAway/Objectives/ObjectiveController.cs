/*
 * Owns the list of registered objectives, decides when the level is complete and keeps two
 * on-screen copies of each objective in step. RegisterObjective adds an objective and rebuilds
 * every template; UpdateUI then refreshes text, icon, colour and parenting from each objective's
 * flags and status. A completion report triggers checkLevelStatus. This finishes waiting
 * objectives once the committed ones are done, then raises LevelComplete when every primary
 * objective is complete. Save and Load move flags and numbers to and from a MapSave, matched by
 * settings type, and panel visibility persists in PlayerPrefs under "objectBar".
 */
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Sandbox;
using System.Collections.Generic;
using System;

namespace CarriedAway.Objectives
{

	public class ObjectiveController : SingletonA<ObjectiveController>
	{
		#region Unityinspector Variables
		/// <summary>
		/// Toggled and saved by setObjectivePanelVisibility; Show and Hide set it without saving.
		/// </summary>
		public GameObject objectivesPanel;

		//important tab
		public Transform objectivesParent;
		//top bar
		public Transform primaryParent;
		//side bar
		public Transform secondaryParent;
		#endregion

		/// <summary>
		/// Static flag, set by checkLevelStatus and cleared on entering build mode; while true,
		/// completion checks and Objective.ObjectiveFailed do nothing.
		/// </summary>
		public static bool levelComplete = false;

		private List<Objective> objectives = new List<Objective>();

		public static List<Objective> Objectives
		{
			get
			{
				return instance.objectives;
			}
		}

		public static List<Objective> activeObjectives
		{
			get
			{
				// Builds a new filtered list on every access.
				return instance.objectives.FindAll((e) => { return e.active; });
			}
		}

		public static bool GetAllObjectivesComplete
		{
			get
			{
				// Filters twice; with no active objectives both counts are 0, so this returns
				// true.
				return activeObjectives.FindAll(e => e.status == ObjectiveStatus.Complete).Count == activeObjectives.Count;
			}
		}
		/// <summary>
		/// Holds two entries per objective, the list copy (isInPanel false) and then the bar copy;
		/// emptied and refilled by createUI.
		/// </summary>
		private List<ObjectiveTemplate> objTemplates = new List<ObjectiveTemplate>();

		private void OnEnable()
		{
			EventManager.StartListening(GameEvent.BuildModeEntering, buildModeEntering);
			EventManager.StartListening(GameEvent.MapEditorEntering, mapEditorModeEntering);
			// A loaded map refreshes the UI the same way as entering the editor.
			EventManager.StartListening(GameEvent.MapLoaded, mapEditorModeEntering);
			EventManager.StartListening(GameEvent.LevelComplete, levelCompleteFunc);
		}

		private void OnDisable()
		{
			EventManager.StopListening(GameEvent.BuildModeEntering, buildModeEntering);
			EventManager.StopListening(GameEvent.MapEditorEntering, mapEditorModeEntering);
			EventManager.StopListening(GameEvent.MapLoaded, mapEditorModeEntering);
			EventManager.StopListening(GameEvent.LevelComplete, levelCompleteFunc);
		}

		private void Start()
		{
			// The default of 0 keeps the panel hidden until the player has opened it once.
			setObjectivePanelVisibility(PlayerPrefs.GetInt("objectBar", 0) == 1);
		}

		private void buildModeEntering()
		{
			setObjectivePanelVisibility(PlayerPrefs.GetInt("objectBar", 0) == 1);
			// Clearing the flag here lets a new run complete the level again.
			levelComplete = false;
			UpdateUI();
		}

		private void mapEditorModeEntering()
		{
			UpdateUI();
		}

		private void levelCompleteFunc()
		{
			HideObjectivePanel();
		}

		public void ShowObjectivePanel()
		{
			// Unlike setObjectivePanelVisibility, this neither saves to PlayerPrefs nor raises
			// ObjectivePanelVisible.
			objectivesPanel.SetActive(true);

		}

		public void HideObjectivePanel()
		{
			objectivesPanel.SetActive(false);
		}

		public void ToggleObjectivePanel()
		{
			setObjectivePanelVisibility(!objectivesPanel.activeSelf);
		}


		private void setObjectivePanelVisibility(bool visible)
		{
			objectivesPanel.SetActive(visible);
			if (visible)
			{
				EventManager.TriggerEvent(GameEvent.ObjectivePanelVisible);
			}
			// Every call saves the state, so the next start and each build-mode entry restore it.
			PlayerPrefs.SetInt("objectBar", visible ? 1 : 0);
		}


		public static void ObjectiveComplete(Objective o)
		{
			// Reports from objectives not in the list are ignored.
			if (instance.objectives.Contains(o))
			{
				instance.checkLevelStatus();
			}
		}

		public static void RegisterObjective(Objective o)
		{
			if (instance.objectives.Contains(o))
				return;
			instance.objectives.Add(o);
			// Each registration destroys and rebuilds every template, so registering three
			// objectives instantiates 2+4+6 = 12 templates, of which 6 remain.
			instance.createUI();
		}

		public static void UnRegisterObjective(Objective o)
		{
			instance.objectives.Remove(o);
			// The removed objective's templates are not destroyed; UpdateUI simply stops touching
			// them because it walks the objective list.
			instance.UpdateUI();
		}

		private void checkLevelStatus()
		{
			// A level with no primary objectives can never complete.
			if (levelComplete || objectives.FindAll(e => e.isObjective).Count == 0)
			{
				return;
			}

			//committed objectives complete
			bool committedComplete = true;
			// Committed means primary and not waiting. For example, with A and B committed and C
			// waiting, completing A and B lets checkPendingObjectives turn a Pending C into
			// Complete and the level passes; a Failed C keeps it from passing.
			foreach (var o in objectives.FindAll(e => e.isObjective && !e.waitingObjective))
			{

				if (o.isObjective)
					committedComplete &= o.status == ObjectiveStatus.Complete;
			}

			//allow waiting objectives to become fullfilled if obejctives completed
			if (committedComplete)
				checkPendingObjectives();

			//all committed objectives and pending objectives complete
			bool allPassed = true;

			foreach (var o in objectives.FindAll(e => e.isObjective))
			{
				allPassed &= o.status == ObjectiveStatus.Complete;
			}

			//All objectives passed!
			if (allPassed)
			{
				levelComplete = true;
				EventManager.TriggerEvent(GameEvent.LevelComplete);
			}
			UpdateUI();
		}

		private void checkPendingObjectives()
		{
			// Medal-only objectives with the waiting flag are finished here too, because active
			// includes medals.
			foreach (var v in objectives.FindAll(e => e.waitingObjective && e.active))
			{
				v.FinishObjective();
			}

		}

		public void createUI()
		{
			//destroy old
			clearUI();

			foreach (var v in objectives)
			{

				// The list copy goes under objectivesParent and the bar copy under primaryParent,
				// both from the objective's own template prefab; UpdateUI later moves each bar
				// copy to its final parent.
				var objTemp = Instantiate(v.objectiveTemplate, objectivesParent, false);
				objTemp.objective = v;
				objTemp.isInPanel = false;
				objTemp.toggleObjective.isOn = v.isObjective;
				objTemp.toggleMedal.isOn = v.isMedal;
				objTemp.label.text = v.ToWords();
				objTemp.icon.sprite = v.settings.icon;
				objTemp.label.color = uiColour(v);
				objTemp.tooltip.languageKey = v.settings.tooltip;


				objTemplates.Add(objTemp);

				var objTempPanel = Instantiate(v.objectiveTemplate, primaryParent, false);
				objTempPanel.objective = v;
				objTempPanel.isInPanel = true;
				objTempPanel.toggleObjective.isOn = v.isObjective;
				objTempPanel.toggleMedal.isOn = v.isMedal;
				objTempPanel.label.text = v.ToWords();
				objTempPanel.icon.sprite = v.settings.icon;
				objTempPanel.label.color = uiColour(v);
				objTempPanel.tooltip.languageKey = v.settings.tooltip;


				objTemplates.Add(objTempPanel);
			}
			UpdateUI();


		}

		public void UpdateUI()
		{
			foreach (var v in objectives)
			{
				// Finds both copies of this objective.
				var objTemps = objTemplates.FindAll(e => e.objective == v);
				foreach (var objTemp in objTemps)
				{
					//if this is the copy in the side toggles
					if (!objTemp.isInPanel)
					{
						// List copies stay under objectivesParent with their toggles kept in sync;
						// bar copies are instead shown, hidden and moved.
						objTemp.transform.SetParent(objectivesParent, false);
						objTemp.toggleObjective.isOn = v.isObjective;
						objTemp.toggleMedal.isOn = v.isMedal;
					}

					objTemp.label.text = v.ToWords();
					objTemp.icon.sprite = v.settings.icon;
					objTemp.label.color = uiColour(v);
					//If this is the copy in the top bar
					if (objTemp.isInPanel)
					{
						objTemp.gameObject.SetActive(v.active);
						if (v.active)
						{
							// Unlike the other SetParent calls, this uses the default
							// worldPositionStays of true.
							objTemp.transform.SetParent(v.isObjective ? primaryParent : secondaryParent);
						}
					}
				}
			}

		}


		public void UpdateBuilderUI()
		{
			foreach (var v in objectives.FindAll(e => e.isObjective))
			{
				// Only the bar copy is found; the list copy made first in createUI is passed over.
				var objTemp = objTemplates.Find(e => e.objective == v && e.isInPanel);
				if (objTemp != null && objTemp.isInPanel)
				{
					objTemp.transform.SetParent(primaryParent, false);
					objTemp.toggleObjective.isOn = v.isObjective;
					objTemp.toggleMedal.isOn = v.isMedal;
					objTemp.label.text = v.ToWords();
					objTemp.icon.sprite = v.settings.icon;
					objTemp.label.color = uiColour(v);
				}
			}
			foreach (var v in objectives.FindAll(e => !e.isObjective))
			{
				var objTemp = objTemplates.Find(e => e.objective == v && e.isInPanel);
				if (objTemp != null && objTemp.isInPanel)
				{
					objTemp.transform.SetParent(secondaryParent, false);
					objTemp.toggleObjective.isOn = v.isObjective;
					objTemp.toggleMedal.isOn = v.isMedal;
					objTemp.label.text = v.ToWords();
					objTemp.icon.sprite = v.settings.icon;
					objTemp.label.color = uiColour(v);
				}
			}
		}

		private void clearUI()
		{
			objTemplates.Clear();
			// Destroy takes effect at the end of the frame, so old children are still present
			// while createUI instantiates the new ones.
			foreach (Transform child in objectivesParent)
			{
				Destroy(child.gameObject);
			}
			foreach (Transform child in primaryParent)
			{
				Destroy(child.gameObject);
			}
			foreach (Transform child in secondaryParent)
			{
				Destroy(child.gameObject);
			}
		}

		private Color uiColour(Objective o)
		{
			// Complete shows green, Failed red, and Pending or any other value white.
			switch (o.status)
			{
				case ObjectiveStatus.Complete:
					return Color.green;
				case ObjectiveStatus.Failed:
					return Color.red;
				case ObjectiveStatus.Pending:
					return Color.white;
			}
			return Color.white;
		}

		public static void Save(MapSave ms)
		{
			instance.save(ms);
		}

		private void save(MapSave ms)
		{
			List<ObjectiveSaveOnDisk> osods = new List<ObjectiveSaveOnDisk>();
			foreach (var v in objectives)
			{
				// One record per registered objective, in list order, whether active or not.
				osods.Add(new ObjectiveSaveOnDisk(v));
			}
			ms.objectiveSOD = osods;
		}

		public static void Load(MapSave ms)
		{
			instance.load(ms);
		}

		private void load(MapSave ms)
		{

			foreach (var v in ms.objectiveSOD)
			{
				// Records are matched to objectives by settings type; isMedal is derived, so a
				// record with active and primary both true loads as primary with isMedal false.
				var o = objectives.Find(e => (int)e.settings.type == v.type);
				o.isObjective = v.primary;
				o.isMedal = (v.active && !v.primary);
				// Base objectives ignore this; RiderToTop stores it as its target rider count.
				o.SetNumber(v.number);
			}
			// Resyncs both template copies with the loaded flags.
			UpdateUI();
		}

		public static Objective GetObjective(ObjectiveType type)
		{
			// Returns the first objective of that type, or null if none is registered.
			return instance.objectives.Find(e => e.settings.type == type);
		}

	}
}
