/*
 * Posts and reads Steam leaderboard data for a map through Facepunch.Steamworks, with
 * SteamMain.GetLeaderboardForLevel supplying the board in a callback. The static entry points need
 * the singleton instance, since each work step runs as a coroutine on it. Reading polls the board
 * each frame until its query ends or reports an error, then hands the board or the local player's
 * global rank to the caller's callback.
 */
using CarriedAway.Analytics;
using CarriedAway.Builder;
using CarriedAway.Objectives;
using CarriedAway.Sandbox;
using CarriedAway.Steam;
using Facepunch.Steamworks;
using System;
using System.Collections;
using UnityEngine.Events;

namespace CarriedAway.Leaderboards
{
	public class Leaderboard : SingletonA<Leaderboard>
	{
		public static void SubmitScore( )
		{
			SubmitScore( ( Facepunch.Steamworks.Leaderboard.AddScoreResult a ) => { } );
		}

		public static void SubmitScore( Facepunch.Steamworks.Leaderboard.AddScoreCallback callback )
		{
			SingletonA<Leaderboard>.instance.StartCoroutine( SingletonA<Leaderboard>.instance.submitScore( callback ) );
		}

		// ReSharper disable once InconsistentNaming
		private IEnumerator submitScore( Facepunch.Steamworks.Leaderboard.AddScoreCallback callback )
		{
			// Nothing is posted without stats for the current map save or with an empty level
			// name.
			var currentLevelSave = MapEditor.currentMapSave;
			AnalyticsData stats = currentLevelSave.stats;

			if( stats == null )
			{
				yield break;
			}

			if( String.IsNullOrEmpty( stats.levelName ) )
			{
				yield break;
			}

			SteamMain.GetLeaderboardForLevel( currentLevelSave, new UnityAction<Facepunch.Steamworks.Leaderboard>( ( Facepunch.Steamworks.Leaderboard leaderboard ) =>
			{
				// No leaderboard
				if( leaderboard == null )
				{
					return;
				}

				if( !leaderboard.IsError )
				{
					// The sub-score is 1 when every objective was met and 0 otherwise;
					// LeaderboardEntryGO shows its trophy when it reads 1. The main score is the
					// budget spent.
					int allObjectivesComplete = ObjectiveController.GetAllObjectivesComplete ? 1 : 0;

					leaderboard.AddScore( true, BudgetController.spent, new int [] { allObjectivesComplete }, callback, null );
				}
			} ),
			SteamMain.LeaderboardType.Score );
		}

		public static void QueryLeaderboard( MapSave level, Facepunch.Steamworks.Leaderboard.RequestType type, int start, int end, UnityAction<Facepunch.Steamworks.Leaderboard> callback )
		{
			SteamMain.GetLeaderboardForLevel( level, new UnityAction<Facepunch.Steamworks.Leaderboard>( ( Facepunch.Steamworks.Leaderboard leaderboard ) =>
			{
				SingletonA<Leaderboard>.instance.StartCoroutine( SingletonA<Leaderboard>.instance.queryLeaderboard( leaderboard, type, start, end, callback ) );
			} ),
			SteamMain.LeaderboardType.Score );
		}

		// ReSharper disable once InconsistentNaming
		private IEnumerator queryLeaderboard( Facepunch.Steamworks.Leaderboard leaderboard, Facepunch.Steamworks.Leaderboard.RequestType type, int start, int end, UnityAction<Facepunch.Steamworks.Leaderboard> callback )
		{
			// A null board ends without calling back; an error stops the wait early, but the
			// callback still receives the board as it stands.
			if( leaderboard == null )
			{
				yield break;
			}

			leaderboard.FetchScores( type, start, end );

			while( leaderboard.IsQuerying )
			{
				if( leaderboard.IsError )
				{
					UnityEngine.Debug.LogFormat( "queryLeaderboard() error: {0}", leaderboard );
					break;
				}

				yield return null;
			}

			callback.Invoke( leaderboard );
		}

		public static void GetLeaderboardRank( MapSave level, UnityAction<int> callback )
		{
			SteamMain.GetLeaderboardForLevel( level, new UnityAction<Facepunch.Steamworks.Leaderboard>( ( Facepunch.Steamworks.Leaderboard leaderboard ) =>
			{
				SingletonA<Leaderboard>.instance.StartCoroutine( SingletonA<Leaderboard>.instance.getLeaderboardRank( leaderboard, callback ) );
			} ),
			SteamMain.LeaderboardType.Score );
		}

		// ReSharper disable once InconsistentNaming
		private IEnumerator getLeaderboardRank( Facepunch.Steamworks.Leaderboard leaderboard, UnityAction<int> callback )
		{
			if( leaderboard == null )
			{
				yield break;
			}

			// GlobalAroundUser with the range 0 to 0 asks for the local player's own entry, whose
			// GlobalRank is passed on; no result gives -1.
			leaderboard.FetchScores( Facepunch.Steamworks.Leaderboard.RequestType.GlobalAroundUser, 0, 0 );

			while( leaderboard.IsQuerying )
			{
				if( leaderboard.IsError )
				{
					UnityEngine.Debug.LogFormat( "getLeaderboard() error: {0}", leaderboard );
					break;
				}

				yield return null;
			}

			if( leaderboard.Results != null && leaderboard.Results.Length > 0 )
			{
				callback.Invoke( leaderboard.Results [0].GlobalRank );
			}
			else
			{
				callback.Invoke( -1 );
			}
		}
	}
}
