/*
 * Builds the menu's resolution, quality and full-screen controls, and keeps the controls, the
 * screen and PlayerPrefs in step. Start loads the saved values, falling back to the current screen
 * and quality level. It then fills each control, attaching the change listener only after the
 * initial value is set. Each user change updates the cached fields, applies them through
 * Screen.SetResolution or QualitySettings, and saves all five settings at once.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

    public Dropdown screenResolutionsDropdown;
    public Dropdown qualitySettingsDropdown;
    public Toggle fullScreenToggle;

    private List<Resolution> mAllSupportedResolutions;

    /// <summary>
    /// These stay at -1 only until loadSettings runs, and Start calls it before any control reads
    /// them.
    /// </summary>
    private int mQualityLevel = -1;
    private int mScreenWidth = -1;
    private int mScreenHeight = -1;
    private int mScreenRefreshRate = -1;
    private bool mFullScreen = true;

    void Start()
    {
        loadSettings();
        populateScreenResolutions();
        populateQualitySettings();
        populateFullScreenToggle();
    }

    // Update is called once per frame
    void Update () {
    }

    void loadSettings()
    {
        mScreenWidth = PlayerPrefs.GetInt("screenWidth", Screen.currentResolution.width);
        mScreenHeight = PlayerPrefs.GetInt("screenHeight", Screen.currentResolution.height);
        mScreenRefreshRate = PlayerPrefs.GetInt("screenRefresh", Screen.currentResolution.refreshRate);
        // PlayerPrefs has no bool type, so full screen is stored as 1 or 0, and any other stored
        // value reads as windowed.
        mFullScreen = (PlayerPrefs.GetInt("screenFullScreen", Screen.fullScreen?1:0) == 1);

        mQualityLevel = PlayerPrefs.GetInt("qualityLevel", QualitySettings.GetQualityLevel());
    }

    void saveSettings()
    {
        PlayerPrefs.SetInt("screenWidth", mScreenWidth);
        PlayerPrefs.SetInt("screenHeight", mScreenHeight);
        PlayerPrefs.SetInt("screenRefresh", mScreenRefreshRate);
        PlayerPrefs.SetInt("screenFullScreen", mFullScreen?1:0);
        
        PlayerPrefs.SetInt("qualityLevel", mQualityLevel);

        PlayerPrefs.Save();
    }

    void populateScreenResolutions()
    {
        // The list is kept so that a dropdown index maps straight back to its Resolution in
        // onResolutionDropdownChange.
        mAllSupportedResolutions = new List<Resolution>(Screen.resolutions);

        screenResolutionsDropdown.options.Clear();
        
        foreach (Resolution r in mAllSupportedResolutions)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(r.ToString());
            
            screenResolutionsDropdown.options.Add(option);
        }

        // A Resolution is built from the saved fields so IndexOf can search the supported list for
        // it; IndexOf gives -1 when no supported entry equals it.
        Resolution currentResolution = new Resolution();

        currentResolution.width = mScreenWidth;
        currentResolution.height = mScreenHeight;
        currentResolution.refreshRate = mScreenRefreshRate;

        // The value is set before the listener is added below, so this initial selection does not
        // re-apply or re-save the resolution.
        screenResolutionsDropdown.value = mAllSupportedResolutions.IndexOf(currentResolution);

        screenResolutionsDropdown.onValueChanged.AddListener(onResolutionDropdownChange);
    }

    void populateQualitySettings()
    {
        List<string> allDefinedQualityLevels = new List<string>(QualitySettings.names);

        qualitySettingsDropdown.options.Clear();

        foreach (string s in allDefinedQualityLevels)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(s);
            qualitySettingsDropdown.options.Add(option);
        }

        // The quality level doubles as the dropdown index because the options were added in
        // QualitySettings.names order, e.g. level 2 selects the third name.
        qualitySettingsDropdown.value = mQualityLevel;

        qualitySettingsDropdown.onValueChanged.AddListener(onQualitySettingsDropdownChange);
    }

    void populateFullScreenToggle()
    {
        fullScreenToggle.isOn = mFullScreen;

        fullScreenToggle.onValueChanged.AddListener(onFullScreenToggleChange);
    }

    void onResolutionDropdownChange(int newValue)
    {
        // newValue indexes mAllSupportedResolutions, whose order matches the options added in
        // populateScreenResolutions.
        mScreenWidth = mAllSupportedResolutions[newValue].width;
        mScreenHeight = mAllSupportedResolutions[newValue].height;
        mScreenRefreshRate = mAllSupportedResolutions[newValue].refreshRate;

        // The screen change is applied first, then every setting is persisted, including the
        // unchanged ones.
        updateScreenSettings();
        saveSettings();
    }

    void onQualitySettingsDropdownChange(int newValue)
    {
        mQualityLevel = newValue;
        QualitySettings.SetQualityLevel(mQualityLevel);
        saveSettings();
    }

    void onFullScreenToggleChange(bool newVal)
    {
        mFullScreen = newVal;
        updateScreenSettings();
        saveSettings();
    }

    void updateScreenSettings()
    {
        Screen.SetResolution(mScreenWidth, mScreenHeight, mFullScreen, mScreenRefreshRate);
    }
}
