/*
 * Shows a radial countdown: StartProgress shows the object and runs a per-frame coroutine that
 * fills the image and prints the time left, then hides it and calls the callback unless Cancel
 * cleared it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClockProgress : MonoBehaviour
{
	public Image progress;
	public Text text;

	private Action completeEvent;

	public void StartProgress(float time, Action completeCallback)
	{
		gameObject.SetActive(true);
		StartCoroutine(RadialProgress(time));
		completeEvent = completeCallback;
	}

	public void Cancel()
	{
		completeEvent = null;
		gameObject.SetActive(false);
	}

	IEnumerator RadialProgress(float time)
	{
		float rate = 1.0f/time;
		float i = 0.0f;
		while (i < 1.0f)
		{
			i += Time.deltaTime*rate;
			progress.fillAmount = i;
			// Remaining time is in hundredths and clamped at zero, so with time 5 and i 0.5 it is
			// 250, shown as 02:50.
			var hundredths = (int) (Mathf.Max(time*(1f - i), 0f)*100f);
			int sec = hundredths/100;
			int dsec = hundredths%100;
			text.text = sec.ToString("00") + ":" + dsec.ToString("00");
			yield return 0;
		}
		if(completeEvent != null)
		{
			gameObject.SetActive(false);
			completeEvent();
		}
	}
}
