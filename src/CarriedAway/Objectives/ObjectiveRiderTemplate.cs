/*
 * Rider-count objective row. In the editor list, an integer field and plus and minus buttons set
 * RiderToTop's target total; the top bar copy hides these inputs. Each button press refills the
 * field from TotalRiders and refreshes the controller UI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Objectives
{
	public class ObjectiveRiderTemplate : ObjectiveTemplate
	{

		public InputField input;
		public Button plus;
		public Button minus;

		protected override void Start()
		{
			base.Start();
			input.contentType = InputField.ContentType.IntegerNumber;
			input.characterLimit = 3;
			input.onEndEdit.AddListener(endEdit);
			plus.onClick.AddListener(increaseRiderCount);
			minus.onClick.AddListener(decreaseRiderCount);

			// The list copy starts with inputs shown and the bar copy with them hidden.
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

		private void increaseRiderCount()
		{
			RiderToTop.IncreaseRiderCount();
			getSetting();
		}

		private void decreaseRiderCount()
		{
			RiderToTop.DecreaseRiderCount();
			getSetting();
		}

		private void endEdit(string value)
		{
			// An empty string or a lone minus sign leaves the count as it is; IntegerNumber content
			// type and a limit of 3 characters keep the value within 999.
			int v;
			if (!int.TryParse(value, out v))
			{
				return;
			}
			// SetRiderCount clamps negatives to 0; the field and the controller UI are not
			// refreshed from here.
			RiderToTop.SetRiderCount(v);
		}

		private void getSetting()
		{
			setValue(RiderToTop.TotalRiders);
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
