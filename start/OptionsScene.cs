// The options of the first scene, built in code: the options panel (open only while shown; its Start loads and applies
// the saved settings), the controls tab's rows and rebinding popup for InputManager, the main menu's screen settings
// (MainMenuController) and the cursors' textures. Texts carry LanguageString keys, so they follow the language.
using System;
using System.Collections.Generic;
using CarriedAway.Cursors;
using CarriedAway.InputControls;
using CarriedAway.Lang;
using CarriedAway.Options;
using FlashbackVideoRecorder;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainScene;

public static class OptionsScene
{
    /// <summary>
    /// root is MainScene's Root, so OptionsCanvas is recorded and switched on with the scene's
    /// other roots.
    /// </summary>
    public static void Build(Func<string, GameObject> root, InputManager input, CursorManager cursors, Transform homeScreen, Transform homeScreenButtons)
    {
        var canvas = root("OptionsCanvas");
        canvas.AddComponent<Canvas>();
        var options = canvas.AddComponent<OptionsPanel>();
        options.recorder = canvas.AddComponent<FlashbackRecorder>();
        options.panel = Node("OptionsPanel", canvas.transform);
        // The panel starts hidden, so the options open only when TogglePanel shows it.
        options.panel.SetActive(false);
        // The panel's backdrop catches the pointer, so the world under the open panel does not.
        options.panel.AddComponent<Image>();
        var panel = options.panel.transform;
        // A null key adds no LanguageString, so this text has no string-table key.
        options.panelLabel = Label(panel, "PanelLabel", null);
        options.okayButton = Button(panel, "OkayButton", "okay", options.Okay);
        options.applyButton = Button(panel, "ApplyButton", "apply", options.Apply);
        Button(panel, "CancelButton", "cancel", options.Cancel);
        // The five tab buttons are created without listeners and only stored on OptionsPanel.
        options.graphicsButton = Button(panel, "GraphicsButton", "graphics", null);
        options.soundButton = Button(panel, "SoundButton", "sound", null);
        options.controlsButton = Button(panel, "ControlsButton", "controls", null);
        options.recorderButton = Button(panel, "RecorderButton", "recorder", null);
        options.otherButton = Button(panel, "OtherButton", "other", null);
        // Every Key(...) looks up a word in the "options" table.
        options.graphicsString = Key("graphics");
        options.soundsString = Key("sound");
        options.controlsString = Key("controls");
        options.recorderString = Key("recorder");
        options.otherString = Key("other");
        options.fastestString = Key("fastest");
        options.fastString = Key("fast");
        options.goodString = Key("good");
        options.greatString = Key("great");
        options.customString = Key("custom");
        options.resetControlsAreYouSureString = Key("resetControlsSure");
        options.clearDataAreYouSureString = Key("clearDataSure");

        var graphics = (options.graphicsPanel = Node("GraphicsPanel", panel)).transform;
        // The resolution dropdown gets no keys, so it starts with no options and no
        // LanguageStringDropdown.
        options.screenResolutionsDropdown = Dropdown(graphics, "ResolutionDropdown");
        // Option indices follow the keys' order: 0 is fullScreen and 1 is windowed. AA runs 0 to 3
        // and shadows 0 to 4.
        options.windowDropdown = Dropdown(graphics, "WindowDropdown", "fullScreen", "windowed");
        options.AADropdown = Dropdown(graphics, "AADropdown", "aaOff", "aa2", "aa4", "aa8");
        options.shadowsDropdown = Dropdown(graphics, "ShadowsDropdown", "shadowsNone", "shadowsFastest", "shadowsFaster", "shadowsFast", "shadowsGood");
        options.ambientOcclusionToggle = Toggle(graphics, "AmbientOcclusionToggle", "ambientOcclusion");
        options.cameraEffectsToggle = Toggle(graphics, "CameraEffectsToggle", "cameraEffects");
        // Slider leaves wholeNumbers off, so this slider moves continuously between 0 and 3.
        options.qualitySlider = Slider(graphics, "QualitySlider", 0, 3);
        options.qualityLabel = Label(graphics, "QualityLabel", null);

        var sound = (options.soundPanel = Node("SoundPanel", panel)).transform;
        options.masterVolume = Slider(sound, "MasterVolumeSlider", 0, 100);
        options.sfxVolume = Slider(sound, "SFXVolumeSlider", 0, 100);
        options.musicVolume = Slider(sound, "MusicVolumeSlider", 0, 100);
        options.masterVolumeLabel = Label(sound, "MasterVolumeLabel", null);
        options.SFXVolumeLabel = Label(sound, "SFXVolumeLabel", null);
        options.musicVolumeLabel = Label(sound, "MusicVolumeLabel", null);
        options.muteToggle = Toggle(sound, "MuteToggle", "mute");

        // The controls tab: InputManager fills its four row parents and shows its popup while a new key is awaited.
        var controls = (options.controlsPanel = Node("ControlsPanel", panel)).transform;
        Button(controls, "ResetControlsButton", "resetControls", options.ResetControlsYesNo);
        // Passing false keeps the parents' local placement when they move from Managers into the
        // controls tab.
        foreach (var parent in new[] { input.camControlsParent, input.sandboxControlsParent, input.builderControlsParent, input.simulationControlsParent })
            parent.SetParent(controls, false);
        // Each row template holds a Name label and a BindingButton with a Binding label, all
        // without keys.
        input.controlPrefab = EngineHost.Prefab("ControlRow", row =>
        {
            Label(row.transform, "Name", null);
            Label(Add<Button>(row.transform, "BindingButton").transform, "Binding", null);
        });
        // The popup hangs on the canvas beside the panel, not inside it, so its active state does
        // not depend on the panel's.
        input.controlChangePopup = Node("ControlChangePopup", canvas.transform);
        input.controlChangePopup.SetActive(false);
        input.controlChangeLabelText = Label(input.controlChangePopup.transform, "ChangeLabel", null);
        input.controlChangeControlNameText = Label(input.controlChangePopup.transform, "ChangeControlName", null);
        input.controlChangeLabelString = new StringSet.LanguageKey("pressNew", "input");
        input.keyString = new StringSet.LanguageKey("key", "input");
        input.keysString = new StringSet.LanguageKey("keys", "input");
        input.mouseString = new StringSet.LanguageKey("mouse", "input");
        input.miceString = new StringSet.LanguageKey("mice", "input");
        input.leftMouseString = new StringSet.LanguageKey("leftMouse", "input");
        input.rightMouseString = new StringSet.LanguageKey("rightMouse", "input");
        input.middleMouseString = new StringSet.LanguageKey("middleMouse", "input");

        var recorder = (options.recorderPanel = Node("RecorderPanel", panel)).transform;
        // The recorder sliders span 5 to 30 for frames per second and 1 to 30 for recording time.
        options.fpsSlider = Slider(recorder, "FPSSlider", 5, 30);
        options.recordTimeSlider = Slider(recorder, "RecordTimeSlider", 1, 30);
        options.recorderDropdown = Dropdown(recorder, "RecorderDropdown", "recLow", "recHigh");
        options.fpsLabel = Label(recorder, "FPSLabel", null);
        options.timeLabel = Label(recorder, "TimeLabel", null);
        options.saveLocation = Label(recorder, "SaveLocation", null);
        options.saveLocationInputField = Add<InputField>(recorder, "SaveLocationInput");
        options.saveButton = Button(recorder, "SaveFolderButton", "saveFolder", null);

        var other = (options.otherPanel = Node("OtherPanel", panel)).transform;
        options.clearSavedDataButton = Button(other, "ClearDataButton", "clearData", null);
        options.smoothCameraToggle = Toggle(other, "SmoothCameraToggle", "smoothCamera");

        // This is the only button that opens the panel, and it sits among the home screen buttons.
        Button(homeScreenButtons, "OptionsButton", "options", options.TogglePanel);

        // The main menu's own screen settings.
        var screenSettings = Add<MainMenuController>(homeScreen, "ScreenSettings");
        // The main menu gets its own resolution, quality and full-screen controls, separate from
        // the options panel.
        screenSettings.screenResolutionsDropdown = Dropdown(screenSettings.transform, "MenuResolutionDropdown");
        screenSettings.qualitySettingsDropdown = Dropdown(screenSettings.transform, "MenuQualityDropdown");
        screenSettings.fullScreenToggle = Toggle(screenSettings.transform, "MenuFullScreenToggle", "fullScreen");

        // Blank cursor images, named for what they show.
        Texture2D Cursor(string name) => new Texture2D(32, 32) { name = name };
        cursors.openHandTexture = Cursor("OpenHand");
        cursors.closedHandTexture = Cursor("ClosedHand");
        cursors.wheelCursorTexture = Cursor("Wheel");
        cursors.buildingCursorTexture = Cursor("Building");
        cursors.ropeCursorTexture = Cursor("Rope");
        cursors.eyeCursorTexture = Cursor("Eye");
        cursors.selectionBoxTexture = Cursor("SelectionBox");
        cursors.writingCursorTexture = Cursor("Writing");
        cursors.defaultCursorTexture = Cursor("Default");
    }

    static StringSet.LanguageKey Key(string key) => new StringSet.LanguageKey(key, "options");

    // A text that does not catch the pointer; with a key, its words come from the string table.
    static Text Label(Transform parent, string name, string key)
    {
        var label = Add<Text>(parent, name);
        label.raycastTarget = false;
        if (key != null)
            label.gameObject.AddComponent<LanguageString>().languageKey = Key(key);
        return label;
    }

    static Button Button(Transform parent, string name, string key, UnityAction action)
    {
        var button = Add<Button>(parent, name);
        // The button's caption comes from the key, so a null key leaves it with no string-table
        // text.
        Label(button.transform, "Text", key);
        if (action != null)
            button.onClick.AddListener(action);
        return button;
    }

    static Toggle Toggle(Transform parent, string name, string key)
    {
        var toggle = Add<Toggle>(parent, name);
        Label(toggle.transform, "Label", key);
        return toggle;
    }

    static Slider Slider(Transform parent, string name, float min, float max)
    {
        var slider = Add<Slider>(parent, name);
        // The slider takes both ends exactly as given, for example 0 to 100 for the volumes.
        slider.maxValue = max;
        slider.minValue = min;
        return slider;
    }

    // A dropdown with a caption; with keys, its options come from the string table (LanguageStringDropdown).
    static Dropdown Dropdown(Transform parent, string name, params string[] keys)
    {
        var dropdown = Add<Dropdown>(parent, name);
        // The caption is a plain label with no key, so it shows whatever option is selected.
        dropdown.captionText = Label(dropdown.transform, "Label", null);
        if (keys.Length > 0)
        {
            // One blank option is added per key, so the count already matches when the keys
            // arrive. For example, WindowDropdown gets two blank options, which the keys
            // "fullScreen" and "windowed" then name.
            dropdown.AddOptions(new List<string>(Array.ConvertAll(keys, key => "")));
            dropdown.gameObject.AddComponent<LanguageStringDropdown>().dropdownOptions = new List<StringSet.LanguageKey>(Array.ConvertAll(keys, Key));
        }
        return dropdown;
    }
}
