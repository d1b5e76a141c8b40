/*
 * Scales the object so its measured bounds width matches XMaxSize percent of the screen width. It
 * runs in Awake, and also every fixed step unless calulateStartOnly is set.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour {

	public bool scaleDownOnly = false;

	public bool calulateStartOnly = false;
	public float XMaxSize = 10f;

	void Awake () {
		Calculate();
	}

	void FixedUpdate() {
		if(!calulateStartOnly) {
			Calculate();
		}
	}


	public void Calculate() {
		Rect bounds = PreviewScreenUtil.getObjectBounds(gameObject);
		// Example: on an 800 pixel screen with XMaxSize 10, maxWidth is 80, and bounds 160 wide
		// give scaleAmount 0.5.
		float maxWidth = Screen.width / 100f * XMaxSize;

		// With scaleDownOnly, bounds already narrower than maxWidth are left alone, so the object
		// is never enlarged.
		if(bounds.width < maxWidth && scaleDownOnly) {
			return;
		}

		float scaleAmount = maxWidth / bounds.width;
		transform.localScale *= scaleAmount; 
	}
}
