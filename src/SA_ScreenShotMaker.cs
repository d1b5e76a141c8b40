/*
 * Captures the screen into an RGB texture and hands it to OnScreenshotReady, if that callback is
 * set.
 */
using System;
using UnityEngine;
using System.Collections;


public class SA_ScreenShotMaker  : SAC_Singleton<SA_ScreenShotMaker> {
	
	public Action<Texture2D> OnScreenshotReady;


	public void GetScreenshot() {
		StartCoroutine(SaveScreenshot());
	}
	
	private IEnumerator SaveScreenshot()  {
		// Waiting for the end of the frame lets rendering finish before ReadPixels copies the full
		// screen rectangle.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;

		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
		if(OnScreenshotReady != null) {
			OnScreenshotReady(tex);
		}
	}
	
}
