/*
 * Holds up to five face-down stacks of 10 cards, one per put box. Add pulls cards out of their
 * current groups and slides them into the first empty slot. A touch on any card hands a copy of
 * the highest non-empty stack to the delegate. ShowHighlight marks a full stack with a temporary
 * object that is destroyed after five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives the cards of the topmost stack and its slot index. OnTouchBegin does not remove those
/// cards from its own lists.
/// </summary>
public interface RemainCardsGroupDelegate {
   void OnReleaseCards(List<Card> cards, int groupIndex);
}

public class RemainCardsGroup : Group {

   public BoxCollider2D[] putBoxes;
   public GameObject releaseCardsHighLight;

   int _cardsGroupCount;
   List<Card>[] _groups;
   List<Card> _group_0 = new List<Card>();
   List<Card> _group_1 = new List<Card>();
   List<Card> _group_2 = new List<Card>();
   List<Card> _group_3 = new List<Card>();
   List<Card> _group_4 = new List<Card>();

   /// <summary>
   /// Highlights currently on screen. Each coroutine removes and destroys its own object after five
   /// seconds.
   /// </summary>
   List<GameObject> _highlights = new List<GameObject>();

   RemainCardsGroupDelegate _delegate;

   #region Init 

   void Awake() {
      _cardsGroupCount = 0;
      _delegate = null;
      _groups = new List<Card>[] {
         _group_0,
         _group_1,
         _group_2,
         _group_3,
         _group_4
      };
   }

   public void ChangePortraitLayout() {
      for (int i = 0;i < putBoxes.Length;i++) {
         putBoxes[i].transform.localPosition = new Vector3(0.65f * i, 0, 0);
      }
   }

   public void ChangeLandscapeLayout() {
      for (int i = 0;i < putBoxes.Length;i++) {
         putBoxes[i].transform.localPosition = new Vector3(0, 0.5F * i, 0);
      }
   }

   #endregion

   public void Set(RemainCardsGroupDelegate d) {
      _delegate = d;
   }

   #region ShowHighlight 

   /// <summary>
   /// Picks the last slot holding exactly 10 cards: with slots 0 and 1 full, slot 1 is highlighted.
   /// Returns false and shows nothing when no slot has 10.
   /// </summary>
   public bool ShowHighlight() {
      int idx = -1;
      for (int i = 0;i < _groups.Length;i++) {
         if (_groups[i].Count == 10)
            idx = i;
      }
      if (idx < 0) return false;

      Vector3 position = putBoxes[idx].transform.position;
      StartCoroutine(_showHighlight(position));
      return true;
   }

   IEnumerator _showHighlight(Vector3 position) {
      GameObject highlight = Instantiate(releaseCardsHighLight, position, Quaternion.identity) as GameObject;

      // Parenting keeps the given world position, then local scale is forced to 1. Sorting order
      // 300 draws the highlight above the card orders set here, which reach at most 10 + 4 * 13 =
      // 62.
      highlight.transform.parent = this.transform;
      highlight.transform.localScale = Vector3.one;

      SpriteRenderer renderer = highlight.GetComponent<SpriteRenderer>();
      renderer.sortingOrder = 300;
      _highlights.Add(highlight);
      // If _hideHighLights ran during the wait, the object is already inactive; it is still
      // removed and destroyed here.
      yield return new WaitForSeconds(5f);
      _highlights.Remove(highlight);
      Destroy(highlight);
   }

   #endregion

   #region Add Cards 

   public void Add(List<Card> cards) {
      // A wrong count is only logged; the cards are still added below.
      if (cards.Count != 10) 
         Debug.LogError("Add cards Erro");
      
      // Each card is removed from its own group one at a time, so cards from different groups, or
      // from no group, are accepted.
      foreach (Card c in cards) {
         Group group = c.BelongGroup();
         if (group != null) {
            List<Card> list = new List<Card>();
            list.Add(c);
            group.RemoveCards(list);
         }
      }

      // With all five slots filled, no slot matches and index stays 0.
      int index = 0;
      for (int i = 0;i < _groups.Length;i++) {
         if (_groups[i].Count == 0) {
            index = i;
            break;
         }
      }

      foreach (Card card in cards) {
         // Cards are turned face down and locked against dragging before they move.
         card.ShowBack();
         card.BelongToGroup(this);
         card.SetCanTouchMove(false);
         card.transform.parent = putBoxes[index].transform;
         List<Card> list = _groups[index];
         list.Add(card);
         // The order grows along the stack, the opposite of FinishCardsGroup. In slot 2 the fourth
         // card gets 4 + 26 = 30.
         StartCoroutine(_move(card, Vector3.zero, list.Count + index * 13));
      }
   }

   #endregion 

   public override void RemoveCards(List<Card> cards) {
      foreach (Card c in cards) {
         c.BelongToGroup(null);
         c.transform.parent = null;
         _removeCard(c);
      }
   }

   #region Function

   void _removeCard(Card card) {
      foreach (List<Card> list in _groups) {
         if (list.Contains(card)) 
            list.Remove(card);
      }
   }

   IEnumerator _move(Card card, Vector3 toLocalPos, int inLayerOrder) {
      CardsManager.ShareManager.AddMotionCard(card);

      // Same approach as in FinishCardsGroup: 40% of the remaining distance per frame, ending on
      // approximate equality or when the component is disabled.
      while (this.enabled) {
         card.transform.localPosition = Vector3.Lerp(card.transform.localPosition, toLocalPos, 0.4f);

         if (card.transform.localPosition == toLocalPos) {
            break;
         }
         yield return null;
      }
      card.Set(inLayerOrder);
      CardsManager.ShareManager.RemoveMotionCard(card);
   }

   void _hideHighLights() {
      foreach (GameObject highlight in _highlights) {
         highlight.SetActive(false);
      }
   }

   #endregion

   #region CardTouchDelegate 

   /// <summary>
   /// Ignores which card was touched. It scans from the last slot down and releases the first
   /// non-empty stack, so stacks leave in reverse of the order they were added. Nothing happens
   /// without a delegate.
   /// </summary>
   public override void OnTouchBegin(Vector2 point, Card card) {
      List<Card> canRelease = null;
      int groupIndex = -1;
      for (int i = _groups.Length - 1;i >= 0;i--) {
         if (_groups[i].Count > 0) {
            canRelease = _groups[i];
            groupIndex = i;
            break;
         }
      }
      if (canRelease != null && _delegate != null) {
         // The copy stays intact if the receiver then removes these cards from this group's lists.
         List<Card> releaseCards = new List<Card>();
         for (int i = 0;i < canRelease.Count;i++) {
            releaseCards.Add(canRelease[i]);
         }
         // Highlights are only deactivated here; their coroutines destroy them later.
         _hideHighLights();
         _delegate.OnReleaseCards(releaseCards, groupIndex);
      }
   }

   public override void OnTouchMove(Vector2 point, Card card) {}

   public override void OnTouchEnd(Vector2 point, Card card) {}

   #endregion 

   Vector3 _cardLocalPosition(int index) {
      return putBoxes[index].transform.localPosition;
   }

}
