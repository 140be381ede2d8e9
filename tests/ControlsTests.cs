using System.IO;
using System.Linq;
using CarriedAway.Core;
using CarriedAway.InputControls;
using CarriedAway.Lang;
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

    // Rebinding in the options: the row and the user scheme file take Ctrl+F, Ctrl+F then acts (Shift+F and F3 do not);
    // resetting through the yes/no dialog brings back F3 and deletes the file.
    [Fact]
    public void ARebindFiresWithItsModifierIsSavedAndResets()
    {
        TestGame.Start();
        string userFile = Path.Combine(Application.persistentDataPath, "user.json");
        TestGame.Run("ui OptionsButton;ui ControlsButton;ui Show FPS;down LeftControl;key F;up LeftControl;key Escape");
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

    // Choosing a language changes every LanguageString at once, and a dropdown's options when it is shown again.
    [Fact]
    public void ALanguageChangesTheTexts()
    {
        TestGame.Start();
        LanguageManager.CurrentLanguage = Language.german;
        TestGame.Run("ui OptionsButton;ui GraphicsButton");
        Assert.Equal("Optionen", Label("OptionsButton"));
        Assert.Equal("Übernehmen", Label("ApplyButton"));
        Assert.Equal("Fenster", Object.FindObjectsOfType<Dropdown>().First(d => d.name == "WindowDropdown").options[1].text);
        LanguageManager.CurrentLanguage = Language.english;
        TestGame.Run("key Escape");
        Assert.Equal("Options", Label("OptionsButton"));
        Done();
    }
}
