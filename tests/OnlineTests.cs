using System;
using Object = UnityEngine.Object;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CarriedAway.Core;
using CarriedAway.GIF;
using CarriedAway.Lang;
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

    // A new sandbox map named and saved, then published from the map editor's upload popup; back at the menu.
    static void Publish(string name)
    {
        TestGame.Run("ui SandboxButton;frames 110;ui LevelNameInput;type " + name + ";ui SaveButton;frames 2");
        TestGame.Run("ui UploadButton;frames 3;ui TagsInput;type steep;ui UploadItemButton;frames 5;" + ToMenu);
    }

    [Fact]
    public void SteamStartsSignedInNotOwningTheGame()
    {
        TestGame.Start();
        Assert.True(SteamMain.client.IsValid);
        Assert.False(SteamMain.client.IsSubscribed);
        Assert.Equal(SteamMain.client.Username, SteamMain.GetUserName());
        Assert.Equal(Language.english, LanguageManager.CurrentLanguage);
        Done();
    }

    // Publish, browse, subscribe and play a map, then delete one's own item from "My maps".
    [Fact]
    public void AMapIsPublishedSubscribedPlayedAndDeleted()
    {
        TestGame.Start();
        Publish("Summit");
        TestGame.Run("ui WorkshopButton;frames 60");
        var item = Newest().item;
        Assert.Equal("Summit", item.Title);
        Assert.Equal("Summit", Object.FindObjectsOfType<Text>().First(t => t.name == "PreviewTitle").text);
        TestGame.Run("ui SubscribeButton;frames 5;ui SubscribeButton;frames 120");
        Assert.True(item.Subscribed && item.Installed);
        Assert.Equal(GameModeType.Builder, GameModeManager.CurrentGameModeType);
        Assert.Equal(item.Id, ((WorkshopSave)MapEditor.currentMapSave).workshopID);
        Assert.Equal("Summit", MapEditor.currentMapSave.levelNameNonTranslated);
        TestGame.Run(ToMenu + ";ui WorkshopButton;frames 60;ui MyMapsToggle;frames 5");
        var row = Object.FindObjectsOfType<WorkshopItemResultGO>().First(r => r.id == item.Id);
        Assert.True(EventSystem.HostClick(row.deleteButton.gameObject));
        TestGame.Run("frames 1;ui YesButton;frames 2;ui ReturnToHomescreenButton;frames 60");
        Assert.Null(SteamMain.client.Workshop.GetItem(item.Id));
        Assert.False(row.gameObject.activeSelf);
        Done();
    }

    // The workshop's newest item row (everyone's maps, by date).
    static WorkshopItemResultGO Newest() => Object.FindObjectsOfType<WorkshopItemResultGO>().OrderByDescending(r => r.item.Created).First();

    // A played workshop map's score goes to its board ("<id>-Score"); the results screen's board shows it around the
    // player with the top line. A map with no board (the menu map) gets no answer: the board keeps its loading row.
    [Fact]
    public void AScoreIsSubmittedAndTheBoardShowsItOrKeepsLoading()
    {
        TestGame.Start();
        Publish("Ridge");
        TestGame.Run("ui WorkshopButton;frames 60;ui MyMapsToggle;frames 5");
        Assert.True(EventSystem.HostClick(Newest().button.gameObject));
        TestGame.Run("ui SubscribeButton;frames 5;ui SubscribeButton;frames 120");
        Leaderboard.SubmitScore();
        TestGame.Run("frames 5");
        var board = Resources.FindObjectsOfTypeAll<LeaderboardGO>().First();
        board.PopulateAroundMe(MapEditor.currentMapSave);
        TestGame.Run("frames 5");
        var row = board.leaderboardEntryParent.GetComponentInChildren<LeaderboardEntryGO>(true);
        Assert.Equal("1", row.rank.text);
        Assert.Equal(SteamMain.GetUserName(), row.tag.text);
        Assert.Equal("Top of the leaderboard!", board.topPercentageText.text);
        TestGame.Run(ToMenu);
        board.Populate(MapEditor.currentMapSave);
        TestGame.Run("frames 5");
        Assert.Equal(new[] { "LeaderboardLoading(Clone)" }, board.leaderboardEntryParent.Cast<Transform>().Select(t => t.name));
        // The menu came back at the workshop the map was played from.
        TestGame.Run("ui ReturnToHomescreenButton;frames 60");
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
            for (int wait = 0; wait < 400 && !File.Exists(stats); wait++)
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
    // audio manager's pooled clip.
    [Fact]
    public void MusicClicksAndPooledClipsPlay()
    {
        TestGame.Start();
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.Key == "Play_Music_Gameplay");
        TestGame.Run("ui WorkshopButton;frames 60");
        Assert.Equal("Play_Menu_Click", AkSoundEngine.PostedEvents.Last().Key);
        TestGame.Run("ui ReturnToHomescreenButton;frames 60;ui SandboxButton;frames 110;key Tab;frames 5");
        Assert.Contains(Object.FindObjectOfType<AudioManager>().GetComponents<AudioSource>(), source => source.isPlaying && source.clip != null);
        TestGame.Run("key Tab;frames 5;" + ToMenu);
        Done();
    }

    // The options' recording settings reach the recorder; the replay panel saves its frames as a GIF in the recordings
    // folder; the rider line-up writes one picture a rider.
    [Fact]
    public void TheRunIsSavedAsAGifAndRidersPhotographed()
    {
        TestGame.Start();
        TestGame.Run("ui OptionsButton;ui RecorderButton;ui FPSSlider 10;ui RecordTimeSlider 2;ui OkayButton;frames 40");
        var replay = Resources.FindObjectsOfTypeAll<GIFRecorderManager>().First();
        Assert.Equal(10, replay.recorder.GetFrameRate());
        replay.Toggle();
        TestGame.Run("frames 2");
        string gif = replay.recorder.createdFiles.Last();
        Assert.StartsWith(Path.Combine(Application.persistentDataPath, "Recordings"), gif);
        Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 6));
        replay.ClosePanel();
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
