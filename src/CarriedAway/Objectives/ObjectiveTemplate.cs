/*
 * One UI row for an objective, with toggles to make it a primary objective or a medal and a label
 * for its progress text. Start sets a bar copy (isInPanel) to the build layout and a list copy to
 * the editor layout. UpdateObjectives copies the toggle states back to the objective and refreshes
 * the controller.
 */
using CarriedAway.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Objectives
{
	public class ObjectiveTemplate : MonoBehaviour
	{
		[HideInInspector]
		public Objective objective;
		public bool isInPanel;
		public Toggle toggleObjective;
		public Toggle toggleMedal;
		public Text label;
		public Image icon;
		public MouseOverTooltip tooltip;

		protected virtual void Start()
		{
			//if the template is in the objective panel
			if (isInPanel)
			{
				gameObject.SetActive(objective.active);
				onBuildEnter();
			}
			else
			{
				onMapEditorEnter();
			}
		}


		protected virtual void onBuildEnter()
		{
			toggleObjective.gameObject.SetActive(false);
			toggleMedal.gameObject.SetActive(false);
			label.gameObject.SetActive(true);
			// The row stays hidden while the objective is neither primary nor medal.
			gameObject.SetActive(objective.active);
		}

		protected virtual void onMapEditorEnter()
		{
			toggleObjective.gameObject.SetActive(true);
			toggleMedal.gameObject.SetActive(true);
			label.gameObject.SetActive(false);
		}

		public void UpdateObjectives()
		{
			objective.isObjective = toggleObjective.isOn;
			objective.isMedal = toggleMedal.isOn;
			ObjectiveController.instance.UpdateUI();
		}
	}

}
