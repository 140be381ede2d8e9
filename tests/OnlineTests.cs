using System;
using Object = UnityEngine.Object;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CarriedAway.Core;
using CarriedAway.Leaderboards;
using CarriedAway.Sandbox;
using CarriedAway.Steam;
using CarriedAway.Steam.Workshop;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The online and media jobs: Steam, the workshop, leaderboards, stats, sound, recording and the sky.
public class OnlineTests
{
    const string ToMenu = "key Escape;ui YesButton;frames 110";

    static void Done()
    {
        Assert.Equal(GameModeType.MainMenu, GameModeManager.CurrentGameModeType);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    const string Upload = "ui TagsInput;type steep;ui UploadItemButton;frames 5;" + ToMenu;

    // A new sandbox map named and saved, with the map editor's upload popup open.
    static void OpenUpload(string name)
    {
        TestGame.Run("ui SandboxButton;frames 110;ui LevelNameInput;type " + name + ";ui SaveButton;frames 2;ui UploadButton;frames 3");
    }

    // The titles of the workshop items that a category toggle lists.
    static string[] Listed(string toggle)
    {
        TestGame.Run("ui " + toggle + ";frames 5");
        return Object.FindObjectsOfType<WorkshopItemResultGO>().Select(r => r.item.Title).OrderBy(t => t).ToArray();
    }

    // Two maps published, the first with a new picture (the popup hides for a count-down of 3 s, then shows the picture);
    // Subscribed lists only what is subscribed to. Subscribing to one plays it; its score goes to its board ("<id>-Score"),
    // which shows it around the player with the top line, while the menu map, with no board, keeps the loading row. One's
    // own item is deleted from "My maps".
    [Fact]
    public void MapsArePublishedSubscribedPlayedScoredAndDeleted()
    {
        TestGame.Start();
        OpenUpload("Summit");
        var popup = Resources.FindObjectsOfTypeAll<WorkshopItemPopup>().First();
        var picture = popup.thumbailPreview.sprite;
        TestGame.Run("ui TakeNewThumbnailButton;frames 2");
        Assert.False(popup.parent.activeSelf);
        Assert.Equal("3", popup.cameraCountdownText.text);
        TestGame.Run("frames 240");
        Assert.True(popup.parent.activeSelf);
        Assert.NotSame(picture, popup.thumbailPreview.sprite);
        TestGame.Run(Upload);
        OpenUpload("Ridge");
        // Uploaded without its solution, which comes back to the map though the popup, opened again before the
        // upload ends, has the solution switched on.
        var solution = MapEditor.currentMapSave.levelSave;
        foreach (string name in new[] { "UploadItemButton", "UploadButton", "SolutionToggle" })
            Assert.True(EventSystem.HostClick(Object.FindObjectsOfType<Selectable>().First(s => s.name == name).gameObject));
        TestGame.Run("frames 5");
        Assert.Same(solution, MapEditor.currentMapSave.levelSave);
        TestGame.Run("ui CancelUploadButton;" + ToMenu + ";ui WorkshopButton;frames 60");
        Assert.Equal(new[] { "Ridge", "Summit" }, Listed("EveryonesMapsToggle"));
        Assert.Empty(Listed("SubscribedMapsToggle"));
        Listed("EveryonesMapsToggle");
        var row = Object.FindObjectsOfType<WorkshopItemResultGO>().First(r => r.item.Title == "Summit");
        var item = row.item;
        Assert.True(EventSystem.HostClick(row.button.gameObject));
        Assert.Equal("Summit", Object.FindObjectsOfType<Text>().First(t => t.name == "PreviewTitle").text);
        TestGame.Run("ui SubscribeButton;frames 5;ui SubscribeButton;frames 120");
        Assert.True(item.Subscribed && item.Installed);
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        Assert.Equal(item.Id, ((WorkshopSave)MapEditor.currentMapSave).workshopID);
        Assert.Equal("Summit", MapEditor.currentMapSave.levelNameNonTranslated);
        Leaderboard.SubmitScore();
        TestGame.Run("frames 5");
        var board = Resources.FindObjectsOfTypeAll<LeaderboardGO>().First();
        board.PopulateAroundMe(MapEditor.currentMapSave);
        TestGame.Run("frames 5");
        var entry = board.leaderboardEntryParent.GetComponentInChildren<LeaderboardEntryGO>(true);
        Assert.Equal("1", entry.rank.text);
        Assert.Equal(SteamMain.GetUserName(), entry.tag.text);
        Assert.Equal("Top of the leaderboard!", board.topPercentageText.text);
        TestGame.Run(ToMenu);
        board.Populate(MapEditor.currentMapSave);
        TestGame.Run("frames 5");
        Assert.Equal(new[] { "LeaderboardLoading(Clone)" }, board.leaderboardEntryParent.Cast<Transform>().Select(t => t.name));
        // The menu came back at the workshop the map was played from.
        Assert.Equal(new[] { "Summit" }, Listed("SubscribedMapsToggle"));
        Assert.Equal(new[] { "Ridge", "Summit" }, Listed("MyMapsToggle"));
        row = Object.FindObjectsOfType<WorkshopItemResultGO>().First(r => r.id == item.Id);
        Assert.True(EventSystem.HostClick(row.deleteButton.gameObject));
        TestGame.Run("frames 1;ui YesButton;frames 2;ui ReturnToHomescreenButton;frames 60");
        Assert.Null(SteamMain.client.Workshop.GetItem(item.Id));
        Assert.False(row.gameObject.activeSelf);
        Done();
    }

    // A run's stats go to the stats server at its own URL, through the http_proxy setting, when the simulation ends.
    [Fact]
    public void ARunsStatsReachTheStatsServer()
    {
        TestGame.Start();
        string folder = Path.Combine(Application.persistentDataPath, "server");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string server = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Servers/bin"), "Servers.dll", SearchOption.AllDirectories).First();
        using var process = Process.Start(new ProcessStartInfo("dotnet", new[] { server, port.ToString(), folder }) { RedirectStandardOutput = true });
        try
        {
            process.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            TestGame.Run("ui SandboxButton;frames 110;ui LevelNameInput;type Valley;ui ToBuilderButton;frames 5;ui PlayButton;frames 30;ui StopButton;frames 5");
            string stats = Path.Combine(folder, "stats.txt");
            for (int wait = 0; wait < 400 && !(File.Exists(stats) && File.ReadAllText(stats).EndsWith(Environment.NewLine)); wait++)
                System.Threading.Thread.Sleep(50);
            string sent = File.ReadAllText(stats);
            Assert.Contains("levelName=Valley", sent);
            Assert.Contains("deviceID=" + SteamMain.GetUserName(), sent);
            TestGame.Run(ToMenu);
        }
        finally
        {
            process.Kill();
        }
        Done();
    }

    // Music plays from the start and changes layer in the menu; menu buttons click; entering the builder plays the
    // audio manager's pooled clip, once also after the manager is switched off and on.
    [Fact]
    public void MusicClicksAndPooledClipsPlay()
    {
        TestGame.Start();
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.Key == "Play_Music_Gameplay");
        TestGame.Run("ui WorkshopButton;frames 60");
        Assert.Equal("Play_Menu_Click", AkSoundEngine.PostedEvents.Last().Key);
        TestGame.Run("ui ReturnToHomescreenButton;frames 60;ui SandboxButton;frames 110;key Tab;frames 5");
        var audio = Object.FindObjectOfType<AudioManager>();
        Assert.Contains(audio.GetComponents<AudioSource>(), source => source.isPlaying && source.clip != null);
        audio.enabled = false;
        audio.enabled = true;
        AudioManager.StopAllSounds();
        TestGame.Run("key Tab;frames 5;key Tab;frames 5");
        Assert.Single(audio.GetComponents<AudioSource>(), source => source.isPlaying);
        TestGame.Run("key Tab;frames 5;" + ToMenu);
        Done();
    }

    // The rider line-up writes one picture a rider.
    [Fact]
    public void TheRidersArePhotographed()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui RiderLineUpButton;frames 5");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "rider_1.png")));
        TestGame.Run(ToMenu);
        Done();
    }

    // Clouds are spawned at the start line and drift right.
    [Fact]
    public void CloudsDriftAcrossTheSky()
    {
        TestGame.Start();
        var cloud = SkyClouds.instance.GetComponentInChildren<Cloud>();
        float x = cloud.transform.position.x;
        TestGame.Run("frames 10");
        Assert.True(cloud.transform.position.x > x);
        Done();
    }
}
