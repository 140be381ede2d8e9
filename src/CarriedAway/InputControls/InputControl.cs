/*
 * Numbers each input action as an offset from its device's InputType bit, so a value shows its
 * device through bit 15 (keyboard) or bit 16 (mouse). Offsets are explicit and unique per device;
 * keyboard values run from 32769 to 32833, below the mouse bit, and every value stays under bit
 * 17, so none shares a bit with InputEventType.
 */
namespace CarriedAway.InputControls
{
	public enum InputControl
	{
		/// <summary>
		/// Mouse actions: MOUSE is 1 &lt;&lt; 16 = 65536, so DrawAndBuild is 65537 and
		/// MoveExistingNode, at offset 6, is 65542.
		/// </summary>
		DrawAndBuild = (int)InputType.MOUSE + 1,
		SelectionBox = (int)InputType.MOUSE + 2,

		CameraMove = (int)InputType.MOUSE + 3,
		CameraOrbit = (int)InputType.MOUSE + 4,

		ChangeCurvePointType = (int)InputType.MOUSE + 5,

		MoveExistingNode = (int)InputType.MOUSE + 6,

		/// <summary>
		/// Keyboard actions: KEYBOARD is 1 &lt;&lt; 15 = 32768, so Copy is 32769. A new member
		/// needs an unused offset, and an offset of 32768 or more would carry into the mouse bit.
		/// </summary>
		Copy = (int)InputType.KEYBOARD + 1,
		Cut = (int)InputType.KEYBOARD + 2,
		Delete = (int)InputType.KEYBOARD + 3,

		FlipItemXAxis = (int)InputType.KEYBOARD + 4,
		FlipItemYAxis = (int)InputType.KEYBOARD + 5,
		FlipItemZAxis = (int)InputType.KEYBOARD + 6,

		InputFieldTab = (int)InputType.KEYBOARD + 7,

		CancelCurrentOperation = (int)InputType.KEYBOARD + 8,

		Save = (int)InputType.KEYBOARD + 9,
		Load = (int)InputType.KEYBOARD + 10,
		Undo = (int)InputType.KEYBOARD + 11,
		Redo = (int)InputType.KEYBOARD + 12,
		/// <summary>
		/// These names match GraphItemType members, but the values differ: Plank here is 32768 + 13
		/// = 32781, while GraphItemType.Plank is 129.
		/// </summary>
		Plank = (int)InputType.KEYBOARD + 13,
		Log = (int)InputType.KEYBOARD + 14,
		Rope = (int)InputType.KEYBOARD + 15,
		Wheel = (int)InputType.KEYBOARD + 16,

		SelectAll = (int)InputType.KEYBOARD + 17,

		FlipWheel = (int)InputType.KEYBOARD + 18,

		MapEditorMoveItem = (int)InputType.KEYBOARD + 19,

		GIFRecorder = (int)InputType.KEYBOARD + 20,

		MapEditorIncreaseItemScale = (int)InputType.KEYBOARD + 21,
		MapEditorDecreaseItemScale = (int)InputType.KEYBOARD + 22,

		RotateItemPositiveXAxis = (int)InputType.KEYBOARD + 23,
		RotateItemNegativeXAxis = (int)InputType.KEYBOARD + 24,
		RotateItemPositiveYAxis = (int)InputType.KEYBOARD + 25,
		RotateItemNegativeYAxis = (int)InputType.KEYBOARD + 26,
		RotateItemPositiveZAxis = (int)InputType.KEYBOARD + 27,
		RotateItemNegativeZAxis = (int)InputType.KEYBOARD + 28,

		AdditiveSelection = (int)InputType.KEYBOARD + 29,
		Bomb = (int)InputType.KEYBOARD + 30,
		Road = (int)InputType.KEYBOARD + 31,
		Console = (int)InputType.KEYBOARD + 32,

		MainCamera = (int)InputType.KEYBOARD + 33,
		Rider1Camera = (int)InputType.KEYBOARD + 34,
		Rider2Camera = (int)InputType.KEYBOARD + 35,
		Rider3Camera = (int)InputType.KEYBOARD + 36,
		SmoothMoveCamera = (int)InputType.KEYBOARD + 37,

		UIToggle = (int)InputType.KEYBOARD + 38,

		StartStopSimulation = (int)InputType.KEYBOARD + 39,
		IncreaseSimSpeed = (int)InputType.KEYBOARD + 40,
		DecreaseSimSpeed = (int)InputType.KEYBOARD + 41,
		Pause = (int)InputType.KEYBOARD + 42,

		ToggleStress = (int)InputType.KEYBOARD + 43,

		RiderStand = (int)InputType.KEYBOARD + 44,
		RiderSit = (int)InputType.KEYBOARD + 45,
		RiderLeanForward = (int)InputType.KEYBOARD + 46,
		RiderLeanBackward = (int)InputType.KEYBOARD + 47,
		CameraForward = (int)InputType.KEYBOARD + 48,
		CameraBackward = (int)InputType.KEYBOARD + 49,
		CameraLeft = (int)InputType.KEYBOARD + 50,
		CameraRight = (int)InputType.KEYBOARD + 51,
		Jump = (int)InputType.KEYBOARD + 52,
		Support = (int)InputType.KEYBOARD + 53,

		ZoomIn = (int)InputType.KEYBOARD + 54,
		ZoomOut = (int)InputType.KEYBOARD + 55,
		ToggleCamera = (int)InputType.KEYBOARD + 56,

		ToggleGrid = (int)InputType.KEYBOARD + 57,
		ShowHidePisteMap = (int)InputType.KEYBOARD + 58,
		ToggleFPS = (int)InputType.KEYBOARD + 59,

		SandboxToBuilder = (int)InputType.KEYBOARD + 60,

		CycleThroughRiders = (int)InputType.KEYBOARD + 61,

		PisteMapNextPiste = (int)InputType.KEYBOARD + 62,
		PisteMapPreviousPiste = (int)InputType.KEYBOARD + 63,

		GIFRecorderNextFrame = (int)InputType.KEYBOARD + 64,
		/// <summary>
		/// Offset 65 is the highest, so GIFRecorderPrevFrame, at 32833, is the largest keyboard
		/// value.
		/// </summary>
		GIFRecorderPrevFrame = (int)InputType.KEYBOARD + 65

	}
}
