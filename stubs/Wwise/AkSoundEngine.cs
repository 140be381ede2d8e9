// Stands in for the Wwise sound engine (AkSoundEngine): keeps the events, RTPC values and game objects it is told about and logs each call in one line.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public const ulong AK_INVALID_GAME_OBJECT = ulong.MaxValue;

    public static readonly List<KeyValuePair<string, ulong>> PostedEvents = new List<KeyValuePair<string, ulong>>();
    public static readonly Dictionary<string, float> GlobalRTPCValues = new Dictionary<string, float>();
    public static readonly Dictionary<KeyValuePair<string, ulong>, float> GameObjectRTPCValues = new Dictionary<KeyValuePair<string, ulong>, float>();
    public static readonly HashSet<ulong> RegisteredGameObjects = new HashSet<ulong>();
    private static uint lastPlayingId;

    private static string nameOf(GameObject gameObject)
    {
        return gameObject == null ? "global" : gameObject.name;
    }

    // Returns the playing id of the new event.
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        ulong id = GetAkGameObjectID(gameObject);
        PreGameObjectAPICall(gameObject, id);
        PostedEvents.Add(new KeyValuePair<string, ulong>(eventName, id));
        Console.WriteLine("Wwise PostEvent " + eventName + " on " + nameOf(gameObject));
        return ++lastPlayingId;
    }

    public static void SetRTPCValue(string name, float value)
    {
        GlobalRTPCValues[name] = value;
        Console.WriteLine("Wwise SetRTPCValue " + name + " = " + value);
    }

    public static void SetRTPCValue(string name, float value, GameObject gameObject)
    {
        ulong id = GetAkGameObjectID(gameObject);
        PreGameObjectAPICall(gameObject, id);
        GameObjectRTPCValues[new KeyValuePair<string, ulong>(name, id)] = value;
        Console.WriteLine("Wwise SetRTPCValue " + name + " = " + value + " on " + nameOf(gameObject));
    }

    public static void UnregisterGameObj(GameObject gameObject)
    {
        RegisteredGameObjects.Remove(GetAkGameObjectID(gameObject));
        Console.WriteLine("Wwise UnregisterGameObj " + nameOf(gameObject));
    }

    public static ulong GetAkGameObjectID(GameObject gameObject)
    {
        return gameObject == null ? AK_INVALID_GAME_OBJECT : unchecked((ulong)gameObject.GetInstanceID());
    }

    // Registers the game object on its first use, as the Wwise integration does.
    public static void PreGameObjectAPICall(GameObject gameObject, ulong id)
    {
        if (gameObject != null)
            RegisteredGameObjects.Add(id);
    }
}
