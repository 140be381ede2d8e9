/*
 * Shows a frame-rate readout that an input control toggles on and off. Update smooths the frame
 * time, with time scale divided out, using a low-pass filter. OnGUI draws the smoothed rate with
 * the raw rate of the last frame below it. Input is handled through a high-priority subscription
 * that is held only while enabled.
 */
using UnityEngine;
using CarriedAway.InputControls;

public class FPSCounter : MonoBehaviour
{
	bool mEnabled;
	
	void OnEnable()
	{
		InputManager.Subscribe(inputEvents,  ActionPriority.High);
	}
	
	void OnDisable()
	{
		InputManager.UnSubscribe(inputEvents,  ActionPriority.High);
	}
	
	void inputEvents()
	{
		if (InputManager.GetControl(InputControl.ToggleFPS, InputEventType.DOWN))
		{
			InputManager.UseControl(InputControl.ToggleFPS);
			mEnabled = !mEnabled; // Toggle on key press.
		}
	}
	
	void Awake()
	{
		fpsStyle.alignment = TextAnchor.UpperLeft;
		fpsStyle.normal.textColor = Color.red;
	}

	float mUnfilteredDeltaTime;
	float mFilteredDeltaTime;
	GUIStyle fpsStyle = new GUIStyle();

	[Range(0.0f, 2.0f)]
	public float timeFilterCoeff = 0.1f;

	void Update()
	{
		// While paused (time scale zero), both values keep their last readings, which avoids
		// dividing by zero.
		if (Time.timeScale > 0)
		{
			// With a coefficient of 0.1, the smoothed value moves a tenth of the gap toward each
			// new frame time.
			mUnfilteredDeltaTime = Time.deltaTime;
			// Filter and normalize the deltaTime to get rid of the Time.timeScale;
			// Low-pass filter: y = y0 + alpha*(x - y0)
			mFilteredDeltaTime += (mUnfilteredDeltaTime/Time.timeScale - mFilteredDeltaTime) * timeFilterCoeff;
		}
	}
	
	void OnGUI()
	{
		if (!mEnabled)
			return;

		int width = Screen.width;
		// Each label is 6% of the screen height, so 1080 px gives 64 px, which also sets the font
		// size.
		int height = Screen.height*6/100;
		Rect rect = new Rect(0, 0, width, height );
		
		fpsStyle.fontSize = height;
		int fps = (int) (1.0f / mFilteredDeltaTime);
		GUI.Label(rect, fps.ToString(), fpsStyle);
		// Display raw (rapid-fire) fps probe:
		fps = (int) (1.0f / mUnfilteredDeltaTime);
		rect.y += height;
		GUI.Label(rect, fps.ToString(), fpsStyle);
	}
}
