/*
 * Fills one leaderboard row from a Steam entry: rank, name, score, a trophy when the first
 * sub-score is 1, and a highlight colour on the local player's row.
 */
using CarriedAway.Steam;
using Facepunch.Steamworks;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class LeaderboardEntryGO : MonoBehaviour
{
	public Image background;
	public Color highlightSelfColour;
	public Text rank;
	public Image trophyImage;
	public Text tag;
	public Text remainingBudget;

	public void Populate( Leaderboard.Entry entry )
	{
		bool completed = false;
		if( entry.SubScores != null && entry.SubScores.Length > 0 && entry.SubScores[0] == 1 )
		{
			completed = true;
		}
		rank.text = entry.GlobalRank.ToString( );
		trophyImage.enabled = completed;
		tag.text = entry.Name;
		remainingBudget.text = entry.Score.ToString( );

		if( SteamMain.client.SteamId == entry.SteamId )
		{
			background.color = highlightSelfColour;
		}
	}
}
