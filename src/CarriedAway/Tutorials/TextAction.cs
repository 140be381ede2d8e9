/*
 * A tutorial step that shows a localized text box and never blocks the tutorial. StartAction
 * spawns the textbox prefab under the upper canvas and anchors it at a normalized screen point. It
 * then fills in the text, with key bindings parsed, sets the background sprite and colour, and
 * sets the text width. EndAction destroys the box.
 */
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.InputControls;
using CarriedAway.Lang;

namespace CarriedAway.Tutorials
{
	public class TextAction : UIAction
	{
		[Header("Text Action")]
		public StringSet.LanguageKey textKey = new StringSet.LanguageKey();
		public string text { get { return textKey.Get(); } }
		public Vector2 position;
		public Color backgroundColour = Color.gray;
		public Sprite backgroundImage;
		public int textboxWidth = 200;

		private RectTransform mTextboxRT;
		private Text mTextboxText;
		private Image mTextboxImage;

		protected override void setDefaults()
		{
			base.setDefaults();
			position = new Vector2(0.5f, 0.5f);
			colour = Color.green;
		}

		public override void StartAction()
		{
			base.StartAction();

			mTextboxRT = Instantiate(TutorialManager.textbox, TutorialManager.upperCanvasParent);
			// Both anchors share one normalized point and the offset is zeroed, so the box sits on
			// that point; the default (0.5, 0.5) centres it.
			mTextboxRT.anchorMin = position;
			mTextboxRT.anchorMax = position;
			mTextboxRT.anchoredPosition3D = Vector3.zero;

			mTextboxText = mTextboxRT.GetComponentInChildren<Text>();
			mTextboxText.text = KeyBinding.ParseText(text);

			mTextboxImage = mTextboxRT.GetComponentInChildren<Image>();
			mTextboxImage.sprite = backgroundImage;
			mTextboxImage.color = backgroundColour;

			RectTransform textRT = mTextboxText.transform as RectTransform;
			Vector2 sd = textRT.sizeDelta;
			// Only the width is set, so the prefab's height is kept.
			sd.x = textboxWidth;
			textRT.sizeDelta = sd;

			// Cleared at once, so the tutorial may move on while the text is still shown.
			clearToProceed();
		}

		public override void EndAction()
		{
			base.EndAction();

			if (mTextboxRT != null)
			{
				Destroy(mTextboxRT.gameObject);
				mTextboxRT = null;
			}
		}
	}
}
