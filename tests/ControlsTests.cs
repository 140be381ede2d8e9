using System.IO;
using System.Linq;
using CarriedAway.Builder;
using CarriedAway.CameraControls;
using CarriedAway.Core;
using CarriedAway.Highlighting;
using CarriedAway.InputControls;
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlsTests
{
    static string Label(string button) => Object.FindObjectsOfType<Button>().First(b => b.name == button).GetComponentInChildren<Text>(true).text;

    static void Done()
    {
        Assert.Equal(GameModeType.MainMenu, GameModeManager.CurrentGameModeType);
        Assert.Equal(0, EngineHost.exceptionCount);
    }

    // Rebinding in the options: the row and the user scheme file take Ctrl+F (a popup closed with Escape takes no key),
    // Ctrl+F then acts (Shift+F and F3 do not); resetting through the yes/no dialog brings back F3 and deletes the file.
    [Fact]
    public void ARebindFiresWithItsModifierIsSavedAndResets()
    {
        TestGame.Start();
        string userFile = Path.Combine(Application.persistentDataPath, "user.json");
        TestGame.Run("ui OptionsButton;ui ControlsButton;ui Show FPS;down LeftControl;key F;up LeftControl;ui Show FPS;key Escape;key G;key Escape");
        Assert.Equal("Ctrl+F", InputManager.GetKeyBinding(InputControl.ToggleFPS).Split(": ")[1]);
        var saved = ScriptableObject.CreateInstance<ControlScheme>();
        saved.LoadFromDisk("user");
        Assert.Contains(saved.keyBindings, kb => kb.inputControl == InputControl.ToggleFPS && kb.key == KeyCode.F && kb.primaryModifier);
        int shownBefore = GUI.labels.Count;
        TestGame.Run("key F3;down LeftShift;key F;up LeftShift");
        Assert.Equal(shownBefore, GUI.labels.Count);
        TestGame.Run("down LeftControl;key F;up LeftControl");
        Assert.NotEqual(shownBefore, GUI.labels.Count);
        TestGame.Run("ui OptionsButton;ui ControlsButton;ui ResetControlsButton;ui YesButton;key Escape");
        Assert.Equal("F3", InputManager.GetKeyBinding(InputControl.ToggleFPS).Split(": ")[1]);
        Assert.False(File.Exists(userFile));
        Done();
    }

    // The options panel: Apply writes the settings to PlayerPrefs and applies them (window mode, shadows, volume, mute);
    // Cancel puts back the saved values.
    [Fact]
    public void OptionsApplySavesAndCancelRestores()
    {
        TestGame.Start();
        TestGame.Run("ui OptionsButton;ui GraphicsButton;ui WindowDropdown 1;ui ShadowsDropdown 0;ui SoundButton;ui MasterVolumeSlider 40;ui MuteToggle;ui ApplyButton");
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, PlayerPrefs.GetInt("screenFullScreen"));
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(40, PlayerPrefs.GetInt("MasterVolume"));
        Assert.Equal(0, AkSoundEngine.GlobalRTPCValues["volume_master"]);
        TestGame.Run("ui MuteToggle;ui MasterVolumeSlider 80;ui CancelButton");
        Assert.Equal(0, AkSoundEngine.GlobalRTPCValues["volume_master"]);
        TestGame.Run("ui OptionsButton;ui GraphicsButton;ui WindowDropdown 0;ui SoundButton;ui MuteToggle;ui OkayButton");
        Assert.True(Screen.fullScreen);
        Assert.Equal(1, PlayerPrefs.GetInt("screenFullScreen"));
        Assert.Equal(0.4f, AkSoundEngine.GlobalRTPCValues["volume_master"]);
        Done();
    }

    // Clearing the save data through the yes/no dialog takes back a level's completion, on disk too.
    [Fact]
    public void ClearDataResetsTheLevels()
    {
        TestGame.Start();
        var level = Resources.LoadAll<MapSave>("Levels").First();
        level.LevelComplete();
        TestGame.Run("ui OptionsButton;ui OtherButton;ui ClearDataButton;ui YesButton;ui CancelButton");
        Assert.False(level.completed);
        var reloaded = ScriptableObject.CreateInstance<MapSave>();
        level.completed = true;
        reloaded.LoadFromDisk(level.folderName, level.saveName);
        Assert.False(reloaded.completed);
        level.completed = false;
        Done();
    }

    // The main menu's screen settings: a resolution and a quality level, applied and saved.
    [Fact]
    public void MenuScreenSettingsApplyAndSave()
    {
        TestGame.Start();
        TestGame.Run("ui MenuResolutionDropdown 0;ui MenuQualityDropdown 1");
        Assert.Equal(1280, Screen.width);
        Assert.Equal(1280, PlayerPrefs.GetInt("screenWidth"));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("qualityLevel"));
        Done();
    }

    // Choosing a language changes every LanguageString at once, and a dropdown's options and caption (its first option
    // chosen) when it is shown again.
    [Fact]
    public void ALanguageChangesTheTexts()
    {
        TestGame.Start();
        TestGame.Run("ui OptionsButton;ui GraphicsButton;ui ShadowsDropdown 0;ui OkayButton");
        LanguageManager.CurrentLanguage = Language.german;
        TestGame.Run("ui OptionsButton;ui GraphicsButton");
        Assert.Equal("Optionen", Label("OptionsButton"));
        Assert.Equal("Übernehmen", Label("ApplyButton"));
        Assert.Equal("Fenster", Object.FindObjectsOfType<Dropdown>().First(d => d.name == "WindowDropdown").options[1].text);
        Assert.Equal("Keine", Object.FindObjectsOfType<Dropdown>().First(d => d.name == "ShadowsDropdown").captionText.text);
        LanguageManager.CurrentLanguage = Language.english;
        TestGame.Run("key Escape");
        Assert.Equal("Options", Label("OptionsButton"));
        Done();
    }

    // The camera on a sandbox map: D pans the flat view, C tweens to 3D (the OrthoBlocker goes), a right drag orbits
    // it with the eye cursor, and C tweens back to the flat view as it was left.
    [Fact]
    public void TheCameraPansTurnsTo3DOrbitsAndComesBack()
    {
        TestGame.Start();
        var camera = Camera.main.transform;
        TestGame.Run("ui SandboxButton;frames 100");
        float startX = camera.position.x;
        TestGame.Run("down D;frames 10;up D");
        Vector3 flat = camera.position;
        Assert.True(flat.x > startX + 4);
        TestGame.Run("key C;frames 45");
        Assert.Equal(CameraController.CameraMode.ThreeD, CameraController.CurrentMode);
        Assert.False(OrthoBlocker.instance.gameObject.activeSelf);
        float yaw = camera.eulerAngles.y;
        TestGame.Run("mouse 960 540;down Mouse1;mouse 1000 540");
        Assert.Equal("Eye", Cursor.texture.name);
        Assert.Equal(yaw + 16, camera.eulerAngles.y, 1);
        TestGame.Run("up Mouse1;key C;frames 45");
        Assert.Equal(CameraController.CameraMode.TwoD, CameraController.CurrentMode);
        Assert.True(OrthoBlocker.instance.gameObject.activeSelf);
        Assert.Equal(flat.x, camera.position.x, 1);
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }

    // Hovering a placed tree lights its emission until the mouse leaves. In the builder, hovering a built plank outlines
    // it (ObjectHighlighter) with the building cursor; once the selection box has gathered the parts, the box around the
    // object under the mouse (UISelection) shows, and goes when the mouse leaves.
    [Fact]
    public void HoveringItemsAndPartsHighlightsThem()
    {
        TestGame.Start();
        TestGame.Run("ui SandboxButton;frames 110;ui Tree;world 5 2;key Mouse0;key Escape;world 5 0.15");
        var tree = Assert.Single(BuildEditMode.allItems).GetComponent<Renderer>().material;
        Assert.True(tree.IsKeywordEnabled("_EMISSION"));
        TestGame.Run("world 20 20");
        Assert.False(tree.IsKeywordEnabled("_EMISSION"));
        TestGame.Run("ui MapItemMaxPlus;key Tab;frames 30;ui MapItemButton;world 5 10;key Mouse0");
        TestGame.Run("ui PlankTool;world 5 1;down Mouse0;world 7 3;up Mouse0;world 6 2");
        Assert.True(ObjectHighlighter.instance.GetComponent<LineRenderer>().enabled);
        Assert.Equal("Building", Cursor.texture.name);
        TestGame.Run("ui SelectButton;world 4 0;down Mouse0;world 8 4;up Mouse0;world 6 2");
        Assert.Same(Graph.links[0].objectInteraction, SelectionBox.objectUnderMouse);
        var box = Object.FindObjectOfType<UISelection>().GetComponentInChildren<Image>(true).gameObject;
        Assert.True(box.activeSelf);
        TestGame.Run("world 20 20");
        Assert.Null(SelectionBox.objectUnderMouse);
        Assert.False(box.activeSelf);
        Assert.False(ObjectHighlighter.instance.GetComponent<LineRenderer>().enabled);
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }

    // A focused text field keeps the game's keys from acting (D does not pan) until a click on the map ends the focus;
    // the action blocker pauses the game while shown, and Escape hides it and runs on.
    [Fact]
    public void TextFocusAndTheBlockerHoldTheGameBack()
    {
        TestGame.Start();
        var camera = Camera.main.transform;
        TestGame.Run("ui SandboxButton;frames 100;ui LevelNameInput");
        float x = camera.position.x;
        TestGame.Run("down D;frames 10;up D");
        Assert.Equal(x, camera.position.x);
        TestGame.Run("click 960 200;down D;frames 10;up D");
        Assert.NotEqual(x, camera.position.x);
        ActionBlocker.Show();
        Assert.Equal(0, Time.timeScale);
        TestGame.Run("key Escape");
        Assert.False(ActionBlocker.instance.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        TestGame.Run("key Escape;ui YesButton;frames 75");
        Done();
    }
}
