/*
 * A toggle whose selected state is shown by activating or hiding its first child object. Select
 * and UnSelect set both the flag and the child, then call onChangeValue unless callDelegate is
 * false.
 */
using UnityEngine;

public delegate void OnChangeValue(bool isSelect, CheckBox b);

public class CheckBox : MonoBehaviour {

   private bool _isSelect;
   private GameObject _selectShowObject;

   public OnChangeValue onChangeValue;

   void Awake() {
      _selectShowObject =  transform.GetChild(0).gameObject;
      // The starting state comes from whether that child is active in the hierarchy, so an
      // inactive parent makes the box start unselected.
      _isSelect = _selectShowObject.activeInHierarchy;
   }

   public bool IsSelect() {
      return _isSelect; 
   }

   public void OnClick() {
      if (_isSelect) 
         UnSelect(); 
      else 
         Select();
   }

   public void Select(bool callDelegate = true) { 
      _isSelect = true; 
      _selectShowObject.SetActive(_isSelect); 

      if (onChangeValue != null && callDelegate) 
         onChangeValue(_isSelect, this);
   }

   public void UnSelect(bool callDelegate = true) { 
      _isSelect = false; 
      _selectShowObject.SetActive(_isSelect); 

      if (onChangeValue != null && callDelegate) 
         onChangeValue(_isSelect, this);
   }

}
