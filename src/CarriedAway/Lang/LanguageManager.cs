/*
 * Keeps the active Language on one persistent object and pushes changes to the UI: setting
 * CurrentLanguage stores the value and refreshes every LanguageString and StyleComponent that
 * Resources can find, inactive ones included. Init takes the language from the Steam client unless
 * overrideSteamLanguage is set, and does nothing without a client. ParseLanguage matches names
 * case-insensitively and falls back to english for anything it cannot parse, null included.
 */
using System;
using System.Collections.Generic;
using CarriedAway.Steam;
using SRF.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Lang
{
	public class LanguageManager : SingletonA<LanguageManager>
	{
		public const int LanguageCount = 27;

		[SerializeField]
		private Language currentLanguage;

		public bool overrideSteamLanguage;

		public static Language CurrentLanguage
		{
			get { return SingletonA<LanguageManager>.instance.currentLanguage; }
			set
			{
				SingletonA<LanguageManager>.instance.currentLanguage = value;
				SingletonA<LanguageManager>.instance.UpdateAll( );
			}
		}

		private static bool ALREADYRUNNING = false;

		public StringSet currentStringSet;

		public static StringSet CurrentStringSet
		{
			get { return SingletonA<LanguageManager>.instance.currentStringSet; }
		}

		public static void Init( )
		{
			if( SteamMain.client == null )
			{
				return;
			}

			string steamLanguage = SteamMain.client.CurrentLanguage;

			if( !SingletonA<LanguageManager>.instance.overrideSteamLanguage )
			{
				CurrentLanguage = ParseLanguage( steamLanguage );
			}

			Debug.LogFormat( "Loaded as {0}", CurrentLanguage );
		}

		public static Language ParseLanguage( string languageString )
		{
			try
			{
				return ( Language ) Enum.Parse( typeof( Language ), languageString, true );
			}
			catch( Exception )
			{
				return Language.english;
			}
		}

		void Start( )
		{
			// A second copy destroys itself; the first registers as the singleton instance and
			// survives scene loads.
			if( ALREADYRUNNING )
			{
				Destroy( gameObject );
				return;
			}

			SingletonA<LanguageManager>.inst = this;
			ALREADYRUNNING = true;

			DontDestroyOnLoad( gameObject );
		}

		public void UpdateAll( )
		{
			var languageStrings = new List<LanguageString>( Resources.FindObjectsOfTypeAll<LanguageString>( ) );
			var styleComponents = new List<StyleComponent>( Resources.FindObjectsOfTypeAll<StyleComponent>( ) );

			languageStrings.ForEach( ( LanguageString e ) => { e.Refresh( ); } );
			styleComponents.ForEach( ( StyleComponent e ) => { e.Refresh( true ); } );
		}
	}
}
