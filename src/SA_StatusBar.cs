/*
 * The static text property searches the scene for an SA_StatusBar on each access. SetText writes
 * the title and the shadow alike, and get returns the title text, or empty if no status bar
 * exists.
 */
using UnityEngine;

public class SA_StatusBar : MonoBehaviour {

	public TextMesh title;
	public TextMesh shadow;


	public void SetText(string text) {
		title.text = text;
		shadow.text = text;
	}

	public static string text {
		set {

			SA_StatusBar statusBar = FindObjectOfType<SA_StatusBar>();
			if(statusBar == null) return;

			statusBar.SetText(value);
		}

		get {
			SA_StatusBar statusBar = FindObjectOfType<SA_StatusBar>();
			if(statusBar == null) return string.Empty;
			
			return statusBar.title.text;
		}
	}
}
