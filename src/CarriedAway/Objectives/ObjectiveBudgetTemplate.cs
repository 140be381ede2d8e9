/*
 * Budget objective row. In the map editor list it shows an integer field and plus and minus
 * buttons that change BudgetObjective's total; in the top bar these inputs are hidden. After each
 * button press the field is refilled from TotalBudget and the controller UI is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Objectives
{
	public class ObjectiveBudgetTemplate : ObjectiveTemplate
	{

		public InputField input;
		public Button plus;
		public Button minus;

		protected override void Start()
		{
			base.Start();
			input.contentType = InputField.ContentType.IntegerNumber;
			input.characterLimit = 6;
			input.onEndEdit.AddListener(endEdit);
			plus.onClick.AddListener(increaseBudget);
			minus.onClick.AddListener(decreaseBudget);

			// The list copy (isInPanel false) starts with inputs shown and the bar copy with them
			// hidden.
			activateInputs(!isInPanel);
			getSetting();
		}

		protected override void onBuildEnter()
		{
			base.onBuildEnter();
			activateInputs(false);
		}
		protected override void onMapEditorEnter()
		{
			base.onMapEditorEnter();
			activateInputs(true);
		}

		private void increaseBudget()
		{
			BudgetObjective.IncreaseBudget();
			getSetting();
		}

		private void decreaseBudget()
		{
			BudgetObjective.DecreaseBudget();
			getSetting();
		}

		private void endEdit(string value)
		{
			// An empty or minus-only entry leaves the budget as it is; the 6-character limit caps
			// input at 999999.
			int v;
			if (!int.TryParse(value, out v))
			{
				return;
			}
			// Unlike the buttons, this skips getSetting, so the field keeps the typed text and the
			// controller UI is not refreshed here.
			BudgetObjective.SetBudget(v);
		}

		private void getSetting()
		{
			setValue(BudgetObjective.TotalBudget);
			ObjectiveController.instance.UpdateUI();
		}

		private void setValue(int value)
		{
			// A negative total shows as an empty field.
			input.text = value < 0 ? string.Empty : value.ToString();
		}


		private void activateInputs(bool value)
		{
			plus.gameObject.SetActive(value);
			minus.gameObject.SetActive(value);
			input.gameObject.SetActive(value);
		}
	}
}
