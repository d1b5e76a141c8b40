/*
 * Keeps up to eight completed 13-card runs, one per put box, as child objects that can no longer
 * be dragged. Add takes a run out of the group that owns its first card and puts it in the first
 * empty slot. A coroutine then slides each card to its box, registering it with CardsManager as
 * moving until it arrives. The layout methods only arrange the boxes in a row or a column, and
 * every touch handler is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FinishCardsGroup : Group {

   public BoxCollider2D[] putBoxes;

   List<Card>[] _groups;
   List<Card> _group_0 = new List<Card>();
   List<Card> _group_1 = new List<Card>();
   List<Card> _group_2 = new List<Card>();
   List<Card> _group_3 = new List<Card>();
   List<Card> _group_4 = new List<Card>();
   List<Card> _group_5 = new List<Card>();
   List<Card> _group_6 = new List<Card>();
   List<Card> _group_7 = new List<Card>();

   #region Init 

   void Awake() {
      _groups = new List<Card>[] {
         _group_0,
         _group_1,
         _group_2,
         _group_3,
         _group_4,
         _group_5,
         _group_6,
         _group_7
      };
   }

   public void ChangePortraitLayout() {
      for (int i = 0;i < putBoxes.Length;i++) {
         putBoxes[i].transform.localPosition = new Vector3(0.4f * i, 0, 0);
      }
   }

   public void ChangeLandscapeLayout() {
      for (int i = 0;i < putBoxes.Length;i++) {
         putBoxes[i].transform.localPosition = new Vector3(0, 0.5f * i, 0);
      }
   }

   #endregion

   public void Add(List<Card> cards) {
      // A wrong count is only logged; the cards are still added below.
      if (cards.Count != 13) 
         Debug.LogError("Add cards Erro");
      
      // The whole run is removed through the first card's group, so all cards are expected to
      // share that group.
      Group group = cards[0].BelongGroup();
      group.RemoveCards(cards);

      // With all eight slots filled, no slot matches and index stays 0.
      int index = 0;
      for (int i = 0;i < _groups.Length;i++) {
         if (_groups[i].Count == 0) {
            index = i;
            break;
         }
      }
      foreach (Card c in cards) {
         c.BelongToGroup(this);
         c.SetCanTouchMove(false);
         c.transform.parent = putBoxes[index].transform;
         List<Card> list = _groups[index];
         list.Add(c);
         // The order is 113 minus the card's position plus 13 per slot. In slot 0 the first card
         // gets 112 and the thirteenth gets 100; in slot 1 the first gets 125. The same value is
         // set again when the move ends.
         c.Set(113 - list.Count + index * 13);
         StartCoroutine(_move(c, Vector3.zero, 113 - list.Count + index * 13));
      }

   }

   public int CardsCount() {
      int count = 0;
      foreach (List<Card> list in _groups)
         count += list.Count;
      return count;
   }

   #region CardTouchDelegate 

   public override void OnTouchBegin(Vector2 point, Card card) {}

   public override void OnTouchMove(Vector2 point, Card card) {}

   public override void OnTouchEnd(Vector2 point, Card card) {}

   #endregion 

   void _removeCard(Card card) {
      foreach (List<Card> list in _groups) {
         if (list.Contains(card)) 
            list.Remove(card);
      }
   }

   IEnumerator _move(Card card, Vector3 toLocalPos, int inLayerOrder) {
      CardsManager.ShareManager.AddMotionCard(card);
      // Each frame covers 40% of the remaining distance. Unity's Vector3 == compares
      // approximately, so the loop ends once the card is close enough. Disabling the component
      // ends the loop early, but the card still gets its order and is unregistered.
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

   public override void RemoveCards(List<Card> cards) {
      foreach (Card c in cards) {
         c.BelongToGroup(null);
         c.transform.parent = null;
         _removeCard(c);
      }
   }

   Vector3 _cardLocalPosition(int index) {
      return putBoxes[index].transform.localPosition;
   }


}
