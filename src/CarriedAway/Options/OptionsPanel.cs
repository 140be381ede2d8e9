/*
 * The options window for graphics, sound, recorder, controls and other settings. On Start it reads
 * the saved screen values and wires each tab button and control to a callback. It then fills the
 * controls from PlayerPrefs, shows the graphics tab, pushes the tab values into the engine and
 * disables Okay and Apply. Most control callbacks only enable Okay and Apply, which act as a dirty
 * flag. The exceptions are volume and mute, which reach the sound engine at once, and the quality
 * slider, which rewrites the four graphics controls. Okay and Apply copy the tab values into
 * QualitySettings, the screen, the image effects, the recorder and the camera, and then write
 * everything to PlayerPrefs. Cancel refills the controls from PlayerPrefs.
 */
using FlashbackVideoRecorder;
using System.Collections.Generic;
using System.IO;
using CarriedAway.InputControls;
using CarriedAway.CameraControls;
using CarriedAway.UI;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;
using CarriedAway.Lang;

namespace CarriedAway.Options
{
    public class OptionsPanel : SingletonA<OptionsPanel>
    {
        /// <summary>
        /// Receives the capture length, frame rate and output size from the recorder tab when
        /// settings are applied.
        /// </summary>
        public FlashbackRecorder recorder;
        public GameObject panel;
        public Text panelLabel;

        [Header("Buttons")]
        public Button okayButton;
        public Button applyButton;
        public Button graphicsButton;
        public Button soundButton;
        public Button controlsButton;
        public Button recorderButton;
        public Button otherButton;

        [Header("Panels")]
        public GameObject graphicsPanel;
        public GameObject soundPanel;
        public GameObject controlsPanel;
        public GameObject recorderPanel;
        public GameObject otherPanel;

        // Graphics Panel
        [Header("Graphics Tab")]
        public StringSet.LanguageKey graphicsString;
        public Dropdown screenResolutionsDropdown;
        public Dropdown AADropdown;
        public Dropdown shadowsDropdown;
        public Dropdown windowDropdown;
        public Toggle ambientOcclusionToggle;
        public Toggle cameraEffectsToggle;
        public Slider qualitySlider;
        public Text qualityLabel;

        public StringSet.LanguageKey fastestString;
        public StringSet.LanguageKey fastString;
        public StringSet.LanguageKey goodString;
        public StringSet.LanguageKey greatString;
        public StringSet.LanguageKey customString;
        
        /// <summary>
        /// Copy of Screen.resolutions taken each time the fields are populated. A screen dropdown
        /// index is used directly as an index into this list, so the two must stay in the same
        /// order.
        /// </summary>
        List<Resolution> mAllSupportedResolutions;
        /// <summary>
        /// The three screen fields below stay at -1 until loadSettings fills them. After that they
        /// hold the resolution last applied or loaded, which setResolutionFromTab compares against
        /// the dropdown.
        /// </summary>
        int mScreenWidth = -1;
        int mScreenHeight = -1;
        int mScreenRefreshRate = -1;
        /// <summary>
        /// Full-screen state last applied or loaded. Window dropdown index 0 means full screen, any
        /// other index means windowed.
        /// </summary>
        bool mFullScreen = true;

        // Sound Panel
        [Header("Sound Tab")]
        public StringSet.LanguageKey soundsString;
        public Slider masterVolume;
        public Slider sfxVolume;
        public Slider musicVolume;
        public Toggle muteToggle;
        public Text masterVolumeLabel;
        public Text SFXVolumeLabel;
        public Text musicVolumeLabel;

        // Recorder Panel
        [Header("Recorder Tab")]
        public StringSet.LanguageKey recorderString;
        public Slider fpsSlider;
        public Slider recordTimeSlider;
        public Dropdown recorderDropdown;
        public Text saveLocation;
        public InputField saveLocationInputField;
        public Button saveButton;
        public Text fpsLabel;
        public Text timeLabel;

        // Controls Panel
        [Header("Controls Tab")]
        public StringSet.LanguageKey controlsString;
        public StringSet.LanguageKey resetControlsAreYouSureString;

        /// Other panel
        [Header("Other Tab")]
        public StringSet.LanguageKey otherString;
        public Button clearSavedDataButton;
        public StringSet.LanguageKey clearDataAreYouSureString;
        public Toggle smoothCameraToggle;

        /// <summary>
        /// Order matters here. loadSettings must run before populateFields so the current
        /// resolution can be highlighted. addListeners runs before populateFields, so filling the
        /// controls fires their callbacks and enables Okay and Apply; settingsResetButtons
        /// therefore comes last to disable them again.
        /// </summary>
        void Start()
        {
            loadSettings();
            addListeners();
            populateFields();
            openGraphicsPanel();
            setSettingsFromTab();
            settingsResetButtons();
        }

        void OnEnable()
        {
            InputManager.Subscribe(inputControls, ActionPriority.High);
        }

        void OnDisable()
        {
            InputManager.UnSubscribe(inputControls, ActionPriority.High);
        }

        /// <summary>
        /// Registered at high priority while this component is enabled. It reacts to the cancel
        /// input only while the options panel is visible, closes the panel and then passes the
        /// control to UseControl.
        /// </summary>
        private void inputControls()
        {
            if ( InputManager.GetControl(InputControl.CancelCurrentOperation, InputEventType.DOWN) 
                 && panel.activeSelf)
            {
                ClosePanel();
                InputManager.UseControl(InputControl.CancelCurrentOperation);
            }
        }

        /// <summary>
        /// Shows a yes/no popup. Yes restores the default key bindings and hides the popup; no only
        /// hides it.
        /// </summary>
        public void ResetControlsYesNo()
        {
            YesNoDialog yesNo = CarriedAway.UI.UIPopupManager.GiveMeYesNoBox();
            yesNo.title = resetControlsAreYouSureString.Get();
            yesNo.yesCallback = delegate () { 
                InputManager.ResetDefaultControls();
                yesNo.Hide();
            };
            yesNo.noCallback = delegate () { 
                yesNo.Hide();
            };
            yesNo.OnShow();
        }

        #region SETUP_METHODS
        /// <summary>
        /// Only sets up callbacks. Both the resolution dropdown and the window-mode dropdown go to
        /// the same handler, which only marks the settings dirty; the screen actually changes only
        /// when setSettingsFromTab runs from Okay or Apply.
        /// </summary>
        void addListeners()
        {
            graphicsButton.onClick.AddListener(
                delegate { openGraphicsPanel(); }
            );

            soundButton.onClick.AddListener(
                delegate { openSoundPanel(); }
            );

            controlsButton.onClick.AddListener(
                delegate { openControlsPanel(); }
            );

            recorderButton.onClick.AddListener(
                delegate { openRecorderPanel(); }
            );

            otherButton.onClick.AddListener(
                delegate { openOtherPanel(); }
            );

            screenResolutionsDropdown.onValueChanged.AddListener(
                delegate (int newValue) { onResolutionDropdownChange(newValue); }
            );

            windowDropdown.onValueChanged.AddListener(
                delegate (int newValue) { onResolutionDropdownChange(newValue); }
            );

            AADropdown.onValueChanged.AddListener(
                delegate (int newValue) { onAAChanged(newValue); }
            );

            ambientOcclusionToggle.onValueChanged.AddListener(
                delegate (bool newVal) { onAmbientOcclusionChange(newVal); }
            );

            cameraEffectsToggle.onValueChanged.AddListener(
                delegate (bool newVal) { onCameraEffectsChange(newVal); }
            );

            shadowsDropdown.onValueChanged.AddListener(
                delegate (int newVal) { onShadowsChanged(newVal); }
            );

            qualitySlider.onValueChanged.AddListener(
                delegate (float newVal) { onQualitySliderChange(newVal); }
            );

            masterVolume.onValueChanged.AddListener(
                delegate (float newValue) { onMasterVolumeChanged(newValue); }
            );

            sfxVolume.onValueChanged.AddListener(
                delegate (float newVal) { onSFXVolumeChanged(newVal); }
            );

            musicVolume.onValueChanged.AddListener(
                delegate (float newVal) { onMusicVolumeChanged(newVal); }
            );

            muteToggle.onValueChanged.AddListener(
                delegate (bool newVal) { onMuteToggleChanged(newVal); }
            );

            fpsSlider.onValueChanged.AddListener(
                delegate (float newValue) { onFPSChanged(newValue); }
            );

            recordTimeSlider.onValueChanged.AddListener(
                delegate (float newValue) { onRecorderTimeChanged(newValue); }
            );

            recorderDropdown.onValueChanged.AddListener(
                delegate (int newValue) { onRecorderResolutionChanged(newValue); }
            );

            saveButton.onClick.AddListener(
                delegate { setSaveLocation(); }
            );

            clearSavedDataButton.onClick.AddListener(
                delegate { ClearDataOnClick(); }
            );

            smoothCameraToggle.onValueChanged.AddListener(
                delegate (bool newValue) {
                    onSmoothCameraChanged(newValue);
                }
            );
        }

        /// <summary>
        /// Each open method hides all five tabs first, shows one and sets the header text from that
        /// tab's language key.
        /// </summary>
        void openGraphicsPanel()
        {
            closeInnerPanels();
            panelLabel.text = graphicsString.Get();
            graphicsPanel.SetActive(true);
        }

        void openSoundPanel()
        {
            closeInnerPanels();
            panelLabel.text = soundsString.Get();
            soundPanel.SetActive(true);
        }

        void openControlsPanel()
        {
            closeInnerPanels();
            panelLabel.text = controlsString.Get();
            // Shown first: the rows' texts are looked up among active objects only.
            controlsPanel.SetActive(true);
            InputManager.instance.DisplayControlBox();
        }

        void openRecorderPanel()
        {
            closeInnerPanels();
            panelLabel.text = recorderString.Get();
            recorderPanel.SetActive(true);
        }

        void openOtherPanel()
        {
            closeInnerPanels();
            panelLabel.text = otherString.Get();
            otherPanel.SetActive(true);
        }

        /// <summary>
        /// Hides every inner tab so that the open method called next leaves exactly one visible.
        /// </summary>
        void closeInnerPanels()
        {
            graphicsPanel.SetActive(false);
            soundPanel.SetActive(false);
            controlsPanel.SetActive(false);
            recorderPanel.SetActive(false);
            otherPanel.SetActive(false);
        }

        /// <summary>
        /// Order matters. The quality slider is set before AA, shadows, ambient occlusion and
        /// camera effects. When the slider's value changes, it overwrites those four with a preset,
        /// and the saved individual values must then replace the preset. Master volume also comes
        /// before mute so that mute can override it.
        /// </summary>
        void populateFields()
        {
            populateScreenResolutions();
            populateQualitySlider();
            populateAA();
            populateShadows();
            populateAmbientOcclusion();
            populateCameraEffects();
            populateMasterVolume();
            populateMusicVolume();
            populateSFXVolume();
            populateMuteToggle();

            populateRecorderFPS();
            populateRecorderTime();
            populateRecorderDropdown();
            populateSaveLocations();

            populateControls();

            populateOther();
        }

        /// <summary>
        /// Rebuilds the dropdown options from the supported resolutions, sets the window-mode
        /// dropdown from PlayerPrefs, then selects the entry equal to the loaded width, height and
        /// refresh rate.
        /// </summary>
        void populateScreenResolutions()
        {
            mAllSupportedResolutions = new List<Resolution>(Screen.resolutions);
            screenResolutionsDropdown.options.Clear();

            foreach (Resolution resolution in mAllSupportedResolutions)
            {
                Dropdown.OptionData option = new Dropdown.OptionData(resolution.ToString());
                screenResolutionsDropdown.options.Add(option);
            }

            // get the current resolution and highlight it
            Resolution currentResolution = new Resolution();
            currentResolution.width = mScreenWidth;
            currentResolution.height = mScreenHeight;
            currentResolution.refreshRate = mScreenRefreshRate;

            // Stored as 1 = full screen (dropdown index 0), as loadSettings and MainMenuController read it.
            int currentScreenMode = PlayerPrefs.GetInt("screenFullScreen", Screen.fullScreen ? 1 : 0) == 1 ? 0 : 1;
            windowDropdown.value = currentScreenMode;
            windowDropdown.captionText.text = windowDropdown.options[windowDropdown.value].text;
            
            // If no entry is equal, the last option is chosen; with 10 entries and no match the
            // index is 9. With an empty list this gives -1, which the next line clamps to 0.
            screenResolutionsDropdown.value = mAllSupportedResolutions.IndexOf(currentResolution) == -1 ? screenResolutionsDropdown.options.Count - 1 : mAllSupportedResolutions.IndexOf(currentResolution);
            screenResolutionsDropdown.value = Mathf.Clamp(screenResolutionsDropdown.value, 0, 1000);
        }

        /// <summary>
        /// Default 2 selects the good preset. When the value changes, onQualitySliderChange applies
        /// that preset to the four graphics controls.
        /// </summary>
        void populateQualitySlider()
        {
            qualitySlider.value = PlayerPrefs.GetInt("QualitySlider", 2);
        }

        void populateAA()
        {
            AADropdown.value = PlayerPrefs.GetInt("AntiAliasing", 2);
        }

        /// <summary>
        /// Used by the quality presets. Changing the dropdown value fires onAAChanged, which
        /// recomputes the quality label and enables Okay and Apply.
        /// </summary>
        void populateAA(int value)
        {
            AADropdown.value = value;
        }

        void populateShadows()
        {
            shadowsDropdown.value = PlayerPrefs.GetInt("Shadows", 2);
        }

        void populateShadows(int value)
        {
            shadowsDropdown.value = value;
        }

        void populateAmbientOcclusion()
        {
            ambientOcclusionToggle.isOn = PlayerPrefs.GetInt("AmbientOcclusion", 1) == 1;
        }

        void populateCameraEffects()
        {
            cameraEffectsToggle.isOn = PlayerPrefs.GetInt("CameraEffects", 1) == 1;
        }

        void populateAmbientOcclusion(bool value)
        {
            ambientOcclusionToggle.isOn = value;
        }

        void populateCameraEffects(bool value)
        {
            cameraEffectsToggle.isOn = value;
        }

        /// <summary>
        /// The explicit set call is needed because onValueChanged fires only when the value
        /// actually changes. A saved 100 is sent to the sound engine as 1.0.
        /// </summary>
        void populateMasterVolume()
        {
            masterVolume.value = PlayerPrefs.GetInt("MasterVolume", 100);
            setMasterVolumeFromTab();
        }

        void populateSFXVolume()
        {
            sfxVolume.value = PlayerPrefs.GetInt("SFXVolume", 100);
            setSFXVolumeFromTab();
        }

        void populateMusicVolume()
        {
            musicVolume.value = PlayerPrefs.GetInt("MusicVolume", 100);
            setMusicVolumeFromTab();
        }

        /// <summary>
        /// Runs after populateMasterVolume, so a saved mute forces the master level to 0 even
        /// though the volume slider was just applied.
        /// </summary>
        void populateMuteToggle()
        {
            muteToggle.isOn = PlayerPrefs.GetInt("Mute", 0) == 0 ? false : true;
            setMuteFromTab();
        }

        /// <summary>
        /// These recorder values only fill the sliders and dropdown; the recorder receives them
        /// when setSettingsFromTab runs.
        /// </summary>
        void populateRecorderFPS()
        {
            fpsSlider.value = PlayerPrefs.GetInt("RecorderFPS", 15);
        }

        void populateRecorderTime()
        {
            recordTimeSlider.value = PlayerPrefs.GetInt("RecorderTime", 10);
        }

        void populateRecorderDropdown()
        {
            recorderDropdown.value = PlayerPrefs.GetInt("RecorderResolution", 1);
        }

        void populateOther()
        {
            smoothCameraToggle.isOn = PlayerPrefs.GetInt("smoothCamera", 0) == 1 ? true : false;
        }

        /// <summary>
        /// With no saved folder, the default is built from Application.dataPath by dropping its
        /// last part, or its last two on a macOS player, and appending Recordings/. For example,
        /// "C:/Games/App/App_Data" gives "C:/Games/App/Recordings/". On macOS,
        /// "/Apps/App.app/Contents" splits to "", "Apps", "App.app", "Contents" and gives
        /// "/Apps/Recordings/". The result is stored so that later calls take the else branch.
        /// </summary>
        void populateSaveLocations()
        {
            string saveFolder = PlayerPrefs.GetString("SaveFolder");
            if (saveFolder == string.Empty)
            {
                string[] parts = Application.dataPath.Split(new char[] { '/' });
                int subtractFromLength = 1;
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    subtractFromLength = 2;
                }
                for (int i = 0; i < parts.Length - subtractFromLength; i++)
                {
                    saveFolder += parts[i] + "/";
                }
                saveFolder += ("Recordings/");

                saveLocation.text = SanitizeDirectory(saveFolder);
                PlayerPrefs.SetString("SaveFolder", saveLocation.text);
            }
            else
            {
                saveLocation.text = saveFolder;
            }
        }

        /// <summary>
        /// Null gives an empty string. On macOS player or editor a leading slash is added. A
        /// trailing slash is always ensured, and the directory is created if it does not exist, so
        /// the returned path exists afterwards.
        /// </summary>
        string SanitizeDirectory(string dir)
        {
            if (dir == null) return string.Empty;

            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (!dir.StartsWith("/"))
                {
                    dir = "/" + dir;
                }
            }

            if (!dir.EndsWith("/"))
            {
                dir += "/";
            }

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return dir;
        }

        void populateControls()
        {
        }
        #endregion

        #region PANEL_CALLBACKS

        /// <summary>
        /// The four graphics callbacks below do not change the engine. They relabel the quality
        /// setting and enable Okay and Apply.
        /// </summary>
        void onAAChanged(int newValue)
        {
            checkSettingsForCustom();
            settingsChanged();
        }

        void onShadowsChanged(int newValue)
        {
            checkSettingsForCustom();
            settingsChanged();
        }

        void onAmbientOcclusionChange(bool newVal)
        {
            checkSettingsForCustom();
            settingsChanged();
        }

        void onCameraEffectsChange(bool newVal)
        {
            checkSettingsForCustom();
            settingsChanged();
        }

        /// <summary>
        /// Names the preset only when all four graphics controls match one of the tables in
        /// setQualitySettingsFromTab exactly. For example, AA 2, shadows 3, ambient occlusion on
        /// and effects on reads as good; moving shadows to 4 then reads as custom. The quality
        /// slider itself is not moved.
        /// </summary>
        void checkSettingsForCustom()
        {
            string str = string.Empty;

            if (AADropdown.value == 0 &&
               shadowsDropdown.value == 0 &&
               ambientOcclusionToggle.isOn == false &&
               cameraEffectsToggle.isOn == false)
            {
                str = fastestString.Get();
            }
            else if (AADropdown.value == 1 &&
                    shadowsDropdown.value == 2 &&
                    ambientOcclusionToggle.isOn == false &&
                    cameraEffectsToggle.isOn == true)
            {
                str = fastString.Get();
            }
            else if (AADropdown.value == 2 &&
                    shadowsDropdown.value == 3 &&
                    ambientOcclusionToggle.isOn == true &&
                    cameraEffectsToggle.isOn == true)
            {
                str = goodString.Get();
            }
            else if (AADropdown.value == 3 &&
                    shadowsDropdown.value == 4 &&
                    ambientOcclusionToggle.isOn == true &&
                    cameraEffectsToggle.isOn == true)
            {
                str = greatString.Get();
            }
            else
            {
                str = customString.Get();
            }
            qualityLabel.text = str;
        }

        /// <summary>
        /// Okay and Apply being interactable serves as the only unsaved-changes flag.
        /// </summary>
        void settingsChanged()
        {
            okayButton.interactable = true;
            applyButton.interactable = true;
        }

        void settingsResetButtons()
        {
            okayButton.interactable = false;
            applyButton.interactable = false;
        }

        /// <summary>
        /// The float is truncated to a preset index. Indices outside 0–3 leave the graphics
        /// controls as they are and clear the label.
        /// </summary>
        void onQualitySliderChange(float newVal)
        {
            setQualitySettingsFromTab((int)(newVal));
            settingsChanged();
        }

        void onResolutionDropdownChange(int newValue)
        {
            settingsChanged();
        }

        /// <summary>
        /// Unlike the graphics settings, the volume is sent to the sound engine immediately. The
        /// label shows the slider's whole-number value.
        /// </summary>
        void onMasterVolumeChanged(float newValue)
        {
            setMasterVolumeFromTab();
            masterVolumeLabel.text = ((int)(newValue)).ToString();
            settingsChanged();
        }

        void onSFXVolumeChanged(float newVal)
        {
            setSFXVolumeFromTab();
            SFXVolumeLabel.text = ((int)(newVal)).ToString();
            settingsChanged();
        }

        void onMusicVolumeChanged(float newVal)
        {
            setMusicVolumeFromTab();
            musicVolumeLabel.text = ((int)(newVal)).ToString();
            settingsChanged();
        }

        void onMuteToggleChanged(bool newVal)
        {
            setMuteFromTab();
            settingsChanged();
        }

        void onSmoothCameraChanged(bool newValue)
        {
            settingsChanged();
        }

        /// <summary>
        /// An empty input clears the stored folder and rebuilds the default path. An existing
        /// directory is stored exactly as typed, without SanitizeDirectory. Anything else is only
        /// logged.
        /// </summary>
        void setSaveLocation()
        {
            if (saveLocationInputField.text == string.Empty)
            {
                PlayerPrefs.SetString("SaveFolder", string.Empty);
                populateSaveLocations();
                return;
            }


            if (Directory.Exists(saveLocationInputField.text))
            {
                PlayerPrefs.SetString("SaveFolder", saveLocationInputField.text);
                saveLocation.text = saveLocationInputField.text;
            }
            else
            {
                Debug.LogFormat("path {0} does not exist", saveLocationInputField.text);
                showUnknownFilelocation();
            }

        }

        void showUnknownFilelocation()
        {
        }
        #endregion

        #region SET_SETTINGS
        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects. Only the first occlusion
        /// effect found is switched, and nothing happens if none exists.
        /// </summary>
        void setAmbientOcclusionSettingsFromTab()
        {
            // ambient occlusion 
            var occlusions = Resources.FindObjectsOfTypeAll<AmplifyOcclusionEffect>();
            if (occlusions != null && occlusions.Length > 0)
            {
                occlusions[0].enabled = ambientOcclusionToggle.isOn;
            }
        }

        /// <summary>
        /// Each of the four effect types is handled like ambient occlusion: the first instance
        /// found is enabled or disabled with the camera-effects toggle.
        /// </summary>
        void setCameraEffectsSettingsFromTab()
        {
            var vignette = Resources.FindObjectsOfTypeAll<VignetteAndChromaticAberration>();
            if (vignette != null && vignette.Length > 0)
            {
                vignette[0].enabled = cameraEffectsToggle.isOn;
            }

            var contrast = Resources.FindObjectsOfTypeAll<ContrastEnhance>();
            if (contrast != null && contrast.Length > 0)
            {
                contrast[0].enabled = cameraEffectsToggle.isOn;
            }

            var color = Resources.FindObjectsOfTypeAll<AmplifyColorEffect>();
            if (color != null && color.Length > 0)
            {
                color[0].enabled = cameraEffectsToggle.isOn;
            }

            var bloom = Resources.FindObjectsOfTypeAll<Bloom>();
            if (bloom != null && bloom.Length > 0)
            {
                bloom[0].enabled = cameraEffectsToggle.isOn;
            }
        }

        void onFPSChanged(float newValue)
        {
            settingsChanged();
            fpsLabel.text = ((int)newValue).ToString();
        }

        void onRecorderTimeChanged(float newValue)
        {
            settingsChanged();
            timeLabel.text = ((int)newValue).ToString();
        }

        void onRecorderResolutionChanged(int newValue)
        {
            settingsChanged();
        }

        /// <summary>
        /// Dropdown indices 0–4 map to increasingly costly shadow settings. Any other value leaves
        /// QualitySettings unchanged.
        /// </summary>
        void setShadowSettingsFromTab()
        {
            switch (shadowsDropdown.value)
            {
                case 0: // none
                    QualitySettings.shadows = ShadowQuality.Disable;
                    QualitySettings.shadowResolution = ShadowResolution.Low;
                    QualitySettings.shadowProjection = ShadowProjection.StableFit;
                    QualitySettings.shadowDistance = 60.0f;
                    QualitySettings.shadowCascades = 0;
                    break;

                case 1: // fastest
                    QualitySettings.shadows = ShadowQuality.HardOnly;
                    QualitySettings.shadowResolution = ShadowResolution.Low;
                    QualitySettings.shadowProjection = ShadowProjection.StableFit;
                    QualitySettings.shadowDistance = 60.0f;
                    QualitySettings.shadowCascades = 0;
                    break;

                case 2: // faster
                    QualitySettings.shadows = ShadowQuality.HardOnly;
                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                    QualitySettings.shadowProjection = ShadowProjection.StableFit;
                    QualitySettings.shadowDistance = 180.0f;
                    QualitySettings.shadowCascades = 1;
                    break;

                case 3: // fast
                    QualitySettings.shadows = ShadowQuality.All;
                    QualitySettings.shadowResolution = ShadowResolution.High;
                    QualitySettings.shadowProjection = ShadowProjection.StableFit;
                    QualitySettings.shadowDistance = 450.0f;
                    QualitySettings.shadowCascades = 2;
                    break;

                case 4: // good
                    QualitySettings.shadows = ShadowQuality.All;
                    QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                    QualitySettings.shadowProjection = ShadowProjection.StableFit;
                    QualitySettings.shadowDistance = 450.0f;
                    QualitySettings.shadowCascades = 2;
                    break;
            }
        }

        /// <summary>
        /// Indices 0–3 choose the anti-aliasing level; other values leave
        /// QualitySettings.antiAliasing unchanged.
        /// </summary>
        void setAASettingsFromTab()
        {
            switch (AADropdown.value)
            {
                case 0:
                    QualitySettings.antiAliasing = (int)AntiAliasing.Disabled;
                    break;
                case 1:
                    QualitySettings.antiAliasing = (int)AntiAliasing.MultiSamplingx2;
                    break;
                case 2:
                    QualitySettings.antiAliasing = (int)AntiAliasing.MultiSamplingx4;
                    break;
                case 3:
                    QualitySettings.antiAliasing = (int)AntiAliasing.MultiSamplingx8;
                    break;
            }
        }

        /// <summary>
        /// Sets the four graphics controls to a preset. Each change fires that control's callback,
        /// which recomputes the label through checkSettingsForCustom; the label is then set again
        /// here from the preset.
        /// </summary>
        void setQualitySettingsFromTab(int val)
        {
            string str = string.Empty;
            switch (val)
            {
                case 0:
                    str = fastestString.Get();
                    populateAA(0);
                    populateShadows(0);
                    populateAmbientOcclusion(false);
                    populateCameraEffects(false);
                    break;

                case 1:
                    str = fastString.Get();
                    populateAA(1);
                    populateShadows(2);
                    populateAmbientOcclusion(false);
                    populateCameraEffects(true);
                    break;

                case 2:
                    str = goodString.Get();
                    populateAA(2);
                    populateShadows(3);
                    populateAmbientOcclusion(true);
                    populateCameraEffects(true);
                    break;

                case 3:
                    str = greatString.Get();
                    populateAA(3);
                    populateShadows(4);
                    populateAmbientOcclusion(true);
                    populateCameraEffects(true);
                    break;
            }
            qualityLabel.text = str;
        }

        /// <summary>
        /// Calls Screen.SetResolution only if the selected entry or the window mode differs from
        /// what was last applied. For example, with 1920x1080 at 60 Hz in full screen applied,
        /// choosing windowed alone calls SetResolution(1920, 1080, false, 60). An empty list
        /// returns without changing anything.
        /// </summary>
        void setResolutionFromTab()
        {
            bool somethingChanged = false;

            if (mAllSupportedResolutions.Count == 0)
            {
                return;
            }

            if (mScreenWidth != mAllSupportedResolutions[screenResolutionsDropdown.value].width)
            {
                mScreenWidth = mAllSupportedResolutions[screenResolutionsDropdown.value].width;
                somethingChanged = true;
            }


            if (mScreenHeight != mAllSupportedResolutions[screenResolutionsDropdown.value].height)
            {
                mScreenHeight = mAllSupportedResolutions[screenResolutionsDropdown.value].height;
                somethingChanged = true;
            }

            if (mScreenRefreshRate != mAllSupportedResolutions[screenResolutionsDropdown.value].refreshRate)
            {
                mScreenRefreshRate = mAllSupportedResolutions[screenResolutionsDropdown.value].refreshRate;
                somethingChanged = true;
            }

            if (mFullScreen != (windowDropdown.value == 0))
            {
                mFullScreen = windowDropdown.value == 0 ? true : false;
                somethingChanged = true;
            }

            if (somethingChanged)
            {
                Screen.SetResolution(mScreenWidth, mScreenHeight, mFullScreen, mScreenRefreshRate);
            }
        }

        /// <summary>
        /// Slider range 0–100 maps to 0–1, so 75 becomes 0.75. While muted, 0 is sent instead.
        /// </summary>
        void setMasterVolumeFromTab()
        {
            AkSoundEngine.SetRTPCValue("volume_master", muteToggle.isOn ? 0.0f : masterVolume.value / 100.0f);
        }

        void setSFXVolumeFromTab()
        {
            AkSoundEngine.SetRTPCValue("volume_sfx", sfxVolume.value / 100.0f);
        }

        void setMusicVolumeFromTab()
        {
            AkSoundEngine.SetRTPCValue("volume_music", musicVolume.value / 100.0f);
        }

        /// <summary>
        /// Mute writes the same RTPC as master volume. While the mute toggle is on, the master
        /// volume callback keeps it at 0.
        /// </summary>
        void setMuteFromTab()
        {
            if (muteToggle.isOn)
            {
                AkSoundEngine.SetRTPCValue("volume_master", 0.0f);
            }
            else
            {
                AkSoundEngine.SetRTPCValue("volume_master", masterVolume.value / 100.0f);
            }
        }

        /// <summary>
        /// Both recorder setters send the time and fps together, so either one sends the same
        /// values.
        /// </summary>
        void setFPSFromTab()
        {
            recorder.UpdateCaptureSettings(recordTimeSlider.value, (int)fpsSlider.value);
        }

        void setRecorderTimeFromTab()
        {
            recorder.UpdateCaptureSettings(recordTimeSlider.value, (int)fpsSlider.value);
        }

        /// <summary>
        /// Scales a fixed value of 512 (low) or 1028 (high) by the window's width/height ratio. On
        /// a 1920x1080 window the ratio is about 1.778, so low gives (288, 512) and high gives
        /// (578, 1028). Unknown indices fall back to low.
        /// </summary>
        void setRecorderResolutionFromTab()
        {
            float windowRes = (float)Screen.width / Screen.height;

            switch (recorderDropdown.value)
            {
                case 0: // low
                    recorder.SetResolutionByValue((int)(512.0f / windowRes), 512);
                    break;

                case 1: // high
                    recorder.SetResolutionByValue((int)(1028.0f / windowRes), 1028);
                    break;

                default:
                    recorder.SetResolutionByValue((int)(512.0f / windowRes), 512);
                    break;
            }
        }

        /// <summary>
        /// Writes the same toggle value to both the orthographic and the perspective camera
        /// settings.
        /// </summary>
        void setOtherFromTab()
        {
            SingletonA<CameraController>.instance.orthographicSettings.smoothCamera = smoothCameraToggle.isOn;
            SingletonA<CameraController>.instance.perspectiveSettings.smoothCamera = smoothCameraToggle.isOn;
        }

        /// <summary>
        /// Pushes every non-sound tab value into the engine, screen, recorder and camera. Sound is
        /// not included because its callbacks apply it as soon as it changes.
        /// </summary>
        void setSettingsFromTab()
        {
            setShadowSettingsFromTab();
            setAASettingsFromTab();
            setResolutionFromTab();
            setAmbientOcclusionSettingsFromTab();
            setCameraEffectsSettingsFromTab();
            setFPSFromTab();
            setRecorderResolutionFromTab();
            setRecorderTimeFromTab();
            setOtherFromTab();
        }

        #endregion

        #region EASY_TOOLS
        /// <summary>
        /// Refilling from PlayerPrefs drops any edits that were never saved. The buttons are reset
        /// afterwards because the populate callbacks enable them.
        /// </summary>
        public void OpenPanel()
        {
            panel.SetActive(true);
            populateFields();
            settingsResetButtons();
        }

        public void ClosePanel()
        {
            panel.SetActive(false);
            settingsResetButtons();
        }

        public void TogglePanel()
        {
            if (panel.activeSelf)
            {
                ClosePanel();
            }
            else
            {
                OpenPanel();
            }
        }

        /// <summary>
        /// Opens the window, then switches to the recorder tab; OpenPanel itself does not change
        /// which tab is shown.
        /// </summary>
        public void OpenRecordingPanel()
        {
            OpenPanel();
            openRecorderPanel();
        }
        #endregion

        #region BUTTON_FUNCTIONS
        /// <summary>
        /// Restores the saved values in the controls. Volume and mute are also re-sent to the sound
        /// engine, because their populate methods apply them explicitly. Graphics changes were
        /// never applied to the engine before Okay or Apply, so only their control values revert.
        /// </summary>
        public void Cancel()
        {
            populateFields();
            ClosePanel();
        }


        public void Okay()
        {
            saveSettings();
            ClosePanel();
        }

        /// <summary>
        /// Saves like Okay but keeps the window open and disables the buttons until the next
        /// change.
        /// </summary>
        public void Apply()
        {
            saveSettings();
            settingsResetButtons();
        }
        #endregion

        #region PERSISTENCE
        /// <summary>
        /// Applies first, so the screen fields hold the resolution just chosen before they are
        /// stored. PlayerPrefs.Save then writes all the keys at once.
        /// </summary>
        void saveSettings()
        {
            setSettingsFromTab();

            // screen
            PlayerPrefs.SetInt("screenWidth", mScreenWidth);
            PlayerPrefs.SetInt("screenHeight", mScreenHeight);
            PlayerPrefs.SetInt("screenRefresh", mScreenRefreshRate);
            PlayerPrefs.SetInt("screenFullScreen", windowDropdown.value == 0 ? 1 : 0);

            // graphics
            PlayerPrefs.SetInt("AntiAliasing", AADropdown.value);
            PlayerPrefs.SetInt("Shadows", shadowsDropdown.value);
            PlayerPrefs.SetInt("AmbientOcclusion", ambientOcclusionToggle.isOn ? 1 : 0);
            PlayerPrefs.SetInt("CameraEffects", cameraEffectsToggle.isOn ? 1 : 0);
            PlayerPrefs.SetInt("QualitySlider", (int)qualitySlider.value);

            // sound
            PlayerPrefs.SetInt("MasterVolume", (int)masterVolume.value);
            PlayerPrefs.SetInt("SFXVolume", (int)sfxVolume.value);
            PlayerPrefs.SetInt("MusicVolume", (int)musicVolume.value);
            PlayerPrefs.SetInt("Mute", muteToggle.isOn ? 1 : 0);

            // recorder
            PlayerPrefs.SetInt("RecorderFPS", (int)fpsSlider.value);
            PlayerPrefs.SetInt("RecorderTime", (int)recordTimeSlider.value);
            PlayerPrefs.SetInt("RecorderResolution", recorderDropdown.value);

            // other
            PlayerPrefs.SetInt("smoothCamera", smoothCameraToggle.isOn ? 1 : 0);
            
            PlayerPrefs.Save();
        }

        /// <summary>
        /// When nothing is saved, the current monitor resolution and the current full-screen state
        /// are used.
        /// </summary>
        void loadSettings()
        {
            mScreenWidth =
                PlayerPrefs.GetInt("screenWidth", Screen.currentResolution.width);
            mScreenHeight =
                PlayerPrefs.GetInt("screenHeight", Screen.currentResolution.height);
            mScreenRefreshRate =
                PlayerPrefs.GetInt("screenRefresh", Screen.currentResolution.refreshRate);
            mFullScreen = PlayerPrefs.GetInt("screenFullScreen", Screen.fullScreen ? 1 : 0) == 1;
        }
        #endregion

        #region OTHER_BUTTON

        /// <summary>
        /// Yes clears the save data through SettingsManager and hides the popup; no only hides it.
        /// </summary>
        public void ClearDataOnClick()
        {
            YesNoDialog yesNo = CarriedAway.UI.UIPopupManager.GiveMeYesNoBox();
            yesNo.title = clearDataAreYouSureString.Get();
            yesNo.yesCallback = delegate () {
                SettingsManager.ClearSaveDataStatic();
                yesNo.Hide();
            };
            yesNo.noCallback = delegate () {
                yesNo.Hide();
            };
            yesNo.OnShow();
        }

        #endregion
    }
}
