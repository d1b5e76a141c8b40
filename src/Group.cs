/*
 * Defines the calls a card makes to the group that owns it: touch begin, move and end, and
 * removing cards. Group is a base component whose versions all do nothing, so subclasses override
 * only what they need.
 */
using UnityEngine;
using System.Collections.Generic;

public interface CardTouchDelegate {

   void OnTouchBegin(Vector2 point, Card card);

   void OnTouchMove(Vector2 point, Card card);

   void OnTouchEnd(Vector2 point, Card card);

   void RemoveCards(List<Card> cards);
}

public class Group : MonoBehaviour, CardTouchDelegate {

   #region CardTouchDelegate 

   public virtual void OnTouchBegin(Vector2 point, Card card) {}

   public virtual void OnTouchMove(Vector2 point, Card card) {}

   public virtual void OnTouchEnd(Vector2 point, Card card) {}

   public virtual void RemoveCards(List<Card> cards) {}

   #endregion 

}
