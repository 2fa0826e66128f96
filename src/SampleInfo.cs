/*
 * Unity component that draws an immediate-mode GUI with two text labels and a button that opens a
 * web page.
 */
using UnityEngine;

/// <summary>
/// This simple script displays some information on all slides.
/// </summary>

public class SampleInfo : MonoBehaviour {
	/// <summary>
	/// Unity may call OnGUI several times per frame, so this whole layout is rebuilt on every call.
	/// </summary>
	void OnGUI () {
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		GUILayout.BeginHorizontal();
					GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
					if (GUILayout.Button("http://itween.pixelplacement.com")) Application.OpenURL("http://itween.pixelplacement.com");
				
		// Must pair with BeginHorizontal above, or GUILayout reports mismatched layout groups.
		GUILayout.EndHorizontal();
	}
}
