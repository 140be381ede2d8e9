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
}
