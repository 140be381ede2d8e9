/*
 * Asset holding every localized string and per-language font. Each LanguageKey is found by its
 * category and key pair, and its translations list is indexed by the integer value of a Language,
 * so entries line up only while expandTranslations and expandFonts keep each list at LanguageCount
 * entries. LanguageKey.Get resolves through LanguageManager.CurrentStringSet rather than its own
 * translations, falling back to English when the current language has no text.
 */
using CarriedAway.InputControls;
using System;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace CarriedAway.Lang
{
	/// <summary>
	/// Manages language strings and fonts used in the game
	/// </summary>
	[CreateAssetMenu(menuName = "Languages/String Set")]
	public class StringSet : ScriptableObject
	{
		[Serializable]
		public class LanguageStrings
		{
			public List<String> values = new List<String>( );
		}

		[Serializable]
		public class LanguageKey
		{
			public string key;
			public string category;
			public LanguageKey( ) : this( string.Empty, string.Empty ) { }
			/// <summary>
			/// The copy takes key and category only; its translations list starts empty.
			/// </summary>
			public LanguageKey( LanguageKey other ) : this( other.key, other.category ) { }

			public List<string> translations = new List<string>( );

			public LanguageKey( string key, string category )
			{
				this.key = key;
				this.category = category;
			}

			public string Get( )
			{
				return Get( LanguageManager.CurrentLanguage );
			}

			/// <summary>
			/// An empty or missing entry in lang retries in english; if that is empty too, the
			/// empty string is returned.
			/// </summary>
			public string Get( Language lang )
			{
				var keyString = LanguageManager.CurrentStringSet.GetKeyInLanguage( lang, category, key );
				if( String.IsNullOrEmpty( keyString ) )
				{
					return LanguageManager.CurrentStringSet.GetKeyInLanguage( Language.english, category, key );
				}
				else
				{
					return keyString;
				}
			}

			public override string ToString( )
			{
				return Get( );
			}
		}

		public List<LanguageKey> keys = new List<LanguageKey>( );
		public List<Font> fonts = new List<Font>( );

		private List<string> mKeyRemovalQueue = new List<string>( );
		private List<string> mCatRemovalQueue = new List<string>( );

		public List<string> GetKeys( string category )
		{
			return keys.FindAll( ( LanguageKey e ) => e.category == category ).ConvertAll( ( LanguageKey e ) => e.key );
		}

		/// <summary>
		/// Indexes translations directly, so each key in the category needs at least languageId + 1
		/// entries.
		/// </summary>
		public List<string> GetStrs( Language language, string category )
		{
			int languageId = (int) language;
			List<string> output = new List<string>( );
			for( int i = 0, count = keys.Count; i < count; ++i )
			{
				if( keys[i].category != category )
				{
					continue;
				}

				output.Add( keys[i].translations [languageId] );
			}

			return output;
		}

		/// <summary>
		/// Distinct categories in order of first appearance.
		/// </summary>
		public List<string> GetCategories( )
		{
			var list = new List<string>( );

			foreach( var languageKey in keys )
			{
				if( list.Contains( languageKey.category ) )
				{
					continue;
				}

				list.Add( languageKey.category );
			}

			return list;
		}

		public string GetKeyInCurrentLanguage( string category, string key )
		{
			return GetKeyInLanguage( LanguageManager.CurrentLanguage, category, key );
		}

		/// <summary>
		/// Returns an empty string when no key matches or when that key's list is too short for the
		/// language index, e.g. index 5 on a list of 3.
		/// </summary>
		public string GetKeyInLanguage( Language language, string category, string key )
		{
			int languageId = ( int ) language;

			int keyId = findIndexOfKey( category, key );
			if( keyId == -1 )
			{
				return string.Empty;
			}

			if( languageId >= keys [keyId].translations.Count )
			{
				return string.Empty;
			}

			return keys [keyId].translations [languageId];
		}

		public Font GetFontInCurrentLanguage( )
		{
			return GetFontInLanguage( LanguageManager.CurrentLanguage );
		}

		/// <summary>
		/// Resizes the list to LanguageCount first, so a language without an assigned font returns
		/// null.
		/// </summary>
		public Font GetFontInLanguage( Language language )
		{
			int languageId = ( int ) language;

			expandFonts( );

			return fonts [languageId];
		}

		public LanguageKey GetKey( string category, string key )
		{
			int keyId = findIndexOfKey( category, key );
			if( keyId == -1 )
			{
				return null;
			}

			return keys [keyId];
		}

		/// <summary>
		/// The two queues are parallel: the category and key at the same index form one pair.
		/// </summary>
		public void QueueRemoveKey( string category, string key )
		{
			mCatRemovalQueue.Add( category );
			mKeyRemovalQueue.Add( key );
		}

		/// <summary>
		/// First match wins, so a duplicate category and key pair is never reached.
		/// </summary>
		private int findIndexOfKey( string category, string key )
		{
			return keys.FindIndex( ( LanguageKey e ) => e.category == category && e.key == key );
		}

		/// <summary>
		/// Pads with null or trims to exactly LanguageCount: 25 fonts gain 2 nulls, 30 lose the 3
		/// from index 27 on.
		/// </summary>
		public void expandFonts( )
		{
			int fontDiff = fonts.Count - LanguageManager.LanguageCount;
			if( fontDiff == 0 )
			{
				return;
			}

			if( fontDiff < 0 )
			{
				fontDiff = LanguageManager.LanguageCount - fonts.Count;
				for( int c = 0; c < fontDiff; ++c )
				{
					fonts.Add( null );
				}
			}
			else
			{
				fonts.RemoveRange( LanguageManager.LanguageCount, fontDiff );
			}
		}

		/// <summary>
		/// Same resizing for one key's translations, padding with empty strings.
		/// </summary>
		public void expandTranslations( int keyIndex )
		{
			int keyDiff = keys[keyIndex].translations.Count - LanguageManager.LanguageCount;
			if( keyDiff == 0 )
			{
				return;
			}

			if( keyDiff < 0 )
			{
				keyDiff = LanguageManager.LanguageCount - keys [keyIndex].translations.Count;
				for( int c = 0; c < keyDiff; ++c )
				{
					keys [keyIndex].translations.Add( string.Empty );
				}
			}
			else
			{
				keys [keyIndex].translations.RemoveRange( LanguageManager.LanguageCount, keyDiff );
			}
		}
	}
}
