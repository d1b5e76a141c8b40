/*
 * Moves an object so it sits at a screen anchor, optionally inset by a pixel offset, as seen
 * through a given camera (Camera.main by default). The GameObject and Transform overloads fill in
 * a zero offset and/or Camera.main, then all pass to DoScreenPlacement. That method converts the
 * anchor's screen pixel to a world point at the object's own depth and assigns it to position.
 */
using UnityEngine;

/// <summary>
/// Nine anchors forming a 3x3 grid: upper, middle and lower rows, each with left, middle and right
/// columns.
/// </summary>
public enum ScreenPosition {
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,	
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
}

public static class ScreenPlacementExtension {


	public static void ScreenPlacement(this GameObject target, ScreenPosition position) {
		DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
	}
	
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
	}

	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
	}



	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
	}


	public static void ScreenPlacement(this Transform target, ScreenPosition position) {
		DoScreenPlacement(target, position, Vector2.zero, Camera.main);
	}

	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement(target, position, Vector2.zero, renderingCamera);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement(target, position, pixelsFromEdge, Camera.main);
	}
	
	
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement(target, position, pixelsFromEdge, renderingCamera);
	}


	/// <summary>
	/// The x offset is measured inward from the left or right edge and is added on the middle
	/// column. The y offset is measured down from the top or up from the bottom and is subtracted
	/// on the middle row.
	/// </summary>
	private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		Vector3 placement = Vector3.zero;

		// The depth is the z gap from the camera to the target, so ScreenToWorldPoint keeps the
		// object's current z (given a camera looking along +z).
		float distance = -renderingCamera.transform.position.z + target.position.z;

		switch (position) {
		case ScreenPosition.UpperLeft:
			// Example on an 800x600 screen: UpperLeft with offset (20,10) uses pixel (20,590), and
			// UpperRight with the same offset uses (780,590).
			placement = renderingCamera.ScreenToWorldPoint (new Vector3( pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.UpperMiddle:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3(Screen.width/2 + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.UpperRight:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.Left:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3( pixelsFromEdge.x, Screen.height/2 - pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.Middle:
			// Integer division applies here, so an odd width of 801 gives a centre x of 400.
			placement = renderingCamera.ScreenToWorldPoint (new Vector3(Screen.width/2 + pixelsFromEdge.x, Screen.height/2 - pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.Right:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3( Screen.width - pixelsFromEdge.x, Screen.height/2- pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.LowerLeft:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3( pixelsFromEdge.x, pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.LowerMiddle:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3(Screen.width/2 + pixelsFromEdge.x, pixelsFromEdge.y, distance));	
			break;
			
		case ScreenPosition.LowerRight:
			placement = renderingCamera.ScreenToWorldPoint (new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, distance));	
			break;
		}

		target.position = placement;
	}
}
