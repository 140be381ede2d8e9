using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives Wwise music from one persistent object. The first instance to reach Start survives scene
/// loads, posts the gameplay music and its first switch, then applies volume RTPCs from
/// PlayerPrefs; any later instance destroys itself. Entering the main menu or simulation posts
/// "Switch_Music_Both", and leaving either posts "Switch_Music_One".
/// </summary>
public class MusicManager : SingletonA<MusicManager>
{
    private bool mPaused;
    public static bool isPaused
    {
        get { return SingletonA<MusicManager>.instance.mPaused; }
    }

    /// <summary>
    /// Static, so the flag is shared by all instances and persists across scene loads; this class
    /// only ever sets it to true.
    /// </summary>
    static bool ALREADYRUNNING;
    MusicState state;
    bool startedPlaying;
    
    void Start()
    {
        // OnEnable runs before Start, so a duplicate subscribes briefly, and Destroy then triggers
        // OnDisable, which removes those listeners.
        if (ALREADYRUNNING)
        {
            Destroy(gameObject);
            return;
        }

        inst = this;
        ALREADYRUNNING = true;

        // Start the music
        DontDestroyOnLoad(gameObject);
        AkSoundEngine.PostEvent("Play_Music_Gameplay", gameObject);
        AkSoundEngine.PostEvent("Switch_Music_One", gameObject);
        
        applyVolume();
    }
    
    void OnEnable()
    {
        EventManager.StartListening(GameEvent.MainMenuEntering          , onSimEnter);
        EventManager.StartListening(GameEvent.MainMenuExiting           , onSimExit);
        EventManager.StartListening(GameEvent.SimulationModeEntering    , onSimEnter);
        EventManager.StartListening(GameEvent.SimulationModeExiting     , onSimExit);
    }
    
    void OnDisable()
    {
        EventManager.StopListening(GameEvent.MainMenuEntering           , onSimEnter);
        EventManager.StopListening(GameEvent.MainMenuExiting            , onSimExit);
        EventManager.StopListening(GameEvent.SimulationModeEntering     , onSimEnter);
        EventManager.StopListening(GameEvent.SimulationModeExiting      , onSimExit);
    }

    void pause()
    {
        AkSoundEngine.PostEvent("Pause_Music", gameObject);
    }

    void resume()
    {
        // startedPlaying is set only here, so the first call posts the play and switch events and
        // later calls post "Resume_Music".
        if (startedPlaying)
        {
            AkSoundEngine.PostEvent("Resume_Music", gameObject);
        }
        else
        {
            startedPlaying = true;
            AkSoundEngine.PostEvent("Play_Music_Gameplay", gameObject);
            AkSoundEngine.PostEvent("Switch_Music_One", gameObject);
        }
    }
    
    void onSimEnter()
    {
        AkSoundEngine.PostEvent("Switch_Music_Both", gameObject);
    }

    void onSimExit()
    {
        AkSoundEngine.PostEvent("Switch_Music_One", gameObject);
    }

    void applyVolume()
    {
        // Volumes are read as 0–100 with a default of 100; master volume is forced to 0 whenever
        // the "Mute" preference is nonzero.
        AkSoundEngine.SetRTPCValue("volume_music",PlayerPrefs.GetInt("MusicVolume",100));
        AkSoundEngine.SetRTPCValue("volume_sfx",PlayerPrefs.GetInt("SFXVolume",100));
        if (PlayerPrefs.GetInt("Mute", 0) == 0)
        {
            AkSoundEngine.SetRTPCValue("volume_master",PlayerPrefs.GetInt("MasterVolume",100));
        }
        else
        {
            AkSoundEngine.SetRTPCValue("volume_master", 0);
        }
    }
}
