// The online and media part of the first scene: the leaderboard (its singleton, and the board with its rows and
// scroll buttons on the level-complete screen, whose replay panel saves the options' recorder's GIF), the workshop
// (the upload popup of the map editor, the browser in the main menu), menu click sounds, an event sound for the
// audio manager's pool, the rider line-up photo button, and the sky clouds.
using System;
using System.Collections.Generic;
using System.Linq;
using CarriedAway.GIF;
using CarriedAway.Lang;
using CarriedAway.Leaderboards;
using CarriedAway.MainMenu;
using CarriedAway.Sandbox;
using CarriedAway.Simulation;
using CarriedAway.Steam.Workshop;
using FlashbackVideoRecorder;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainScene;

public static class OnlineScene
{
    public static void Build(Func<string, GameObject> root, GameObject managers, MapEditor mapEditor, Transform mapEditorCanvas,
        LevelComplete levelComplete, MainMenuGameMode mainMenu)
    {
        // The level-complete screen's score panel: the board (rows around the player first) and its scroll buttons.
        managers.AddComponent<Leaderboard>();
        var scorePanel = levelComplete.scorePanel = Node("ScorePanel", levelComplete.transform);
        var board = levelComplete.leaderboard = scorePanel.AddComponent<LeaderboardGO>();
        board.maxEntries = 10;
        board.leaderboardEntryParent = Node("Entries", scorePanel.transform).transform;
        board.leaderboardLoadingTemplate = EngineHost.Prefab("LeaderboardLoading", prefab => Label(prefab.transform, "Text", "Loading..."));
        board.leaderboardEntryGOTemplate = EngineHost.Prefab("LeaderboardEntry", prefab =>
        {
            var entry = prefab.AddComponent<LeaderboardEntryGO>();
            entry.background = prefab.AddComponent<Image>();
            entry.highlightSelfColour = Color.yellow;
            entry.rank = Label(prefab.transform, "Rank", "");
            entry.trophyImage = Add<Image>(prefab.transform, "Trophy");
            entry.tag = Label(prefab.transform, "Name", "");
            entry.remainingBudget = Label(prefab.transform, "Spent", "");
        }).GetComponent<LeaderboardEntryGO>();
        board.topPercentageText = Label(scorePanel.transform, "TopPercentage", "");
        board.topString = Key("top");
        board.topOfLeaderboardString = Key("topOfLeaderboard");
        Button(scorePanel.transform, "ScrollTopButton", "Top", board.ScrollTopOnClick);
        Button(scorePanel.transform, "ScrollUpButton", "Up", board.ScrollUpOnClick);
        Button(scorePanel.transform, "ScrollDownButton", "Down", board.ScrollDownOnClick);
        Button(scorePanel.transform, "ScrollBottomButton", "Bottom", board.ScrollBottomOnClick);
        Button(scorePanel.transform, "ScrollMeButton", "Me", board.ScrollMeOnClick);

        // The replay panel: opening it saves the recorder's frames (the recorder the options set up) as a GIF.
        var replay = levelComplete.replayPanel = Add<GIFRecorderManager>(levelComplete.transform, "ReplayPanel");
        replay.gameObject.SetActive(false);
        replay.recorder = Resources.FindObjectsOfTypeAll<FlashbackRecorder>().First();
        Button(levelComplete.transform, "ReplayButton", "Replay", levelComplete.ReplayButton);

        // The map editor's upload button and the workshop popup it opens.
        Button(mapEditorCanvas, "UploadButton", "Upload", mapEditor.UploadButton);
        var popup = mapEditor.workshopUploadPanel = Add<WorkshopItemPopup>(mapEditorCanvas, "WorkshopItemPopup");
        popup.gameObject.SetActive(false);
        popup.parent = Node("PopupPanel", popup.transform);
        var panel = popup.parent.transform;
        popup.titleInput = Field(panel, "TitleInput");
        popup.descriptionInput = Field(panel, "DescriptionInput");
        popup.tagsInput = Field(panel, "TagsInput");
        popup.thumbailPreview = Add<Image>(panel, "ThumbnailPreview");
        // The new-picture button stands outside the panel, which hides while the picture is taken.
        popup.thumbailTakeNew = Button(popup.transform, "TakeNewThumbnailButton", "New picture", popup.TakeNewOnClick);
        popup.cameraCountdownText = Label(popup.transform, "CameraCountdown", "");
        popup.visibilityInput = Add<Dropdown>(panel, "VisibilityDropdown");
        popup.visibilityInput.captionText = Label(popup.visibilityInput.transform, "Label", "");
        popup.visibilityInput.AddOptions(new List<string> { "Public", "Friends only", "Private" });
        popup.solutionToggle = Add<Toggle>(panel, "SolutionToggle");
        Label(popup.solutionToggle.transform, "Label", "Include the solution");
        Button(panel, "UploadItemButton", "Upload", popup.UploadOnClick);
        Button(panel, "CancelUploadButton", "Cancel", popup.CancelOnClick);

        // The workshop browser: the menu's workshop button turns the camera to it; the return button turns back.
        var workshopButton = Button(mainMenu.homeScreenButtons.transform, "WorkshopButton", "Workshop", () => mainMenu.GoToWorkshop());
        var returnButton = mainMenu.returnToHomescreenButton.AddComponent<Button>();
        Label(returnButton.transform, "Text", "Back");
        returnButton.onClick.AddListener(() => mainMenu.GoToHomeScreen());
        mainMenu.workshopCamera = RuntimeReferenceManager.GetRRSO<CameraInformation>("Workshop");
        var workshop = mainMenu.workshopCanvas = Add<WorkshopCanvas>(mainMenu.transform, "WorkshopCanvas");
        workshop.gameObject.SetActive(false);
        var browser = workshop.transform;
        workshop.resultsString = Key("results");
        workshop.deleteAreYouSureString = Key("deleteItemSure");
        workshop.todayString = Key("today");
        workshop.daysAgoString = Key("daysAgo");
        workshop.scrollRect = Add<ScrollRect>(browser, "Results");
        workshop.scrollRect.verticalScrollbar = Add<Scrollbar>(workshop.scrollRect.transform, "Scrollbar");
        workshop.itemsParent = Node("Items", workshop.scrollRect.transform).transform;
        workshop.itemTemplate = EngineHost.Prefab("WorkshopItem", prefab =>
        {
            var item = prefab.AddComponent<WorkshopItemResultGO>();
            item.button = prefab.AddComponent<Button>();
            item.title = Label(prefab.transform, "Title", "");
            item.type = Label(prefab.transform, "Type", "");
            item.date = Label(prefab.transform, "Date", "");
            item.ratingText = Label(prefab.transform, "Rating", "");
            item.deleteButton = Button(prefab.transform, "DeleteItemButton", "Delete", null);
        }).GetComponent<WorkshopItemResultGO>();
        workshop.resultsPageDisplay = Label(browser, "ResultsPage", "");
        workshop.loadingMessage = Label(browser, "LoadingMessage", "Loading...").gameObject;
        workshop.failedToLoad = Label(browser, "FailedToLoad", "No maps found").gameObject;
        Button(browser, "PreviousPageButton", "<", workshop.PreviousPageOnClick);
        Button(browser, "NextPageButton", ">", workshop.NextPageOnClick);
        Button(browser, "RetryButton", "Retry", workshop.RunLastQuery);
        workshop.searchField = Field(browser, "SearchInput");
        // The category toggles (everyone's first) and the sort toggles (by date first) are each one group.
        var categories = Add<ToggleGroup>(browser, "Categories");
        workshop.publicToggle = Toggle(categories, "EveryonesMapsToggle", "Everyone's maps", workshop.LoadEveryonesMaps);
        workshop.myItemsToggle = Toggle(categories, "MyMapsToggle", "My maps", workshop.LoadMyMaps);
        workshop.subscribedToggle = Toggle(categories, "SubscribedMapsToggle", "Subscribed", workshop.LoadSubscribedMaps);
        var sorts = Add<ToggleGroup>(browser, "Sorting");
        workshop.dateToggle = Toggle(sorts, "SortByDateToggle", "By date", workshop.SortByDate);
        workshop.ratingToggle = Toggle(sorts, "SortByRatingToggle", "By rating", workshop.SortByRating);
        var preview = Node("Preview", browser).transform;
        workshop.previewImage = Add<Image>(preview, "PreviewImage");
        workshop.previewTitle = Label(preview, "PreviewTitle", "");
        workshop.previewDescription = Label(preview, "PreviewDescription", "");
        workshop.previewAuthor = Label(preview, "PreviewAuthor", "");
        workshop.statsTextGO = Label(preview, "Stats", "");
        workshop.previewSubscribe = Button(preview, "SubscribeButton", "", null);
        workshop.previewSubscribeText = workshop.previewSubscribe.GetComponentInChildren<Text>(true);
        workshop.previewUnsubscribe = Button(preview, "UnsubscribeButton", "Unsubscribe", null);
        workshop.previewUpVote = Button(preview, "VoteUpButton", "+", null);
        workshop.previewDownVote = Button(preview, "VoteDownButton", "-", null);
        workshop.previewUpVoteCount = Label(preview, "VotesUp", "");
        workshop.previewDownVoteCount = Label(preview, "VotesDown", "");

        // Menu buttons click (the sound engine's menu click); the audio manager plays a pooled clip on entering the builder.
        foreach (var button in new[] { workshopButton, returnButton }.Concat(mainMenu.homeScreenButtons.GetComponentsInChildren<Button>(true)).Distinct())
            button.onClick.AddListener(button.gameObject.AddComponent<ClickSound>().OnClick);
        managers.GetComponent<AudioManager>().eventSounds.Add(new EventSound { eventName = GameEvent.BuildModeEntering, enabled = true, clips = new List<AudioClip> { new AudioClip() } });

        // The rider line-up photo (a tool on the map editor's bar): each rider prefab posed alone and photographed.
        var photo = Add<RiderLineUpPhoto>(mapEditor.transform, "RiderLineUp");
        photo.toPhoto = new List<GameObject> { Node("Rider1", photo.transform), Node("Rider2", photo.transform) };
        photo.toPhoto.ForEach(rider => rider.SetActive(false));
        Button(mapEditorCanvas, "RiderLineUpButton", "Rider photos", photo.Go);

        // The clouds drifting across the sky behind the map.
        var clouds = root("SkyClouds").AddComponent<SkyClouds>();
        clouds.startLine = new Vector3(-150, 40, 60);
        clouds.maxCloudCount = 6;
        clouds.preSpawn = true;
        clouds.preSpawnTime = 3;
        clouds.settings = Resources.LoadAll<CloudSettings>("Environment").First();
        clouds.settings.cloudPrefabs = new List<Cloud> { EngineHost.Prefab("Cloud", prefab =>
        {
            prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            prefab.AddComponent<Cloud>();
        }).GetComponent<Cloud>() };
    }

    static StringSet.LanguageKey Key(string key) => new StringSet.LanguageKey(key, "online");

    // A toggle of a group, the group's first one on; the game's method runs on each change, as the inspector wires it.
    static Toggle Toggle(ToggleGroup group, string name, string label, UnityAction action)
    {
        var toggle = Add<Toggle>(group.transform, name);
        Label(toggle.transform, "Label", label);
        toggle.isOn = group.transform.childCount == 1;
        toggle.group = group;
        toggle.onValueChanged.AddListener(on => action());
        return toggle;
    }

    static InputField Field(Transform parent, string name)
    {
        var field = Add<InputField>(parent, name);
        field.textComponent = Label(field.transform, "Text", "");
        field.placeholder = Label(field.transform, "Placeholder", "");
        return field;
    }
}
