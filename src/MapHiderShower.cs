/*
 * Moves this object along Y between the hide and show heights and can fade an overlay image in
 * step with the move. At the end of each move, the static doneEvent is invoked; it is never
 * cleared, so it runs again on the next move unless it is replaced. Show and Hide stop all
 * coroutines first, so a new transition cancels the running move and fade, and the cancelled move
 * never fires doneEvent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapHiderShower : SingletonA<MapHiderShower>
{
	public float timeForHide;
	public float timeForShow;

	public float hideYPosition;
	public float showYPosition;

	public bool cameraSpin;
	public float waitBeforeSpinning;
	public float cameraAngle;
	public float cameraRotationSpeed;
	
	public bool fade;
	public Image fadeImage;

	public static UnityAction doneEvent;

	public static void Show()
	{
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.moveLevel(instance.hideYPosition, instance.showYPosition, instance.timeForShow));

		if(instance.fade)
		{
			instance.StartCoroutine(instance.fader(1.0f, 0.0f, instance.timeForShow));
		}
	}

	public static void Hide()
	{
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.moveLevel(instance.showYPosition, instance.hideYPosition, instance.timeForHide));
		
		if(instance.fade)
		{
			instance.StartCoroutine(instance.fader(0.0f, 1.0f, instance.timeForHide));
		}
	}

	public static void InstantShow()
	{
		instance.transform.position = new Vector3(0.0f, instance.showYPosition, 0.0f);
	}

	public static void InstantHide()
	{
		instance.transform.position = new Vector3(0.0f, instance.hideYPosition, 0.0f);
	}

	/// <summary>
	/// Eases by SmoothStep on unscaled time, so it runs even when timeScale is 0. With timeTaken 2
	/// and 0.5 s elapsed, t = 0.25 and eases to 0.15625, putting a move from 0 to 10 at y = 1.5625.
	/// A timeTaken of 0 or less skips the loop, so doneEvent fires before StartCoroutine returns.
	/// </summary>
	private IEnumerator moveLevel(float from, float to, float timeTaken)
	{
		transform.position = new Vector3(0.0f, from, 0.0f);
		
		float elapsedTime = 0.0f;
		float t = 0.0f;

		while (elapsedTime < timeTaken)
		{
			t = (elapsedTime) / timeTaken; 
			float yPos = Mathf.SmoothStep(from, to, t);
			transform.position = new Vector3(0.0f, yPos, 0.0f);

			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		
		transform.position = new Vector3(0.0f,to,0.0f);

		if(doneEvent != null)
		{
			doneEvent();
		}
	}

	private IEnumerator fader(float from, float to, float timeTaken)
	{
		float elapsedTime = 0.0f;
		float t = 0.0f;
		
		Color col = fadeImage.color;
		
		while (elapsedTime < timeTaken)
		{
			t = (elapsedTime) / timeTaken; 
			col.a = Mathf.SmoothStep(from, to, t);
			fadeImage.color = col;
			
			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		
		col.a = to;
		fadeImage.color = col;
	}

	/// <summary>
	/// Turns the fade image's raycasting on or off so that it blocks or lets through clicks on the
	/// UI beneath it.
	/// </summary>
	public static void imageBlock(bool value)
	{
		MapHiderShower.instance.fadeImage.raycastTarget = value;
	}
}
