/*
 * Manages one column of cards: it stacks them vertically, lets the player drag a run of face-up
 * cards off the bottom, and animates cards into place. A card's touch is passed here, OnTouchBegin
 * picks the held run, OnTouchMove drags the cards behind the touched one, and OnTouchEnd asks the
 * delegate whether the drop was accepted, sending cards back if not. Moves run as coroutines, and
 * the column's layout and drop collider are refreshed only when the last running move has
 * finished. RemoveCards turns the newly exposed bottom card face up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// OnHoldCardsEnd returns whether the held cards were taken; false makes the group move them back
/// to their slots.
/// </summary>
public interface CardsGroupDelegate {

	void OnHoldCardsBegin ( List<Card> cards, CardsGroup group );

	void OnHoldCardsMove ( List<Card> cards, CardsGroup group );

	bool OnHoldCardsEnd ( List<Card> cards, CardsGroup group );
}

public class CardsGroup : Group {

	public GameObject emptyHighLight;

	/// <summary>
	/// Sums the gaps of the cards above index: 0.1 for each face-down card and 0.4 for each face-up
	/// one. Two face-down cards then one face-up put index 3 at y = -0.6.
	/// </summary>
	private Vector3 cardLocalPosition ( int index ) {

		float y = 0;

		float cardGapY = 0.1f;

		for ( int i = 0; i < index; i++ ) {

			if ( _cards[i].IsShowFront() == true ) {
				
				y += -cardGapY * 4f;
			} else {

				y += -cardGapY;
			}
		}
		
		Vector3 position = new Vector3 ( 0, y, 0 );
		
		return position;
	}

	private List<Card> _cards = new List<Card>();
	private BoxCollider2D _bound2D;

	private CardsGroupDelegate _delegate;

	/// <summary>
	/// The cards picked up by the current touch, from the touched card to the bottom; null between
	/// touches.
	/// </summary>
	private List<Card> _holdCards;

	/// <summary>
	/// Number of _move coroutines still running for this group.
	/// </summary>
	private int _motionCardsCount;

	void Awake () {

		_bound2D = GetComponent < BoxCollider2D > ();
	}

	public void Set ( CardsGroupDelegate d ) {

		_delegate = d;
	}

	public int CardCount () {

		return _cards.Count;
	}

	/// <summary>
	/// Does nothing when the column holds cards; each call on an empty column adds its own
	/// highlight, removed after 5 seconds.
	/// </summary>
	public void ShowEmptyHighlight () {

		if ( BottomCard () != null ) {

			return;
		}

		StartCoroutine ( _showEmptyHighlight () );
	}

	void _addMotionCard () {

		_motionCardsCount++;
	}

	/// <summary>
	/// Layout and collider wait for the last move so cards still flying are not repositioned
	/// mid-flight.
	/// </summary>
	void _removeMotionCard () {

		_motionCardsCount--;

		if ( _motionCardsCount == 0 ) {

			_adapt ();

			_updateBound ();
		}
	}

	void _adapt () {
		// The lowest y the column may reach, in this group's local space, taken from the bottom
		// manager's position offset by one unit.
		Vector3 cardViewMaxInGroup = transform.InverseTransformPoint ( BottomGameObjectsMananger.ShareManager.transform.position + Vector3.one );

		Card bottomCard = BottomCard ();

		if ( bottomCard == null )
			return;

		float cardGapY = 0.1f;

		float originPos = 0f;
		float rotateCardCount = 0;

		// Total stack length including the last card's own gap, e.g. three face-down and two
		// face-up cards give -1.1.
		foreach ( Card card in _cards ) {
			
			if ( card.IsShowFront () == true ) {
				
				rotateCardCount++;
				originPos += -cardGapY * 4f;
			} else {
				
				originPos += -cardGapY;
			}
		}

		// A column that ends above the limit keeps the normal spacing; a longer one squeezes only
		// its face-up cards.
		if ( originPos > cardViewMaxInGroup.y ) {
			
			for ( int i = 0; i < _cards.Count; i++ ) {
				
				_cards[i].transform.localPosition = cardLocalPosition ( i );
			}
		} else {
			// The first face-up card's current position is the anchor, so the squeeze spreads
			// face-up cards between it and the limit.
			Vector3 firstRotateCardPosition = Vector3.zero;
			
			for ( int i = 0; i < _cards.Count; i++ ) {
				
				if ( _cards[i].IsShowFront () == true ) {
					firstRotateCardPosition = _cards[i].transform.localPosition;
					break;
				}
			}

			int frontIndex = 0;

			float space = Mathf.Abs ( cardViewMaxInGroup.y - firstRotateCardPosition.y );

			for ( int i = 0; i < _cards.Count; i++ ) {
				
				if ( _cards[i].IsShowFront () == true ) {
					
					Vector3 position = _cards[i].transform.localPosition;
					
					// Each face-up card steps down space / rotateCardCount; with space 2 and 4
					// face-up cards they sit at 0, -0.5, -1 and -1.5 below the first.
					position.y = firstRotateCardPosition.y - space / rotateCardCount * frontIndex;
					
					_cards[i].transform.localPosition = position;

					frontIndex++;
				}
			}
		}
	}

	IEnumerator _showEmptyHighlight () {

		GameObject highlight = Instantiate( emptyHighLight, transform.position, Quaternion.identity ) as GameObject;

		highlight.transform.parent = transform;

		highlight.transform.localScale = Vector3.one;
		
		yield return new WaitForSeconds ( 5f );
		
		Destroy ( highlight );
	}

	public bool isCardMoveAtGroupBottom ( Card card ) {

		if ( _bound2D.OverlapPoint ( card.Position () ) ||
			 _bound2D.OverlapPoint ( card.TopMiddlePosition () ) ) {
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// A list that does not run downward by one point is dropped silently.
	/// </summary>
	public void AddCards ( List<Card> cards ) {

		bool orderCards = Card.IsOrderCards ( cards );

		if ( orderCards == false ) 
			return ;

		// The old group removes the cards first, which relays it out and turns its new bottom card
		// face up.
		Group former = cards[0].BelongGroup ();

		if ( former != null ) {

			former.RemoveCards ( cards );
		}
		
		foreach ( Card card in cards ) {
			
			card.BelongToGroup( this );
			card.SetCanTouchMove( false );
			
			card.transform.parent = transform;
			
			_cards.Add ( card );
			
			// Each slot is computed from the cards already added, and the 1-based count becomes
			// the sorting order, so lower cards draw on top.
			StartCoroutine ( _move ( card, cardLocalPosition( _cards.Count - 1 ), _cards.Count ) );
		}
	}

	/// <summary>
	/// Layout and collider are refreshed at once, without waiting for running moves.
	/// </summary>
	public override void RemoveCards ( List<Card> cards ) {
		
		foreach ( Card card in cards ) {
			
			card.BelongToGroup( null );

			card.transform.parent = null;
			
			_cards.Remove ( card );
		}

		_adapt ();

		_updateBound ();

		Card bottom = BottomCard ();

		// A face-down card exposed at the bottom is turned face up.
		if ( bottom != null && bottom.IsShowFront () == false ) {
			
			bottom.ShowFront ();
		}
	}

	IEnumerator _move ( Card card, Vector3 toLocalPos, int inLayerOrder ) {

		_addMotionCard ();

		CardsManager.ShareManager.AddMotionCard ( card );

		while ( enabled ) {

			// Each frame closes 45% of the remaining gap; Unity's Vector3 equality treats points
			// under about 1e-5 apart as equal, so a 1-unit move ends after about 20 frames.
			card.transform.localPosition = Vector3.Lerp ( card.transform.localPosition, toLocalPos, 0.45f );

			if ( card.transform.localPosition == toLocalPos ) {
				
				break;
			}

			yield return null;
		}

		// The sorting order is applied only on arrival, which also re-registers the card for
		// touches at that order.
		card.Set ( inLayerOrder );

		CardsManager.ShareManager.RemoveMotionCard ( card );

		_removeMotionCard ();
	}

	/// <summary>
	/// The collider follows the bottom card, or the group origin when empty, so drops are detected
	/// near the card a new run would join.
	/// </summary>
	void _updateBound () {
		
		Card card = BottomCard ();
		
		Vector3 pos = Vector3.zero;
		
		if ( card != null ) {

			pos = card.transform.localPosition;
		}
		
		Vector2 center = _bound2D.center;
		
		center.y = pos.y;
		
		_bound2D.center = center;
	}

	void _holdCardsMoveBack () {

		for ( int i = 0; i < _holdCards.Count; i++ ) {
			
			// Held cards are still in _cards, so their index gives back their original slot and
			// sorting order.
			int index = FindIndex ( _holdCards[i] );
			
			_holdCards[i].SetCanTouchMove( false );

			StartCoroutine ( _move ( _holdCards[i], cardLocalPosition( index ), index + 1 ) );
		}
	}

	/// <summary>
	/// Only a card inside the bottom run from MaxOrderCards can start a hold, and the hold takes it
	/// plus every card below it.
	/// </summary>
	public override void OnTouchBegin ( Vector2 point, Card card ) {

		List<Card> maxOrderCards = MaxOrderCards ();

		int startIndex = _findIndex ( maxOrderCards, card );

		if ( startIndex >= 0 ) {

			_holdCards = new List<Card> ();

			for ( int i = startIndex; i < maxOrderCards.Count; i++ ) {
				
				_holdCards.Add ( maxOrderCards[i] );
			}

			// Only the touched card follows the finger; the rest are placed under it in
			// OnTouchMove.
			_holdCards[0].SetCanTouchMove ( true );

			if ( _delegate != null ) {

				_delegate.OnHoldCardsBegin ( _holdCards, this );
			}
		}
	}

	public override void OnTouchMove ( Vector2 point, Card card ) {
		
		if ( _holdCards == null )
			return;

		Vector3 cardLocalPos = card.transform.localPosition;

		for ( int i = 1; i < _holdCards.Count; i++ ) {

			float cardGapY = 0.1f;

			// Followers sit 0.4 apart below the dragged card, the face-up spacing used in the
			// column.
			_holdCards[i].transform.localPosition = cardLocalPos + new Vector3 ( 0, 
			                                                                    ( cardGapY * 4f ) * ( -i ), 
			                                                                    0 );
		}

		if ( _delegate != null ) {

			_delegate.OnHoldCardsMove ( _holdCards, this );
		}
	}

	public override void OnTouchEnd ( Vector2 point, Card card ) {

		if ( _holdCards == null )
			return;

		if ( _delegate != null && _holdCards.Count > 0 ) {
			
			// With no delegate, the held cards are neither accepted nor moved back.
			bool add = _delegate.OnHoldCardsEnd ( _holdCards, this );
			
			if ( add == false ) {
				
				_holdCardsMoveBack ();
			}
		}

		_holdCards = null;
	}

	/// <summary>
	/// An empty column takes any card; otherwise the card must be one point lower than a face-up
	/// bottom card, e.g. a face-up 8 takes any 7, and suits are not checked.
	/// </summary>
	public bool isCardCanAdd ( Card card ) {
		
		Card bottom = BottomCard ();
		
		if ( bottom == null ) {

			return true;
		}

		if ( ( Card.CardPointToIndex ( bottom.point ) - 
				Card.CardPointToIndex ( card.point ) == 1 ) &&
			bottom.IsShowFront () == true ) {
			
			return true;
		}
		
		return false;
	}
	
	public Card BottomCard () {
		
		if ( _cards.Count == 0 ) {
			
			return null;
		}
		
		return _cards[_cards.Count - 1];
	}

	public void HideBottomCardIfCan () {

		if ( _cards.Count == 0 )
			return;
		
		if ( _cards[_cards.Count - 1].IsShowFront () == true ) {
			
			_cards[_cards.Count - 1].ShowBack ();
		}
	}

	//仍然是显示的牌里面最大序列
	public List<Card> MaxOrderCards () {
		
		// Walks up from the bottom card while each card is face up, one point higher than the card
		// below and of the bottom card's suit. For K down, 9 hearts, 8 spades, 7 spades it returns
		// 8 spades, 7 spades in top-to-bottom order; the bottom card is included even when face
		// down, and an empty column returns null.
		if ( _cards.Count == 0 ) {
			
			return null;
		}
		
		List<Card> maxOrderCards = new List<Card> ();

		maxOrderCards.Add ( _cards[_cards.Count - 1] );
		
		CardKind kind = maxOrderCards[0].kind;

		for ( int i = _cards.Count - 2; i >= 0; i-- ) {
			
			if ( ( Card.CardPointToIndex ( _cards[i].point ) - 
				 Card.CardPointToIndex ( _cards[i + 1].point ) == 1 ) &&
				_cards[i].IsShowFront () == true &&
				kind == _cards[i].kind ) {
				
				maxOrderCards.Add ( _cards[i] );

			} else {

				break;
			}
		}
		
		maxOrderCards.Reverse ();
		
		return maxOrderCards;
	}
	
	public int FindIndex ( Card card ) {
		
		int ret = -1;
		
		for ( int i = 0; i < _cards.Count; i++ ) {
			
			if ( _cards[i] == card ) {
				
				ret = i;
				break;
			}
		}
		
		return ret;
	}
	
	public Card GetCard ( int index ) {
		
		if ( index < 0 || index >= _cards.Count ) {
			
			return null;
		}
		
		return _cards[index];
	}
	
	public int _findIndex ( List<Card> cards, Card card ) {
		
		for ( int i = 0; i < cards.Count; i++ ) {
			
			if ( cards[i] == card ) {
				
				return i;
			}
		}
		
		return -1;
	}
}
