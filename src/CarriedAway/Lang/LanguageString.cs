using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Lang
{
	/// <summary>
	/// Runs in the editor as well, so text previews the current language.
	/// </summary>
	[ExecuteInEditMode]
	public class LanguageString : MonoBehaviour
	{
		private Text mText;

		public StringSet.LanguageKey languageKey;

		/// <summary>
		/// Looks up the Text component once, on first access, and searches child objects as well,
		/// inactive ones too: UpdateAll refreshes strings on hidden UI whose Awake has not run.
		/// </summary>
		private Text mCachedText
		{
			get
			{
				if( mText == null )
				{
					mText = GetComponentInChildren<Text>( true );
				}

				return mText;
			}
		}

		void Awake( )
		{
			Refresh( );
		}

		public void Refresh( )
		{
			mCachedText.text = languageKey.Get( );
		}
	}
}
