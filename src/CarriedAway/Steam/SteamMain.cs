/*
 * Connects the game to Steam through one long-lived Steamworks client, created in Awake and pumped
 * every frame in Update. Leaderboards are looked up by a name built from the level, cached by that
 * name, and awaited in a coroutine that gives up after a timeout. Workshop uploads copy the map
 * and a thumbnail into temporary files, publish them, poll until publishing ends, then delete the
 * files. A one-line on-screen message reports upload progress. On quit or a failed startup, cached
 * leaderboards are disposed before the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Facepunch.Steamworks;

using CarriedAway.Sandbox;
using CarriedAway.Steam.Workshop;
using CarriedAway.Lang;

namespace CarriedAway.Steam
{
	public class SteamMain : SingletonA<SteamMain>
	{
		/// <summary>
		/// Static, so it outlives this object; a second SteamMain created later in the game
		/// destroys itself in Awake.
		/// </summary>
		private static bool ALREADYRUNNING;
		private static uint APPID = 0u;//Your game ID

		public enum LeaderboardType {
			Score,
			Force
		}

		private Facepunch.Steamworks.Client mClient;
		public int leaderboardTimeout = 10;
		private Dictionary<string, Leaderboard> mLeaderboardCache = new Dictionary<string, Leaderboard>();
		private List<string> mLoadingLeaderboards = new List<string>();

		public static Client client {get { return instance.mClient; } }

		#region StartupShutdown
		void Awake () 
		{
			// This runs before the duplicate check, so a duplicate is marked persistent too and
			// then destroyed straight away.
			DontDestroyOnLoad(gameObject);

			if(ALREADYRUNNING)
			{
				//Already running
				Destroy(gameObject);
				return;
			}

			inst = this;
			ALREADYRUNNING = true;

			Facepunch.Steamworks.Config.ForUnity(Application.platform.ToString());
			mClient = new Client(APPID);

			// If needed, Restart through Steam
			if (Client.RestartIfNecessary(APPID))
			{
				Debug.Log("Game not launched through Steam. Quitting and starting Steam!");
				quit();
				return;
			}

			// Make sure the client was initialized properly
			if (!mClient.IsValid)
			{
				Debug.Log("Client not setup okay");
				quit();
				return;
			}

			Lang.LanguageManager.Init();

			Debug.LogFormat("We are {0}allowed to play this game", mClient.IsSubscribed ? "" : "not ");
		}

		void Update () 
		{
			// Pumps the Steam client once per frame. The polling loops in the leaderboard and
			// upload coroutines wait on state that this update moves forward. The null check
			// covers the time after dispose has released the client.
			if(mClient != null)
			{
				mClient.Update();
			}
		}
		#endregion //StartupShutdown

		#region callbacks
		/// <summary>
		/// Builds the leaderboard name from the level and the type. For example, a campaign level
		/// "Level1" gives "Level1-Score", and a workshop map with ID 12345 gives "12345-Force". Any
		/// other kind of map returns without invoking the callback. A cached board is handed back
		/// at once; otherwise the lookup runs as a coroutine on the singleton.
		/// </summary>
		public static void GetLeaderboardForLevel(MapSave level, UnityAction<Leaderboard> callback, LeaderboardType type = LeaderboardType.Score)
		{
			string leaderboardName;

			if (level.isCampaignLevel)
				leaderboardName = string.Format("{0}-{1}", level.levelNameNonTranslated, type);
			else if (level is WorkshopSave)
				leaderboardName = string.Format("{0}-{1}", ((WorkshopSave)level).workshopID, type);
			else
				return;

			//Search for it in list in cache
			if (instance.mLeaderboardCache.ContainsKey(leaderboardName))
			{
				callback.Invoke(instance.mLeaderboardCache[leaderboardName]);
				return;
			}

			instance.StartCoroutine(instance.leaderboardSearch(leaderboardName, callback));
		}

		IEnumerator leaderboardSearch(string leaderboardName, UnityAction<Leaderboard> callback)
		{
			// A name that is already being loaded ends this second request at once, and its
			// callback is not invoked. This also means the cache Add below never meets a duplicate
			// key.
			if(mLoadingLeaderboards.Contains(leaderboardName))
			{
				yield break;
			}
			mLoadingLeaderboards.Add(leaderboardName);

			//Get leaderboard for level
			Leaderboard leaderboard = instance.mClient.GetLeaderboard(leaderboardName, Client.LeaderboardSortMethod.Ascending, Client.LeaderboardDisplayType.Numeric);

			//Wait until leaderboard is returned
			float beginTime = Time.unscaledTime;
			bool timeOut = false;
			while(!leaderboard.IsValid)
			{
				// Uses unscaled time, so a paused time scale does not stretch the wait. With
				// leaderboardTimeout at 10, the loop gives up once more than 10 seconds have
				// passed. Nothing is cached and the callback is not called, so a later request
				// tries again.
				timeOut = (Time.unscaledTime - beginTime) > leaderboardTimeout;

				if(timeOut)
				{
					mLoadingLeaderboards.Remove(leaderboardName);
					yield break;
				}

				yield return null;
			}
			mLoadingLeaderboards.Remove(leaderboardName);

			//Add the leaderboard to the cache
			instance.mLeaderboardCache.Add(leaderboardName, leaderboard);

			//Return the leaderboard to the function
			callback.Invoke(leaderboard);
		}
		#endregion //callbacks

		#region Workshop
		public static void CreateWorkshopItem(string mapSavePath, string title, string description, List<string> tags, Texture2D thumbnail, Facepunch.Steamworks.Workshop.Editor.VisibilityType visibility, UnityAction callback = null)
		{
			instance.StartCoroutine(instance.createWorkshopItem(mapSavePath, title, description, tags, thumbnail, visibility, callback));
		}

		public static string GetUserName()
		{
			return instance.mClient.Username;
		}

		IEnumerator createWorkshopItem(string mapSavePath, string title, string description, List<string> tags, Texture2D thumbnail, Facepunch.Steamworks.Workshop.Editor.VisibilityType visibility, UnityAction callback)
		{
			// Builds a new community item from the caller's title, description, visibility and
			// tags before any files are prepared.
			Facepunch.Steamworks.Workshop.Editor itemEditor = SteamMain.instance.mClient.Workshop.CreateItem (Facepunch.Steamworks.Workshop.ItemType.Community);
			itemEditor.Title = title;
			itemEditor.Description = description;
			itemEditor.Visibility = visibility;
			tags.ForEach(e => itemEditor.Tags.Add(e));

			//Copy MapFile to a temporary location
			string tempPath = Application.persistentDataPath + "/MapSave";
			// Steam uploads this whole folder as the item's content. It is created if missing, the
			// map file is copied in with overwrite, and the folder is deleted recursively after
			// the upload.
			System.IO.Directory.CreateDirectory(tempPath);
			string destinationName = tempPath + "/" + System.IO.Path.GetFileName(mapSavePath);
			System.IO.File.Copy(mapSavePath, destinationName, true);

			//Take image, save it to temporary location
			string screenshotPath = Application.persistentDataPath + "/ss.png";
			var bytes = ImageConversion.EncodeToPNG(thumbnail);
			System.IO.File.WriteAllBytes(screenshotPath, bytes);
			// The caller's thumbnail texture is destroyed here, so the caller must not use it
			// after starting an upload.
			Destroy(thumbnail);//We don't need it anymore, so lets destroy it

			//convert to backslash separators (for Steam only: the files are deleted below by their own paths)
			itemEditor.Folder = tempPath.Replace("/", "\\");
			itemEditor.PreviewImage = screenshotPath.Replace("/", "\\");
			itemEditor.Publish();
			// Shown for 10000 seconds, but logMessage replaces it with the result message below,
			// which stops the earlier message.
			logMessage("Uploading to Steam Workshop...", 10000);

			bool error = false;
			// Polls once per frame until publishing stops or an error string appears.
			while (!error && itemEditor.Publishing)
			{
				error = !string.IsNullOrEmpty(itemEditor.Error);
				yield return null;
			}
			// Read again after the loop, because publishing may finish in the same frame that an
			// error is set.
			error = !string.IsNullOrEmpty(itemEditor.Error);

			if (error)
			{
				logMessage(string.Format("Upload Error:\n{0}", itemEditor.Error), 10);
			}
			else
			{
				logMessage("Upload Success!", 5);
			}

			//Delete temporary files
			//Delete Directory
			System.IO.Directory.Delete(tempPath, true);
			//Delete Image
			System.IO.File.Delete(screenshotPath);

			// Opens the item's Steam page in the overlay so the user can accept the Workshop
			// terms.
			if (itemEditor.NeedToAgreeToWorkshopLegal)
				mClient.Overlay.OpenUrl($"steam://url/CommunityFilePage/{ itemEditor.Id }");

			
			// Runs whether the upload failed or succeeded.
			if (callback != null)
				callback.Invoke();

			yield break;
		}

		void workshopItemDownloaded (ulong id, Facepunch.Steamworks.Callbacks.Result result)
		{
			Debug.LogFormat("Item {0} has been downloaded!", id);
			Facepunch.Steamworks.Workshop.Item item = mClient.Workshop.GetItem(id);
			Debug.LogFormat("Download progress: {0}", item.DownloadProgress);
		}
		#endregion //Workshop

		#region CleanUp
		void OnApplicationQuit () 
		{
			Debug.LogFormat("Closing SteamClient");
			quit();
		}

		/// <summary>
		/// Disposes every cached leaderboard before the client that created them. Both references
		/// are then set to null, so a second call, such as from OnApplicationQuit after a startup
		/// failure, does nothing.
		/// </summary>
		void dispose()
		{
			if(mLeaderboardCache != null)
			{
				foreach(KeyValuePair<string, Leaderboard> lb in mLeaderboardCache)
				{
					if(lb.Value != null)
					{
						lb.Value.Dispose();
					}
				}
				mLeaderboardCache.Clear();
				mLeaderboardCache = null;
			}

			if(mClient != null)
			{
				mClient.Dispose();
				mClient = null;
			}
		}

		void quit()
		{
			dispose();

			Application.Quit();
		}
		#endregion //CleanUp

		//Adds an amount to a steam stat
		public static void StatsAdd(string name, int amount)
		{
			// StatsAdd and StatsSet return without doing anything when there is no client or no
			// stats interface, for example after dispose.
			if (client == null)
			{
				return;
			}

			if (client.Stats == null)
			{
				return;
			}

			client.Stats.Add(name, amount, true);
		}

		//Updates a steam stat with a new value
		public static void StatsSet(string name, int value)
		{
			if (client == null)
			{
				return;
			}

			if (client.Stats == null)
			{
				return;
			}

			client.Stats.Set(name, value, true);
		}

		#region UserMessage
		string mMessage = string.Empty;
		Coroutine mMessageCR;
		bool mMessageShowing;
		public Font guiFont;
		/// <summary>
		/// Only one message shows at a time. A new message stops the previous coroutine, so its
		/// timer cannot hide the new text early.
		/// </summary>
		private void logMessage(string message, float duration)
		{
			if(mMessageCR != null)
			{
				StopCoroutine(mMessageCR);
			}

			mMessageCR = StartCoroutine(logMessageCR(message, duration));
		}

		IEnumerator logMessageCR(string message, float duration)
		{
			mMessageShowing = true;
			mMessage = message;
			yield return new WaitForSecondsRealtime(duration);
			mMessageShowing = false;

			// Cleared so that logMessage does not stop a coroutine that has already finished.
			mMessageCR = null;
		}

		void OnGUI () 
		{
			if(mMessageShowing)
			{
				GUIStyle style = new GUIStyle(GUI.skin.label);
				style.font = guiFont;

				int width = 300;
				int height = 50;
				// A 300 by 50 box against the right edge, with its top at mid-height. On a 1920 by
				// 1080 screen it starts at x 1620, y 540.
				GUI.BeginGroup(new Rect(Screen.width - width, Screen.height / 2, width, height), GUI.skin.window);
				GUI.Label(new Rect(5, 5, width, height), mMessage, style);
				GUI.EndGroup();
			}
		}
		#endregion //UserMessage

	}
}
