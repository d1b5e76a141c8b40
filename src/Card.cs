/*
 * Models one playing card that shows its back or face, flips with an animator, and can be dragged
 * by touch. Awake registers the card with the shared TouchEventManager under its sorting layer and
 * order, and Set re-registers it when the order changes. Touch begin, move and end are passed on
 * to the Group the card belongs to, which decides what is held and where it lands. Static helpers
 * map suits and points to indexes and test whether a list of cards runs downward by one point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum CardKind {
	Spade,
	Heart,
	Club,
	Diamond
}

public enum CardPoint {
	Card_A, Card_2, Card_3, Card_4, Card_5, Card_6, Card_7,
	Card_8, Card_9, Card_10, Card_J, Card_Q, Card_K
}

public class CardType {
	
	public CardKind kind;
	public CardPoint point;
	
	public CardType ( CardKind k, CardPoint p ) {
		
		kind = k;
		point = p;
	}
}

public class Card : MonoBehaviour, TouchDelegate {
	
	/// <summary>
	/// Both arrays list every enum value in declaration order, so a card's index equals its enum
	/// order: Ace is 0 and King is 12.
	/// </summary>
	public static CardKind[] cardkinds = { CardKind.Spade, CardKind.Heart,
		CardKind.Club, CardKind.Diamond };
	
	public static CardPoint[] cardpoints = { CardPoint.Card_A, CardPoint.Card_2, CardPoint.Card_3,
		CardPoint.Card_4, CardPoint.Card_5, CardPoint.Card_6,
		CardPoint.Card_7, CardPoint.Card_8, CardPoint.Card_9,
		CardPoint.Card_10, CardPoint.Card_J, CardPoint.Card_Q, CardPoint.Card_K };
	
	public CardKind kind;
	public CardPoint point;
	private CardType _cardType;//暂时不用
	
	/// <summary>
	/// _isShowFront is the side the card is turning to, set before the flip animation plays;
	/// _isRotating blocks touches and further flips while set.
	/// </summary>
	private bool _isShowFront;
	private bool _isRotating;

	private bool _canTouchAble;
	private bool _canTouchMove;

	/// <summary>
	/// Touch point and local position saved at touch start, so drags move the card by the finger's
	/// offset rather than snapping it to the finger.
	/// </summary>
	private Vector2 _touchBeginPoint;
	private Vector3 _touchBeginLocalPosition;
	
	private Group _belongToGroup;
	
	private SpriteRenderer _renderer;
	private Sprite _frontSprite;
	private Sprite _backSprite;
	
	private Animator _animator;
	private BoxCollider2D _bound2D;
	
	void Awake () {
		
		_renderer = GetComponent < SpriteRenderer > ();
		_animator = GetComponent < Animator > ();
		_bound2D = GetComponent < BoxCollider2D > ();
		
		_isShowFront = false;
		_isRotating = false;

		_canTouchAble = true;
		_canTouchMove = true;
		
		_belongToGroup = null;
		
		// Registration uses the sorting order present at Awake; Set must be called after changing
		// it so touch handling follows the new order.
		TouchEventManager.ShareManager.AddTouchDelegate ( _renderer.sortingLayerID, _renderer.sortingOrder, this );
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void Init ( CardKind kind, CardPoint point, Sprite frontSprite, Sprite backSprite ) {
		
		this.kind = kind;
		this.point = point;
		_cardType = new CardType ( kind, point );
		
		// A new card always shows its back, matching _isShowFront being false from Awake.
		_renderer.sprite = backSprite;
		_backSprite = backSprite;
		_frontSprite = frontSprite;
	}

	/// <summary>
	/// Only the stored sprite changes when the card is face down; the renderer picks it up when the
	/// card turns.
	/// </summary>
	public void ChangeFrontSprite ( Sprite frontSprite ) {

		_frontSprite = frontSprite;
		if ( _isShowFront ) {
			_renderer.sprite = _frontSprite;
		}
	}

	public void ChangeBackSprite (Sprite backSprite ) {
		
		_backSprite = backSprite;
		if ( _isShowFront == false ) {
			_renderer.sprite = _backSprite;
		}
	}

	IEnumerator _test () {
		
		while ( enabled ) {
			
			yield return new WaitForSeconds ( 0.2f );
			
			if ( _isShowFront ) {
				
				ShowBack ();
				
			} else {
				
				ShowFront ();
			}
		}
	}

	public void SetCanTouchAble ( bool canTouchAble ) {

		_canTouchAble = canTouchAble;
	}
	
	public void SetCanTouchMove ( bool canTouchMove ) {
		
		_canTouchMove = canTouchMove;
	}
	
	public void BelongToGroup ( Group group ) {
		
		_belongToGroup = group;
	}
	
	public Group BelongGroup () {
		
		return _belongToGroup;
	}
	
	public void Set ( int inLayerOrder ) {

		_renderer.sortingOrder = inLayerOrder;

		//必须重新设置，要不然会有bug， 因为touchEventManager对于touch执行顺序是根据对象添加时的层级的
		TouchEventManager.ShareManager.ResetTouchDelegate ( _renderer.sortingLayerID, _renderer.sortingOrder, this );
	}
	
	/// <summary>
	/// Returns true only when the point lies inside the card's collider and the card is touchable
	/// and not mid-flip; the group is told before the card reports the hit.
	/// </summary>
	public bool OnTouchBegin ( Vector2 touchPoint ) {

		if ( _canTouchAble == false )
			return false;

		if ( _isRotating == true ) 
			return false;
		
		if ( _bound2D.OverlapPoint ( touchPoint ) ) {

			_touchBeginPoint = touchPoint;
			_touchBeginLocalPosition = transform.localPosition;

			if ( _belongToGroup != null ) {

				_belongToGroup.OnTouchBegin ( touchPoint, this );
			}

			return true;
			
		} else {
			
			return false;
		}
	}
	
	public void OnTouchMove ( Vector2 touchPoint ) {

		// When moving is disabled the group is not told of the move either.
		if ( _canTouchMove == false )
			return;

		Vector2 delta = touchPoint - _touchBeginPoint;
		
		// The world-space delta is added to the local position, e.g. a touch starting at (1,2) and
		// now at (1.5,1) shifts the card by (0.5,-1).
		transform.localPosition = _touchBeginLocalPosition + new Vector3 ( delta.x, delta.y, 0f );

		if ( _belongToGroup != null ) {
			
			_belongToGroup.OnTouchMove ( touchPoint, this );
		}
	}
	
	public void OnTouchEnd ( Vector2 touchPoint ) {
		
		// The end is passed on even if the card could not move, so the group can clear its held
		// cards.
		if ( _belongToGroup != null ) {
			
			_belongToGroup.OnTouchEnd ( touchPoint, this );
		}
	}
	
	/// <summary>
	/// These four change only the sprite or the rotating flag, and none is called from the code
	/// shown here.
	/// </summary>
	void _onRotateShowMiddle () {
		
		_renderer.sprite = _frontSprite;
	}
	
	void _onRotateHideMiddle () {
		
		_renderer.sprite = _backSprite;
	}
	
	void _onRotateStart () {
		
		_isRotating = true;
	}
	
	void _onRotateEnd () {
		
		_isRotating = false;
	}
	
	public bool IsShowFront () {
		
		return _isShowFront;
	}
	
	/// <summary>
	/// Ignored while a flip is in progress, so the flag never disagrees with a running animation.
	/// </summary>
	public void ShowFront () {
		
		if ( _isRotating == true )
			return;
		
		_isShowFront = true;
		_animator.Play ( "CardRotateToFront" );
	}
	
	public void ShowBack () {

		if ( _isRotating == true )
			return;
		
		_isShowFront = false;
		_animator.Play ( "CardRotateToBack" );
	}
	
	public Vector3 TopMiddlePosition () {
		
		// Renderer bounds are in world space, so this is the world point at the middle of the
		// card's top edge.
		float h = _renderer.bounds.size.y;
		
		return new Vector3 ( transform.position.x, transform.position.y + h / 2, transform.position.z );
	}
	
	public Vector3 Position () {
		
		return transform.position;
	}
	
	/// <summary>
	/// Returns -1 only for a value not in the array, which no declared suit can be.
	/// </summary>
	public static int CardKindToIndex ( CardKind kind ) {
		
		for ( int i = 0; i < cardkinds.Length; i++ ) {
			
			if ( kind == cardkinds[i] ) {
				
				return i;
			}
		}
		
		return -1;
	}
	
	public static int CardPointToIndex ( CardPoint point ) {
		
		for ( int i = 0; i < cardpoints.Length; i++ ) {
			
			if ( point == cardpoints[i] ) {
				
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// An index outside 0 to 12 throws IndexOutOfRangeException.
	/// </summary>
	public static CardPoint IndexToCardPoint ( int index ) {
		
		return cardpoints[index];
	}
	
	public static CardKind IndexToCardKind ( int index ) {
		
		return cardkinds[index];
	}
	
	public static bool isSameKind ( Card card_0, Card card_1 ) {
		
		if ( card_0.kind == card_1.kind ) {
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks only that points fall by exactly one from each card to the next, e.g. 7, 6, 5 passes
	/// and 7, 5 fails; suits are not compared, and an empty list also returns true.
	/// </summary>
	public static bool IsOrderCards ( List<Card> cards ) {

		if ( cards.Count == 1 ) {

			//1 张牌，也认为是顺
			return true;
		}

		bool ret = true;

		for ( int i = 0; i < cards.Count - 1; i++ ) {

			if ( CardPointToIndex ( cards[i].point ) - 
				 CardPointToIndex ( cards[i + 1].point ) != 1 ) {
				
				ret = false;
				break;
			}
		}

		return ret;
	}
	
	void OnDestroy () {
		
		if ( TouchEventManager.ShareManager != null ) {

			TouchEventManager.ShareManager.RemoveTouchDelegate ( this );
		}
	}
}
