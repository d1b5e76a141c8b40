/*
 * Fits the main orthographic camera and the card areas to the screen, and re-lays them out when
 * the device turns. Start picks portrait or landscape from the pixel size, and a per-frame
 * coroutine then compares Screen.orientation with the last value seen. Each layout method first
 * rescales Camera.main.orthographicSize from the height it measures now, then moves the card
 * groups and background and tells the top and bottom managers to re-anchor. The corner and edge
 * helpers convert screen corners to world points, so they reflect whatever camera size was last
 * set.
 */
using UnityEngine;
using System.Collections;

public class CameraManager : MonoBehaviour {

	/// <summary>
	/// Target visible world width in portrait and visible world height in landscape, in world
	/// units.
	/// </summary>
	private float GameWidth = 9.15f;
	private float GameHeight = 7.5f;

	public Transform createCardsPoint;
	public GameObject cardsGroups;
	public RemainCardsGroup remainCardsGroup;
	public FinishCardsGroup finishCardsGroup;
	public SpriteRenderer background;

	/// <summary>
	/// Last orientation seen by the rotate-detection coroutine, so a layout runs only when the
	/// value changes.
	/// </summary>
	private ScreenOrientation _currentOrientation;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other scripts can reach this instance from their
	/// own Start onward.
	/// </summary>
	private static CameraManager _manager = null;
	public static CameraManager ShareManager{ get { return _manager; } }

	/// <summary>
	/// The camera is resized relative to its current size, so calling this twice in a row gives the
	/// same view: the second time the measured height already matches the target.
	/// </summary>
	public void ChangePortraitLayout () {

		createCardsPoint.localPosition = new Vector3( 0f, -10.0f, 0f );

		//调整相机
		float height = HeightInWorld();
		float aspectRatio = (float)Camera.main.pixelHeight/(float)Camera.main.pixelWidth;
		// Always the long side over the short side, e.g. 1080x1920 and 1920x1080 both give about
		// 1.78.
		aspectRatio = ( aspectRatio >= 1f ) ? aspectRatio : 1f / aspectRatio;
		// Scales the current view so the visible width becomes GameWidth. With a 1920x1080 screen,
		// aspectRatio is about 1.78; if the view is 10 units high, adaptValue = 9.15 * 1.78 / 10,
		// about 1.63.
		float adaptValue = GameWidth * aspectRatio / height;
		Camera.main.orthographicSize *= adaptValue;
		
		cardsGroups.transform.localPosition = new Vector3( 0f, -2.77f, 0f );
		remainCardsGroup.transform.localPosition = new Vector3( 0.47f, -1.37f, 0f );
		finishCardsGroup.transform.localPosition = new Vector3( -4.03f, -1.37f, 0f );
		remainCardsGroup.ChangePortraitLayout ();
		finishCardsGroup.ChangePortraitLayout ();

		background.transform.rotation = Quaternion.Euler ( 0f, 0f, 0f );

		TopGameObjectsMananger.ShareManager.UpdateToTop ();
		// The top and bottom groups are re-anchored to the new screen edges and reset to full
		// scale.
		TopGameObjectsMananger.ShareManager.transform.localScale = Vector3.one;
		BottomGameObjectsMananger.ShareManager.UpdateToBottom ();
		BottomGameObjectsMananger.ShareManager.transform.localScale = Vector3.one;
	}

	public void ChangeLandscapeLayout () {

		Debug.Log (RightBottomPosition ().x);

		createCardsPoint.localPosition = new Vector3( 0f, -6.0f, 0f );

		//调整相机
		float height = HeightInWorld();
		// With a current view 10 units high, adjustValue is 0.75, so an orthographic size of 5
		// becomes 3.75 and the view is 7.5 units high.
		float adjustValue = GameHeight / height;
		Camera.main.orthographicSize *= adjustValue;
		
		cardsGroups.transform.localPosition = new Vector3( 0f, -1.37f, 0f );

		remainCardsGroup.transform.localPosition =  new Vector3( 5.25f, -6.06f, 0f );
		finishCardsGroup.transform.localPosition =  new Vector3( -5.25f, -6.06f, 0f );
		remainCardsGroup.ChangeLandscapeLayout ();
		finishCardsGroup.ChangeLandscapeLayout ();

		background.transform.rotation = Quaternion.Euler ( 0f, 0f, 90f );

		TopGameObjectsMananger.ShareManager.UpdateToTop ();
		TopGameObjectsMananger.ShareManager.transform.localScale = Vector3.one;
		BottomGameObjectsMananger.ShareManager.UpdateToBottom ();
		// Landscape shrinks the bottom group to 70%, while portrait restores it to full scale.
		BottomGameObjectsMananger.ShareManager.transform.localScale = Vector3.one * 0.7f;
	}

	void Awake () {

		_manager = this;
	}

	// Use this for initialization
	void Start () {

		// A screen exactly as tall as it is wide counts as landscape here.
		if(Camera.main.pixelHeight > Camera.main.pixelWidth) {

			ChangePortraitLayout();

		} else {

			ChangeLandscapeLayout();
		}

		CardsManager.ShareManager.OnCanGravityChanged ( GameDataManager.ShareManager.CanGravity () );

		// Recorded after the first layout so the coroutine does not redo it on its first frame.
		_currentOrientation = Screen.orientation;

		StartCoroutine ( _detectScreenRotate () );
	}

	IEnumerator _detectScreenRotate () {

		// Polls once per frame while the component is enabled. Orientations other than the two
		// portrait and two landscape values change no layout but are still recorded.
		while ( enabled ) {

			if ( _currentOrientation != Screen.orientation ) {

				if ( GameDataManager.ShareManager.CanGravity () )
				{
					Debug.Log ( ">>>>>> Change Screen");

					ScreenOrientation orientation = Screen.orientation;

					if ( orientation == ScreenOrientation.Portrait ||
					     orientation == ScreenOrientation.PortraitUpsideDown ) {
						ChangePortraitLayout ();
					}

					if ( orientation == ScreenOrientation.LandscapeLeft ||
					     orientation == ScreenOrientation.LandscapeRight ) {
						ChangeLandscapeLayout ();
					}
				}

				// Updated even when gravity is off, so a turn made then is never applied later.
				_currentOrientation = Screen.orientation;
			}

			yield return null;
		}
	}

	void OnDestroy () {

		_manager = null;
	}

	public Vector2 TopMiddlePosition () {

		float pixelWidth = Camera.main.pixelWidth;
		float pixelHeight = Camera.main.pixelHeight;
		
		// Screen pixel (0,0) is the bottom-left corner, so this and the top-right point span the
		// whole view; for an orthographic camera the z of 0 does not change x or y.
		Vector3 leftBottomInWorld = Camera.main.ScreenToWorldPoint ( Vector3.zero );
		Vector3 rightTopInWorld = Camera.main.ScreenToWorldPoint ( new Vector3( pixelWidth, pixelHeight, 0f ) );
		
		return new Vector2( ( leftBottomInWorld.x + rightTopInWorld.x ) / 2f,
		                   rightTopInWorld.y );
	}

	public Vector2 RightBottomPosition () {

		float pixelWidth = Camera.main.pixelWidth;

		Vector3 rightBottomInWorld = Camera.main.ScreenToWorldPoint ( new Vector3( pixelWidth, 0f, 0f ) );

		return new Vector2( rightBottomInWorld.x, rightBottomInWorld.y );
	}

	public Vector2 LeftBottomPosition () {
		
		Vector3 leftBottomInWorld = Camera.main.ScreenToWorldPoint ( Vector3.zero );
		
		return new Vector2( leftBottomInWorld.x , leftBottomInWorld.y );
	}

	public Vector2 BottomMiddlePosition () {
		
		float pixelWidth = Camera.main.pixelWidth;
		float pixelHeight = Camera.main.pixelHeight;
		
		Vector3 leftBottomInWorld = Camera.main.ScreenToWorldPoint ( Vector3.zero );
		Vector3 rightTopInWorld = Camera.main.ScreenToWorldPoint ( new Vector3( pixelWidth, pixelHeight, 0f ) );
		
		return new Vector2 ( ( leftBottomInWorld.x + rightTopInWorld.x ) / 2f,
		                   leftBottomInWorld.y );
	}

	// 游戏矩形宽度
	public float WidthInWorld () {

		float pixelWidth = Camera.main.pixelWidth;
		float pixelHeight = Camera.main.pixelHeight;
		
		Vector3 leftBottomInWorld = Camera.main.ScreenToWorldPoint ( Vector3.zero );
		Vector3 rightTopInWorld = Camera.main.ScreenToWorldPoint ( new Vector3( pixelWidth, pixelHeight, 0f ) );

		// Abs keeps the width positive whichever corner has the larger x.
		return Mathf.Abs( leftBottomInWorld.x - rightTopInWorld.x );
	}

	// 游戏矩形高度
	public float HeightInWorld () {

		float pixelWidth = Camera.main.pixelWidth;
		float pixelHeight = Camera.main.pixelHeight;
		
		Vector3 leftBottomInWorld = Camera.main.ScreenToWorldPoint ( Vector3.zero );
		Vector3 rightTopInWorld = Camera.main.ScreenToWorldPoint ( new Vector3( pixelWidth, pixelHeight, 0f ) );
		
		return Mathf.Abs( leftBottomInWorld.y - rightTopInWorld.y );
	}
}
