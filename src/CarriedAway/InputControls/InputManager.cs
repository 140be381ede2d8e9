/*
 * Central input hub for a Unity scene, run as a singleton. Each Update it samples the mouse's
 * screen and world positions, its frame-to-frame world movement, whether it is over UI, and the
 * scroll wheel. It then invokes subscribed per-frame callbacks in three priority lists, where
 * subscription changes are queued and only applied at a fixed point before the callbacks run.
 * Gameplay code asks GetControl whether a named control fired, by checking the active
 * ControlScheme's key bindings. The controls panel lists those bindings and lets the player rebind
 * one by capturing the next key or mouse press, saving the result to disk.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CarriedAway.Core;
using CarriedAway.CameraControls;
using CarriedAway.Lang;

namespace CarriedAway.InputControls
{
	public class InputManager : SingletonA<InputManager>
	{
		/// <summary>
		/// Base file name shared by the load, reset and save paths under the persistent data
		/// folder.
		/// </summary>
		private static string userControlSchemeSaveName = "user";
		
		/// <summary>
		/// Percentage of the camera's world-space screen width used as the grab radius.
		/// </summary>
		[Range(0.01f, 2f)]
		public float grabDistance;
		public GameObject controlPrefab;
		public GameObject controlChangePopup;
		public Text controlChangeLabelText;
		public Text controlChangeControlNameText;
		public Transform camControlsParent, builderControlsParent, simulationControlsParent, sandboxControlsParent;
		public ControlScheme defaultControlScheme;

		public float keyHoldTimeSeconds = 0.5f;
		public float buttonHoldTimeSeconds = 0.1f;

		public static float clickDistance = 20f;
   		public static float mouseRadius
		{
			get
			{
				// For example, a world screen width of 20 and grabDistance 0.5 give 20 * 0.5 / 100
				// = 0.1 world units.
				return (CameraController.instance.ScreenWidthWorld * instance.grabDistance) / 100f;
			}
		}

		public static float keyHoldTime 
	    {
		    get
		    {
			    // Like the other static accessors, this reads the singleton, so it needs an
			    // InputManager to exist.
			    return instance.keyHoldTimeSeconds;
		    }
	    }

	    public static float buttonHoldTime 
	    {
		    get
		    {
			    return instance.buttonHoldTimeSeconds;
		    }
	    }

		public StringSet.LanguageKey keyString, keysString, mouseString, miceString, leftMouseString, rightMouseString, middleMouseString;
		public StringSet.LanguageKey controlChangeLabelString;

		public static Vector3 screenPosition {get {return instance.mScreenPosition;}}
		public static Vector3 worldPosition {get {return instance.mWorldPosition;}}
		public static Vector3 worldDiffInPosition {get {return instance.mWorldDiffInPosition;}}
		public static float scrollWheel {get {return instance.mScrollWheel;}}
		public static float grabWorldDistance {get {return 1;}}

		private Vector3 mScreenPosition;
		private Vector3 mWorldPosition;
		private Vector3 mWorldDiffInPosition;
		private float mScrollWheel;

		public static bool cursorOverUI;
		public static bool uiPanelHasFocus;
		private static bool mIgnoreInput;
		public static bool ignoreInput
		{
			get
			{
				return mIgnoreInput;
			}
			set
			{
				mIgnoreInput = value;
			}
		}
		private ControlScheme mActiveControlScheme;
		private bool mWaitingForNextInput;
		private KeyBinding mCurrentKeyBindingToEdit;

		public static bool PrimaryModifier
		{
			get
			{
				// Ctrl, as KeyBinding.ToString and rebinding take primaryModifier.
				return Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl);
			}
		}
		public static bool SecondaryModifier
		{
			get
			{
				// Shift, which changeKeyBinding stores as secondaryModifier; either side counts
				// here.
				return Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift);
			}
		}

		/// <summary>
		/// Three callback lists indexed by (int)ActionPriority; Update runs index 0 first, then 1,
		/// then 2.
		/// </summary>
		List<List<UnityAction>> actions = new List<List<UnityAction>>
		{
			new List<UnityAction>(), 
			new List<UnityAction>(),
			new List<UnityAction>()
		};
		/// <summary>
		/// Pending adds and removes per priority; Subscribe and UnSubscribe write here instead of
		/// to actions, so callbacks can subscribe or unsubscribe while actions is being enumerated
		/// without breaking the foreach.
		/// </summary>
		List<List<UnityAction>> actionsToAdd = new List<List<UnityAction>>
		{
			new List<UnityAction>(), 
			new List<UnityAction>(),
			new List<UnityAction>()
		};
		List<List<UnityAction>> actionsToRemove = new List<List<UnityAction>>
		{
			new List<UnityAction>(), 
			new List<UnityAction>(),
			new List<UnityAction>()
		};

		/// <summary>
		/// Bindings consumed this frame by UseControl; GetControl refuses any control sharing their
		/// key or button, and Update clears the list after all callbacks have run.
		/// </summary>
		List<KeyBinding> ignoreKeybindings = new List<KeyBinding>();


	    void Start()
		{
	        chooseAndLoadControlScheme();

			HideControlBox();
		}

		void OnLevelWasLoaded(int level) {
			// Clears the flag so a panel focused in the previous level does not keep GetControl
			// returning false.
			uiPanelHasFocus = false;
		}

		void chooseAndLoadControlScheme() {
			string fullPath = string.Format ("{0}/{1}.{2}", Application.persistentDataPath, userControlSchemeSaveName, StringManager.fileExt);
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(fullPath);
			
			// A saved user scheme takes precedence; otherwise a copy of the default asset is used,
			// so rebinding never edits the asset itself.
			if(fileInfo.Exists)
			{
				mActiveControlScheme = ScriptableObject.CreateInstance<ControlScheme>();
				mActiveControlScheme.LoadFromDisk (userControlSchemeSaveName);
			}else
				mActiveControlScheme = Instantiate (defaultControlScheme);
		}
		public static void ResetDefaultControls() {
			// Deleting the saved file below makes the next start fall back to the default scheme
			// as well.
			instance.mActiveControlScheme = Instantiate (instance.defaultControlScheme);
			string fullPath = string.Format ("{0}/{1}.{2}", Application.persistentDataPath, userControlSchemeSaveName, StringManager.fileExt);
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(fullPath);
			if(fileInfo.Exists)
			{
				fileInfo.Delete ();
			}
			instance.DisplayControlBox ();
		}

	    void Update()
		{
			// Screen & World Positions + Scroll Wheel
			
			mScreenPosition = Input.mousePosition;
			
			mWorldPosition = ScreenToWorld (mScreenPosition, 0);
			
			// On the first frame mWorldLastPosition is still the zero vector, so the first delta
			// equals the full world position.
			mWorldDiffInPosition = mWorldPosition - mWorldLastPosition;
			mWorldLastPosition = mWorldPosition;

			cursorOverUI = IsPointerOverUIObject ();
			// Scroll is zeroed while the pointer is over UI, so scrolling a panel does not also
			// reach gameplay.
			mScrollWheel = (cursorOverUI ? 0 : Input.GetAxis ("Mouse ScrollWheel"));

			// Game Event for Key Down
			if (Input.anyKeyDown) {
				EventManager.TriggerEvent (GameEvent.AnyKeyDown);
			}

			// Waiting for Input...
			if (mWaitingForNextInput) {

				bool gotInput = false;

				MouseButton mouseInput = MouseButton.NONE;
				bool shiftMod = false;
				bool controlMod = false;

				KeyCode keyInput = KeyCode.None;

				// The binding being edited can only take input of its own type: mouse bindings
				// accept mouse buttons and keyboard bindings accept keys.
				if (mCurrentKeyBindingToEdit.type == InputType.MOUSE) {

					// Mouse Buttons
					if (Input.GetMouseButtonDown ((int)MouseButton.LEFT)) {
						mouseInput = MouseButton.LEFT;
						gotInput = true;
					}
					if (Input.GetMouseButtonDown ((int)MouseButton.RIGHT)) {
						mouseInput = MouseButton.RIGHT;
						gotInput = true;
					}
					// The checks run in order and later ones overwrite earlier ones, so if left
					// and middle go down in the same frame, middle is captured.
					if (Input.GetMouseButtonDown ((int)MouseButton.MIDDLE)) {
						mouseInput = MouseButton.MIDDLE;
						gotInput = true;
					}
				} else {

					// Keyboard Keys
					if (Input.anyKeyDown) {
						// Scans every KeyCode below Menu; when several keys go down in one frame,
						// the highest code wins. Modifiers and Escape are never captured as the
						// key itself.
						for (KeyCode k = KeyCode.None; k < KeyCode.Menu; k++) {
						
							switch (k) {
							case KeyCode.LeftShift:
							case KeyCode.RightShift:
							case KeyCode.LeftControl:
							case KeyCode.RightControl:
							case KeyCode.LeftAlt:
							case KeyCode.RightAlt:
							case KeyCode.Escape:
								continue;
							}
						
							if (Input.GetKeyDown (k)) {
								keyInput = k;
								gotInput = true;
							}
						}
					}
				}

				// Modifiers
				shiftMod = Input.GetKey (KeyCode.LeftShift);
				// Only the left Shift and Control are read while rebinding, unlike PrimaryModifier
				// and SecondaryModifier, which accept either side.
				controlMod = Input.GetKey (KeyCode.LeftControl);

				if (gotInput) {
					mWaitingForNextInput = false;
					// Hiding the window also unsubscribes inputEvents, and redrawing the box shows
					// the new binding text.
					changeKeyBinding (mCurrentKeyBindingToEdit, keyInput, shiftMod, controlMod, mouseInput);
					hideKeyBindingChangeWindow ();
					DisplayControlBox ();
				}
			}

			// Queued changes apply before the loop, so a callback subscribed during this frame's
			// Update, before this point, already runs in this frame.
			checkForAddsOrRemoves ();

			for (int i = 0; i < actions.Count; i++) {
				foreach (UnityAction ua in actions[i]) {
					ua.Invoke ();
				}
			}
			ignoreKeybindings.Clear ();
		}
		
		public static void Subscribe(UnityAction action, ActionPriority priority)
		{
			if (instance == null)
				return;

			int pIndex = (int)priority;

			// A pending removal is cancelled instead of adding a duplicate; otherwise the action
			// is queued only if it is neither active nor already queued.
			if (instance.actionsToRemove [pIndex].Contains (action)) {
				instance.actionsToRemove [pIndex].Remove (action);
			} else if (!instance.actions [pIndex].Contains (action) && !instance.actionsToAdd [pIndex].Contains (action)) {
				instance.actionsToAdd [pIndex].Add (action);
			}

		}

		public static void UnSubscribe(UnityAction action, ActionPriority priority)
		{
			// Failures, such as a missing instance, are swallowed so callers can unsubscribe
			// during teardown.
			try {
				int pIndex = (int)priority;

				if (instance.actionsToAdd [pIndex].Contains (action)) {
					instance.actionsToAdd [pIndex].Remove (action);
				}
				// Queued even if a removal is already pending; a second Remove of a missing item
				// does nothing.
				if (instance.actions [pIndex].Contains (action)) {
					instance.actionsToRemove [pIndex].Add (action);
				}
			} catch (Exception) {
			}
		}

		void checkForAddsOrRemoves() {
			// Add
			if (actionsToAdd [0].Count > 0) {
				actionsToAdd [0].ForEach(e => _add(e, 0));
				actionsToAdd [0].Clear ();
			}
			if (actionsToAdd [1].Count > 0) {
				actionsToAdd [1].ForEach(e => _add(e, 1));
				actionsToAdd [1].Clear ();
			}
			if (actionsToAdd [2].Count > 0) {
				actionsToAdd [2].ForEach(e => _add(e, 2));
				actionsToAdd [2].Clear ();
			}

			// Remove
			if (actionsToRemove [0].Count > 0) {
				actionsToRemove [0].ForEach(e => _remove(e, 0));
				actionsToRemove [0].Clear ();
			}
			if (actionsToRemove [1].Count > 0) {
				actionsToRemove [1].ForEach(e => _remove(e, 1));
				actionsToRemove [1].Clear ();
			}
			if (actionsToRemove [2].Count > 0) {
				actionsToRemove [2].ForEach(e => _remove(e, 2));
				actionsToRemove [2].Clear ();
			}
		}

		void _add(UnityAction action, int priorityIndex) {
			try {
				// Inserting at the front means the most recently subscribed action runs first
				// within its priority.
				actions [priorityIndex].Insert (0, action);
			} catch {
			}
		}

		void _remove(UnityAction action, int priorityIndex) {
			actions[priorityIndex].Remove (action);
		}
		
		public void UseControlButtons(InputControl ic) {
			UseControl (ic);
		}
		
		public static void UseControl(CarriedAway.InputControls.InputControl ic) {
			// Marks every key and button bound to this control as consumed for the rest of the
			// frame, so later GetControl calls for any control sharing them return false.
			List<KeyBinding> kbs = instance.mActiveControlScheme.keyBindings.FindAll (e => e.inputControl == ic);
			instance.ignoreKeybindings.AddRange (kbs);
		}

		/// <summary>
		/// Checks run in order: global ignore, then UI focus unless ignoreUI, then bindings. A
		/// consumed key or button on any matching binding returns false at once, even if a later
		/// binding would have fired.
		/// </summary>
		public static bool GetControl(InputControl control, InputEventType eventType, bool ignoreModifiers = false, bool ignoreUI = false) {

			if (ignoreInput) {
				return false;
			}

			if (uiPanelHasFocus && !ignoreUI) {
				return false;
			}

			List<KeyBinding> kbs = instance.mActiveControlScheme.keyBindings.FindAll (e => e.inputControl == control);


			if (kbs.Count == 0) {
				return false;
			}

			foreach (KeyBinding kb in kbs) {

				if (kb.type == InputType.KEYBOARD) {
					if (instance.ignoreKeybindings.Find(e => e.key == kb.key && e.type == InputType.KEYBOARD) != null) {
						return false;
					}
				} else if (kb.type == InputType.MOUSE) {
					if (instance.ignoreKeybindings.Find(e => e.button == kb.button && e.type == InputType.MOUSE) != null) {
						return false;
					}
				}

				if (kb.Check (eventType, ignoreModifiers, ignoreUI))
					return true;
			}

			return false;
		}

		public static string GetKeyBinding(InputControl control)
		{
			try {
				// Yields an empty string both when nothing is bound and when any lookup step
				// throws.
				List<KeyBinding> kbs = instance.mActiveControlScheme.keyBindings.FindAll (e => e.inputControl == control);
			
				if (kbs.Count == 0) {
					return string.Empty;
				}
			
				return KeyBinding.KeyBindingsToString (kbs);
			} catch {
				return string.Empty;
			}
		}

		public void HideControlBox()
		{
			clearControlBox ();
		}
		public void DisplayControlBox()
		{
			clearControlBox ();

			Dictionary<GameModeType, Transform> modeToControlsParent = new Dictionary<GameModeType, Transform> ();
			modeToControlsParent.Add (GameModeType.Builder, builderControlsParent);
			modeToControlsParent.Add (GameModeType.Simulation, simulationControlsParent);
			modeToControlsParent.Add (GameModeType.MapEditor, sandboxControlsParent);

			// Sorting is done in place on the scheme's list by localised name, so it also changes
			// the order that later saves write.
			mActiveControlScheme.keyBindings.Sort(delegate(KeyBinding a, KeyBinding b) {
				return a.friendlyNameLK.Get().CompareTo(b.friendlyNameLK.Get ());});

			foreach (KeyBinding kb in mActiveControlScheme.keyBindings) {
				if (kb.hideInControls)
					continue;

				// Every visible binding must be a camera control or be in one of the three mapped
				// categories; any other category throws on this lookup.
				Transform controlsParent = (kb.cameraControl ? camControlsParent : modeToControlsParent [kb.category]);
				GameObject control = Instantiate (controlPrefab, controlsParent, false);

				// The prefab must have at least two Text children: the first takes the name and
				// the second takes the binding text.
				Text[] controlTexts = control.GetComponentsInChildren<Text>();
				Button controlButton = control.GetComponentInChildren<Button>();

				controlTexts [0].text = kb.friendlyNameLK.Get ();
				controlTexts [1].text = kb.ToString ();
				controlButton.onClick.AddListener(() => displayKeyBindingChangeWindow(kb));
			}
		}

		void clearControlBox()
		{
			// Destroy is deferred by Unity until the end of the frame, so the old rows still exist
			// while DisplayControlBox adds new ones.
			foreach(Transform child in camControlsParent)
				GameObject.Destroy(child.gameObject);
			foreach (Transform child in builderControlsParent) 
				GameObject.Destroy (child.gameObject);
			foreach (Transform child in simulationControlsParent) 
				GameObject.Destroy (child.gameObject);
			foreach (Transform child in sandboxControlsParent)
				GameObject.Destroy (child.gameObject);
		}

		void displayKeyBindingChangeWindow(KeyBinding kb) {
			controlChangePopup.SetActive (true);
			mWaitingForNextInput = true;
			mCurrentKeyBindingToEdit = kb;
			controlChangeLabelText.text = string.Format (controlChangeLabelString.Get (), kb.GetTypeString ());
			controlChangeControlNameText.text = (kb.friendlyNameLK.Get ()); 
			// While the popup is open, inputEvents runs each frame at High priority so the player
			// can cancel.
			Subscribe (inputEvents, ActionPriority.High);
		}

		void hideKeyBindingChangeWindow() {
			controlChangePopup.SetActive (false);
			UnSubscribe (inputEvents, ActionPriority.High);
		}

		void inputEvents () {
			if (GetControl (InputControl.CancelCurrentOperation, InputEventType.DOWN)) {
				mWaitingForNextInput = false;
				hideKeyBindingChangeWindow ();
				// Consumes the cancel control so other callbacks this frame do not also act on it.
				UseControl (InputControl.CancelCurrentOperation);
			}
		}

		void changeKeyBinding(KeyBinding kb, KeyCode newKey = KeyCode.None, bool shiftMod = false, bool controlMod = false, MouseButton newMouse = MouseButton.NONE) {

			// Key Change
			if (kb.type == InputType.KEYBOARD && newKey !=KeyCode.None){
				kb.key = newKey;
			}

			// Mouse Change
			if (kb.type == InputType.MOUSE && newMouse != MouseButton.NONE) {
				kb.button = newMouse;
			}

			// Modifiers are always overwritten, even when no new key or button was given.
			kb.secondaryModifier = shiftMod;
			kb.primaryModifier = controlMod;

			saveUserControlsToDisk ();

			// Fire Event
			EventManager.TriggerEvent (GameEvent.KeyBindingsChanged);
		}

		void saveUserControlsToDisk() {
			mActiveControlScheme.SaveToDisk (userControlSchemeSaveName);
		}

		public static bool IsPositionOverUIObject (Vector3 position) {
			PointerEventData ped = new PointerEventData (EventSystem.current);
			ped.position = position;
			
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(ped, results);
			// Any raycast hit on a UI element counts as over UI.
			return (results.Count > 0);
		}

		public static bool IsPointerOverUIObject() {
			return IsPositionOverUIObject (screenPosition);
		}

		public static Vector3 ScreenToWorld(Vector3 screen, float d = 0, bool inlineWithCamera = true) {
			Plane p;
			if (inlineWithCamera) {
				// Unity's Plane(normal, d) holds points where dot(normal, p) + d = 0; with d = 0
				// it passes through the world origin, facing along the camera's forward direction.
				p = new Plane (Camera.main.transform.forward, d);
			} else {
				p = new Plane (Vector3.forward, d);
			}
			Ray r = Camera.main.ScreenPointToRay (screen);
			float o;
			// The bool result is ignored, so when the ray misses the plane the point comes from
			// whatever distance Raycast wrote to o.
			p.Raycast (r, out o);
			return r.GetPoint (o);
		}

		public static Vector3 ScreenToWorldIgnoreCameraRotation(Vector3 screen, float d = 0) {
			Plane p = new Plane (Vector3.forward, d);
			Ray r = Camera.main.ScreenPointToRay (screen);
			float o;
			p.Raycast (r, out o);
			return r.GetPoint (o);
		}

		public static Vector2 WorldToScreen(Vector3 world) {
			return Camera.main.WorldToScreenPoint (world);
		}

		public static Vector2 CentreOfScreen()
		{
			// Uses integer division, so a 1921-pixel-wide screen gives x = 960.
			return new Vector2 (Screen.width / 2, Screen.height / 2);
		}
		public static Vector3 CentreOfScreenToWorld()
		{
			return ScreenToWorld(CentreOfScreen (), 0);
		}

		/// <summary>
		/// World cursor position from the previous Update, used to compute mWorldDiffInPosition.
		/// </summary>
		Vector3 mWorldLastPosition;

		public static Vector3 lastMouseDownPosition;

		/// <summary>
		/// The default mask (1&lt;&lt;28) - 1 selects layers 0 to 27. With colliderIsInChild, the
		/// component is looked for on the collider's direct parent only.
		/// </summary>
		public static T RaycastGameObjects<T>(int mask=(1<<28) -1, bool colliderIsInChild=false) where T: MonoBehaviour {
			Ray r = Camera.main.ScreenPointToRay (screenPosition);
			RaycastHit info;
			if (Physics.Raycast (r, out info, Mathf.Infinity, mask)) {
				
				Transform subject;
				if (colliderIsInChild) {
					subject = info.collider.transform.parent;
				} else {
					subject = info.collider.transform;
				}
				
				T i = subject.GetComponent <T> ();
				if (i != null) {
					return i;
				}
			}
			return null;
		}

		private static Comparison<KeyBinding> nk;
	}
}
