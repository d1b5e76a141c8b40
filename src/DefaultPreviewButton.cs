using UnityEngine;

/// <summary>
/// A button on the object's collider: a click (pointer released over it) dispatches "click".
/// </summary>
public class DefaultPreviewButton : EventDispatcher {

	void OnMouseUp() {
		OnClick();
	}

	protected virtual void OnClick() {
		dispatch("click");
	}
}
