/*
 * Relabels the options of the Dropdown on this object with language strings each time the
 * component is enabled, pairing option and key by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace CarriedAway.Lang
{
	public class LanguageStringDropdown : MonoBehaviour {

		public List<StringSet.LanguageKey> dropdownOptions;
		
		public void OnEnable () {
			Dropdown theDropdown = GetComponent<Dropdown>();
			// On a count mismatch it logs and returns, leaving every option unchanged.
			if (theDropdown.options.Count != dropdownOptions.Count) {
				Debug.LogFormat(this,
				                "{0}: Number of entries in dropdown doesn't match given LanguageKeys",
				                name);
				return;
			}
			// else
			for (int i = 0, c = dropdownOptions.Count; i < c; ++i) {
				theDropdown.options[i].text = dropdownOptions[i].Get ();
			}
			// Update Labels with current selection too (happens on first enable)
			theDropdown.RefreshShownValue();
		}
	}
}
