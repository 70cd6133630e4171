/*
 * Share runs as a coroutine: it saves the frame as a timestamped PNG, calls ShareFB only for
 * to_facebook, and then swaps Menu.I's screenshot block back to its main block. Awake publishes
 * the instance as I.
 */
using System;
using System.Collections;
using UnityEngine;

// Screenshots of the results window and their sharing.
public class Screenshoter : MonoBehaviour
{
	public static Screenshoter I;

	public Renderer complete_screenshot_renderer;
	public GameObject take_photo_butt;

	void Awake()
	{
		I = this;
	}

	// Back from the screenshot block to the results.
	public void HideInComplete()
	{
		StopAnimateElement();
		Menu.I.complete_screenshot_block.SetActive(false);
		Menu.I.complete_main_block.SetActive(true);
	}

	public void StopAnimateElement()
	{
		if (complete_screenshot_renderer != null) complete_screenshot_renderer.gameObject.SetActive(false);
	}

	public IEnumerator Share(ShareType type)
	{
		// Waiting for the frame to end lets the capture include everything drawn this frame.
		yield return new WaitForEndOfFrame();
		string file = "Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
		Application.CaptureScreenshot(file);
		Main.DebugLog("Screenshot " + type + ": " + file);
		if (type == ShareType.to_facebook) Adunion4Unity.Instance.ShareFB();
		HideInComplete();
	}
}
