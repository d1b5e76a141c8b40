using UnityEngine;
using System.Collections.Generic;

public interface TouchDelegate {

	bool OnTouchBegin ( Vector2 touchPoint );

	void OnTouchMove ( Vector2 touchPoint );

	void OnTouchEnd ( Vector2 touchPoint );
}

/// <summary>
/// Sorting layers that Touchable opens to touches.
/// </summary>
public enum TouchAbleType {

	Default = 0,
	RemainGroup
}

/// <summary>
/// Hands the pointer to touch delegates, the one drawn on top first. The delegate whose
/// OnTouchBegin returns true gets the moves and the end of that touch.
/// </summary>
public class TouchEventManager : MonoBehaviour {

	class TouchDelegateInfo {

		public int sortingLayerID;
		public int sortingOrder;
		public TouchDelegate touchDelegate;
	}

	private static TouchEventManager _manager = null;

	public static TouchEventManager ShareManager { get { return _manager; } }

	private List<TouchDelegateInfo> _touchDelegates = new List<TouchDelegateInfo> ();
	private List<int> _touchAbleLayers = new List<int> ();
	private bool _touchAble = true;

	private TouchDelegate _touchingDelegate;
	private Vector2 _lastTouchPoint;

	void Awake () {

		_manager = this;
	}

	void OnDestroy () {

		_manager = null;
	}

	/// <summary>
	/// Kept in drawing order, top first: a higher layer, then a higher order in the layer, then the
	/// one placed last.
	/// </summary>
	public void AddTouchDelegate ( int sortingLayerID, int sortingOrder, TouchDelegate d ) {

		TouchDelegateInfo info = new TouchDelegateInfo ();
		info.sortingLayerID = sortingLayerID;
		info.sortingOrder = sortingOrder;
		info.touchDelegate = d;

		int index = 0;

		while ( index < _touchDelegates.Count &&
		        ( _touchDelegates[index].sortingLayerID > sortingLayerID ||
		          ( _touchDelegates[index].sortingLayerID == sortingLayerID &&
		            _touchDelegates[index].sortingOrder > sortingOrder ) ) ) {

			index++;
		}

		_touchDelegates.Insert ( index, info );
	}

	public void ResetTouchDelegate ( int sortingLayerID, int sortingOrder, TouchDelegate d ) {

		RemoveTouchDelegate ( d );
		AddTouchDelegate ( sortingLayerID, sortingOrder, d );
	}

	public void RemoveTouchDelegate ( TouchDelegate d ) {

		_touchDelegates.RemoveAll ( info => info.touchDelegate == d );
	}

	public void Touchable ( TouchAbleType layer ) {

		if ( _touchAbleLayers.Contains ( ( int )layer ) == false ) {

			_touchAbleLayers.Add ( ( int )layer );
		}
	}

	/// <summary>
	/// While false, no new touch is taken; a touch already taken still gets its moves and its end.
	/// </summary>
	public void SetTouchAble ( bool touchAble ) {

		_touchAble = touchAble;
	}

	void Update () {

		if ( Input.GetMouseButtonDown ( 0 ) ) {

			_touchingDelegate = null;

			if ( _touchAble ) {

				Vector2 touchPoint = _touchPoint ();

				// A copy, because a delegate may re-order the list while it takes the touch.
				List<TouchDelegateInfo> touchDelegates = new List<TouchDelegateInfo> ( _touchDelegates );

				foreach ( TouchDelegateInfo info in touchDelegates ) {

					if ( _touchAbleLayers.Contains ( info.sortingLayerID ) &&
					     info.touchDelegate.OnTouchBegin ( touchPoint ) ) {

						_touchingDelegate = info.touchDelegate;
						_lastTouchPoint = touchPoint;
						break;
					}
				}
			}

		} else if ( Input.GetMouseButton ( 0 ) && _touchingDelegate != null ) {

			Vector2 touchPoint = _touchPoint ();

			if ( touchPoint != _lastTouchPoint ) {

				_lastTouchPoint = touchPoint;
				_touchingDelegate.OnTouchMove ( touchPoint );
			}
		}

		if ( Input.GetMouseButtonUp ( 0 ) && _touchingDelegate != null ) {

			TouchDelegate d = _touchingDelegate;
			_touchingDelegate = null;
			d.OnTouchEnd ( _touchPoint () );
		}
	}

	Vector2 _touchPoint () {

		Vector3 point = Camera.main.ScreenToWorldPoint ( Input.mousePosition );

		return new Vector2 ( point.x, point.y );
	}
}
