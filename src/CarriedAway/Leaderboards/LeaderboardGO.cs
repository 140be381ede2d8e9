/*
 * Shows one page of maxEntries leaderboard rows for a map plus a line saying where the player
 * stands. Populate records the level, swaps the rows for a loading placeholder and queries
 * Leaderboard; fill then builds one LeaderboardEntryGO per result, stores the total entry count
 * and requests the player's rank, which fillLeaderboardPlacement turns into text. The scroll
 * handlers switch to the global ranking and move mScrollStart before repopulating the stored
 * level.
 */
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using Facepunch.Steamworks;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Leaderboards
{
	public class LeaderboardGO : MonoBehaviour
	{
		public int maxEntries;

		public Transform leaderboardEntryParent;
		public LeaderboardEntryGO leaderboardEntryGOTemplate;
		public GameObject leaderboardLoadingTemplate;

		Facepunch.Steamworks.Leaderboard.RequestType mCurrentRequestType;

		MapSave mCurrentLevel;

		public Text topPercentageText;
		public StringSet.LanguageKey topString;
		public StringSet.LanguageKey topOfLeaderboardString;

		// Updated when page is scrolled
		int mScrollStart;
		/// <summary>
		/// Total reported by the last fill; the scroll clamps and the rank percentage both depend
		/// on it.
		/// </summary>
		int mTotalEntries;

		void Awake( )
		{
			mScrollStart = 1;
		}

		public void PopulateAroundMe( MapSave level )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.GlobalAroundUser;
			Populate( level );
		}

		public void Populate( )
		{
			if( mCurrentLevel == null )
			{
				return;
			}

			if( String.IsNullOrEmpty( mCurrentLevel.levelNameNonTranslated ) )
			{
				return;
			}

			Populate( mCurrentLevel );
		}

		public void Populate( MapSave level )
		{
			if( level == null )
			{
				return;
			}

			mCurrentLevel = level;

			int scrollStart;
			// Around the user the range is relative to the player's own row: maxEntries 10 gives
			// -5 to 4. Globally it is absolute ranks from mScrollStart, e.g. 11 to 20.
			if( mCurrentRequestType == Facepunch.Steamworks.Leaderboard.RequestType.GlobalAroundUser )
			{
				scrollStart = -maxEntries / 2;
			}
			else
			{
				scrollStart = mScrollStart;
			}

			int scrollEnd = scrollStart + maxEntries - 1;

			clear( true );
			Leaderboard.QueryLeaderboard( level, mCurrentRequestType, scrollStart, scrollEnd, fill );
		}

		public void ScrollTopOnClick( )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.Global;
			mScrollStart = 1;
			Populate( );
		}

		public void ScrollUpOnClick( )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.Global;
			mScrollStart -= maxEntries;
			if( mScrollStart < 1 )
			{
				mScrollStart = 1;
			}

			Populate( );
		}

		public void ScrollDownOnClick( )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.Global;
			mScrollStart += maxEntries;
			// Clamps to the start of the last full page: with 95 entries and 10 per page, 81 + 10
			// = 91 is pulled back to 86. With fewer entries than a page the value drops below 1
			// and is raised to 1 next.
			if( mScrollStart >= mTotalEntries - maxEntries + 1 )
			{
				mScrollStart = mTotalEntries - maxEntries + 1;
			}

			if( mScrollStart < 1 )
			{
				mScrollStart = 1;
			}

			Populate( );
		}

		public void ScrollBottomOnClick( )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.Global;
			mScrollStart = mTotalEntries - maxEntries + 1;
			if( mScrollStart < 1 )
			{
				mScrollStart = 1;
			}

			Populate( );
		}

		public void ScrollMeOnClick( )
		{
			mCurrentRequestType = Facepunch.Steamworks.Leaderboard.RequestType.GlobalAroundUser;

			Populate( );
		}

		private void clear( bool loadingMessage )
		{
			foreach( Transform child in leaderboardEntryParent )
			{
				Destroy( child.gameObject );
			}

			if( loadingMessage ) { Instantiate( leaderboardLoadingTemplate, leaderboardEntryParent ); }
		}

		// ReSharper disable once InconsistentNaming
		private void fill( Facepunch.Steamworks.Leaderboard leaderboard )
		{
			clear( false );

			LeaderboardEntryGO leaderboardEntry;

			Facepunch.Steamworks.Leaderboard.Entry [] entries = leaderboard.Results;
			mTotalEntries = leaderboard.TotalEntries;
			if( entries != null )
			{
				foreach( Facepunch.Steamworks.Leaderboard.Entry entry in entries )
				{
					leaderboardEntry = Instantiate( leaderboardEntryGOTemplate, leaderboardEntryParent );
					leaderboardEntry.Populate( entry );
				}
			}

			// Requested after mTotalEntries is set, since the percentage divides by it.
			Leaderboard.GetLeaderboardRank( mCurrentLevel, fillLeaderboardPlacement );
		}

		// ReSharper disable once InconsistentNaming
		private void fillLeaderboardPlacement( int rank )
		{
			string output;
			if( rank == -1 )
			{
				output = string.Empty;
			}
			else if( rank == 1 || rank == 0 )
			{
				output = topOfLeaderboardString.Get( );
			}
			else
			{
				// Rank as a share of all entries, rounded: rank 30 of 200 gives 15.
				int percentage = Mathf.RoundToInt( rank / ( float ) mTotalEntries * 100f );
				output = string.Format( "{0} {1}%", topString.Get( ), percentage.ToString( ) );
			}

			if( topPercentageText )
			{
				topPercentageText.text = output;
			}
		}
	}
}
