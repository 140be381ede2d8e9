/*
 * Asset with one objective type's icons and language keys; title reads the tooltip key, so Medal
 * tooltips reuse this text.
 */
using CarriedAway.Lang;
using UnityEngine;

namespace CarriedAway.Objectives
{
	[CreateAssetMenuAttribute]
	public class ObjectiveSettings : ScriptableObject
	{
		public Sprite icon;
		public ObjectiveType type;
		public Sprite medal;
		public StringSet.LanguageKey tooltip;
		public StringSet.LanguageKey toWords;
		public string title { get { return tooltip.Get(); } }        

	}
}
