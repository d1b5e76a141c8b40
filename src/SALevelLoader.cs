/*
 * Persistent singleton for switching scenes by name or reloading the current scene.
 */
using UnityEngine;

public class SALevelLoader : SAC_Singleton<SALevelLoader> {

	private Texture2D bg;

	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	
	public void LoadLevel(string name) {
		Application.LoadLevel(name);
	}
 	 
	public void Restart() {
		Application.LoadLevel(Application.loadedLevelName);
	}
}
