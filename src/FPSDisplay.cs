/*
 * Draws a smoothed frame time and frame rate in the top-left corner using immediate-mode GUI.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime = 0.0f;

	public Color textClr = Color.white;
        
	void Update()
	{
		// Exponential moving average: each frame moves the stored value 10% toward the latest
		// frame time, damping spikes.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
        
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
            
		GUIStyle style = new GUIStyle();
			
		// Label height and font size are 2% of screen height, e.g. 21 px at 1080.
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = textClr;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            
		GUI.Label(rect, text, style); 
	}
}
