/*
 * Plays short sound effects through a small pool of AudioSources added to this GameObject, plus
 * one separate source for clips that should play one at a time, and ties configured game events to
 * random clips. Awake builds the pool and the extra source, then applies the saved mute state.
 * OnEnable subscribes one listener per EventSound entry and records it, so OnDisable can remove
 * the same delegates. The static members go through SingletonA<AudioManager>.instance, so that
 * instance must exist before they are called. Mute persists in PlayerPrefs under "mute" and is
 * applied through AudioListener.volume.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class AudioManager : SingletonA<AudioManager>
{
    private bool mMuted;
    public static bool isMuted
    {
        get
        {
            return SingletonA<AudioManager>.instance.mMuted;
        }
    }

    //--------------------------------
    // INSPECTOR
    //--------------------------------

    public int numberOfAudioSources = 3;
    
    public List<EventSound> eventSounds = new List<EventSound>();

    //--------------------------------
    // MEMORY
    //--------------------------------

    List<AudioSource> mSources = new List<AudioSource>();
    List<KeyValuePair<GameEvent, UnityAction>> mListeners = new List<KeyValuePair<GameEvent, UnityAction>>();
    AudioSource mSingleSource = new AudioSource();

    //--------------------------------------
    // MONO
    //--------------------------------------

    void Awake()
    {
        // Create our audio sources
        for (int i = 0; i < numberOfAudioSources; i++)
        {
            // Pool sources are created with playOnAwake off, so they stay silent until
            // playClipWithPitchVariation assigns a clip.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            mSources.Add(source);
        }
        
        // Awake replaces the field's initial value with a component on this GameObject; PlayClip
        // and StopAllSounds use this source.
        mSingleSource                = gameObject.AddComponent<AudioSource>();

        applyMuteState();
    }
    
    void OnEnable()
    {
        foreach (EventSound es in eventSounds)
        {
            if (es.eventName == 0) continue; // null event
            // The lambda reads es.enabled each time the event fires, so turning an entry off later
            // silences it without unsubscribing.
            UnityAction listener = () => 
            {
                if(es.enabled)
                    AudioManager.PlayClipWithPitchVariation(es.clips);
            };
            // The exact delegate is kept because StopListening has to receive the same instance; a
            // newly built lambda would not match it.
            mListeners.Add(new KeyValuePair<GameEvent, UnityAction>(es.eventName, listener));
            EventManager.StartListening(es.eventName, listener);
        }
    }

    void OnDisable()
    {
        foreach (KeyValuePair<GameEvent, UnityAction> listener in mListeners)
        {
            EventManager.StopListening(listener.Key, listener.Value);
        }
        mListeners.Clear();
    }

    //--------------------------------------
    // PUBLIC
    //--------------------------------------

    public static void PlayClipWithPitchVariation(List<AudioClip> clips, float maxPitchVariation = 0.2f)
    {
        // The int overload of Random.Range excludes the upper bound, so 3 clips give an index from
        // 0 to 2; an empty list throws.
        AudioClip clip = clips[Random.Range(0, clips.Count)];

        SingletonA<AudioManager>.instance.playClipWithPitchVariation(clip, maxPitchVariation);
    }

    private void playClipWithPitchVariation(AudioClip clip, float maxPitchVariation = 0.04f)
    {
        // Fetch a source that's not playing
        AudioSource source = null;
        // The first idle source is used; when every source is busy the sound is dropped rather
        // than cutting one off.
        foreach (AudioSource aSource in mSources)
            if (!aSource.isPlaying) { source = aSource; break; }

        // No available sources. 
        if (source == null)
            return;
        
        source.clip = clip;
        // Pitch follows the game speed with a random offset: at speed 1 and variation 0.2, pitch
        // falls between 0.8 and 1.2.
        float newPitch = TimeManager.speed
                       + Random.Range(-maxPitchVariation, maxPitchVariation);
        source.pitch = newPitch;
        source.Play();
    }
    
    public static void PlayClip(AudioClip clip, bool interrupt = false, float pitch = 1)
    {
        // Without interrupt, a request is ignored while the single source is busy; with interrupt,
        // the current clip is stopped and replaced.
        if (!interrupt)
        {
            if (!SingletonA<AudioManager>.instance.mSingleSource.isPlaying)
            {
                SingletonA<AudioManager>.instance.mSingleSource.clip = clip;
                SingletonA<AudioManager>.instance.mSingleSource.pitch = pitch;
                SingletonA<AudioManager>.instance.mSingleSource.Play();
            }
        }
        else
        {
            SingletonA<AudioManager>.instance.mSingleSource.Stop();
            SingletonA<AudioManager>.instance.mSingleSource.clip = clip;
            SingletonA<AudioManager>.instance.mSingleSource.pitch = pitch;
            SingletonA<AudioManager>.instance.mSingleSource.Play();
        }
    }

    public static void StopAllSounds()
    {
        foreach (AudioSource aSource in SingletonA<AudioManager>.instance.mSources)
        {
            aSource.Stop();
        }
        SingletonA<AudioManager>.instance.mSingleSource.Stop();
    }

    public void ToggleMute()
    {
        // The toggled value is written to PlayerPrefs, and applyMuteState then reads it back, so
        // the field and the saved value agree.
        mMuted = !mMuted;
        PlayerPrefs.SetInt("mute", mMuted ? 1 : 0);
        applyMuteState();
    }

    private void applyMuteState()
    {
        // Any stored value other than 1 counts as unmuted, including the default of 0 when the key
        // is missing.
        mMuted = PlayerPrefs.GetInt("mute", 0) == 1;
        if (mMuted)
            AudioListener.volume = 0f;
        else
            AudioListener.volume = 1f;
    }
}
