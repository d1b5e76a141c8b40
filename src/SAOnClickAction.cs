/*
 * Base for click actions: subclasses implement OnClick, which runs on clicks of a sibling button.
 */
using UnityEngine;

public abstract class SAOnClickAction : MonoBehaviour {

	void Awake() {
		DefaultPreviewButton b = GetComponent<DefaultPreviewButton>();
		// With no DefaultPreviewButton on the object, OnClick is never wired.
		if(b != null) {
			b.addEventListener("click", OnClick);
		}
	}

	protected abstract void OnClick();
}
