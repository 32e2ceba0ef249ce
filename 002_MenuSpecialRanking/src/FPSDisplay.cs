/*
 * Shows frame time, frames per second, TimeScaleController.getMulTime and Time.timeScale in a
 * strip at the top left of the screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime = 0.0f;
	
	void Update () {
		// A moving average that closes 10% of the gap each frame: an average of 0.016 and a new
		// frame of 0.026 give 0.017.
		deltaTime += (Time.deltaTime - deltaTime) * .1f;
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		// The strip and font are 2% of the screen height, using integer division; a height of 1080
		// gives 21.
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		float waitTime = SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime();
		string text =    string.Format("{0:0.0} ms ({1:0.} fps) waitTime:{2:0.00} timeScale:{3:0.0}", msec, fps, waitTime, Time.timeScale);
		GUI.Label(rect, text, style);
	}
}
