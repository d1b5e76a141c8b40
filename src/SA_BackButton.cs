/*
 * Persistent back button. The first instance records the starting scene and survives loads, while
 * later instances destroy themselves. It is hidden and unclickable in the starting scene; anywhere
 * else, a click loads that scene.
 */
using UnityEngine;

public class SA_BackButton : DefaultPreviewButton {

	public static string firstLevel = string.Empty;

	void Start () {

		if(firstLevel != string.Empty) {
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);

		if(firstLevel == string.Empty) {
			firstLevel = Application.loadedLevelName;
		}
	}

	void FixedUpdate() {

		if(Application.loadedLevelName.Equals(firstLevel)) {
			renderer.enabled = false;
			collider.enabled = false;
		} else {
			renderer.enabled = true;
			collider.enabled = true;
		}
	}

	protected override void OnClick () {
		base.OnClick ();
		GoBack();
	}


	private void GoBack() {
		SALevelLoader.instance.LoadLevel(firstLevel);
	}
}
