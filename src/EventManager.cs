/*
 * Routes parameterless GameEvent notifications. Listeners register a UnityAction per event in a
 * dictionary of UnityEvents, and TriggerEvent invokes them. The first instance to run Start claims
 * the singleton, builds the dictionary and survives scene loads. Later copies destroy themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class EventManager : SingletonA<EventManager>
{
	/// <summary>
	/// Static, so it is shared by every copy and marks that one manager has already started.
	/// </summary>
	private static bool ALREADYRUNNING;

	public bool debugPrint = false;
	private Dictionary<GameEvent, UnityEvent> eventDictionary;

	#region Unity Methods
	void Start () {
		if (ALREADYRUNNING) {
			Destroy(gameObject);
			return;
		}

		inst = this;
		singletonInit ();

		ALREADYRUNNING = true;
		DontDestroyOnLoad (gameObject);
	}

	protected override void singletonInit () {
		if (eventDictionary == null)
		{
			eventDictionary = new Dictionary<GameEvent, UnityEvent>();
		}
	}
	#endregion

	#region Public Methods
	public static void StartListening (GameEvent e, UnityAction listener) {
		UnityEvent thisEvent = null;
		if (instance.eventDictionary.TryGetValue (e, out thisEvent))
		{
			thisEvent.AddListener (listener);
		} 
		else 
		{
			thisEvent = new UnityEvent ();
			thisEvent.AddListener (listener);
			instance.eventDictionary.Add (e, thisEvent);
		}
	}

	public static bool StopListening (GameEvent e, UnityAction listener) {
		try 
		{
			UnityEvent thisEvent = null;
			// Returns true whenever the event has an entry, even if this listener was never added.
			// Any exception is reported as false.
			if (instance.eventDictionary.TryGetValue (e, out thisEvent)) {
				thisEvent.RemoveListener (listener);
				return true;
			}
			return false;
		}
		catch(Exception)
		{
			return false;
		}
	}

	public static void TriggerEvent (GameEvent e) {
		UnityEvent thisEvent = null;
		if (instance.debugPrint){ 
			Debug.Log ("Firing " + e);
		}

		// Events that no one has subscribed to are ignored.
		if (instance.eventDictionary.TryGetValue (e, out thisEvent)) {
			thisEvent.Invoke ();
		}
	}
	#endregion
}
