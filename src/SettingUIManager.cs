/*
 * Drives the settings screen. Start pauses CardsManager and sets every checkbox from
 * GameDataManager, and only then attaches the change handlers. Each handler writes its setting
 * back to GameDataManager. The array groups behave as radio groups: a box's index is the stored
 * ID. Destroying the screen resumes the game.
 */
using UnityEngine;

public class SettingUIManager : MonoBehaviour {

   public CheckBox promptCheckBox;
   public CheckBox gravityCheckBox;
   public CheckBox soundCheckBox;
   public CheckBox limitReleaseCardCheckBox;
   
   /// <summary>
   /// For backgrounds, card fronts and backs, the box index is the type ID; for suit count it is
   /// the count minus one.
   /// </summary>
   public CheckBox[] backgroundCheckBoxes;
   public CheckBox[] cardFrontCheckBoxes;
   public CheckBox[] cardBackCheckBoxes;
   public CheckBox[] cardsCountCheckBoxes;

   public GameObject SettingMainView;
   public GameObject StatisticsView;
   public GameObject RuleView;

   #region Manager 

   static SettingUIManager _manager = null;

   public static SettingUIManager ShareManager {
      get {
         return _manager;
      }
   }

   void Awake() {
      _manager = this;
   }

   /// <summary>
   /// Closing the screen resumes the game paused in Start, provided the cards manager still exists.
   /// </summary>
   void OnDestroy() {
      _manager = null;
      if (CardsManager.ShareManager != null)
         CardsManager.ShareManager.Resume();
   }

   #endregion 

   public void Close() {
      Destroy(this.gameObject);
   }

   #region Start 

   // Use this for initialization
   void Start() {
      CardsManager.ShareManager.Pause();

      // In this file onChangeValue is assigned only further down, so these calls notify nothing
      // even with callDelegate true.
      if (GameDataManager.ShareManager.CanPrompt())
         promptCheckBox.Select(true);
      else 
         promptCheckBox.UnSelect(true);

      if (GameDataManager.ShareManager.CanGravity())
         gravityCheckBox.Select(true);
      else 
         gravityCheckBox.UnSelect(true);

      if (GameDataManager.ShareManager.CanSoundPlay())
         soundCheckBox.Select(true);
      else 
         soundCheckBox.UnSelect(true);

      if (GameDataManager.ShareManager.IsLimitReleaseCards())
         limitReleaseCardCheckBox.Select(true);
      else
         limitReleaseCardCheckBox.UnSelect(true);

      _unSelectGroup(backgroundCheckBoxes, true);
      // The saved ID indexes the array directly, so it has to be below the number of boxes.
      backgroundCheckBoxes[GameDataManager.ShareManager.CurrentBackgroundTypeID()].Select(true);

      _unSelectGroup(cardFrontCheckBoxes, true);
      cardFrontCheckBoxes[GameDataManager.ShareManager.CurrentCardFrontTypeID()].Select(true);

      _unSelectGroup(cardBackCheckBoxes, true);
      cardBackCheckBoxes[GameDataManager.ShareManager.CurrentCardBackTypeID()].Select(true);

      _unSelectGroup(cardsCountCheckBoxes, true);
      // A suit count of 1 selects box 0; 4 suits selects the fourth box.
      cardsCountCheckBoxes[GameDataManager.ShareManager.CardColorCount() - 1].Select(true);

      promptCheckBox.onChangeValue = OnChangePrompt;
      gravityCheckBox.onChangeValue = OnChangeGravity;
      soundCheckBox.onChangeValue = OnChangeSound;
      limitReleaseCardCheckBox.onChangeValue = OnChangeLimitReleaseCards;

      _Set(backgroundCheckBoxes, OnChangeBackground);
      _Set(cardFrontCheckBoxes, OnChangeCardFront);
      _Set(cardBackCheckBoxes, OnChangeCardBack);
      _Set(cardsCountCheckBoxes, OnChangeCardColorCount);
   }

   void _unSelectGroup(CheckBox[] boxes, bool callDelegate = true) {
      foreach (CheckBox box in boxes) {
         box.UnSelect(callDelegate);
      }
   }

   void _Set(CheckBox[] boxes, OnChangeValue d) {
      foreach (CheckBox box in boxes) {
         box.onChangeValue = d;
      }
   }

   /// <summary>
   /// Returns -1 when b is not in boxes.
   /// </summary>
   int _findIndex(CheckBox[] boxes, CheckBox b) {
      for (int i = 0;i < boxes.Length;i++) {
         if (boxes[i] == b)
            return i;
      }
      return -1;
   }

   #endregion

   #region CheckBox delegates 

   public void OnChangePrompt(bool isSelect, CheckBox b) {
      GameDataManager.ShareManager.SetCanPrompt(isSelect);
   }

   public void OnChangeGravity(bool isSelect, CheckBox b) {
      GameDataManager.ShareManager.SetCanGravity(isSelect);
   }

   public void OnChangeSound(bool isSelect, CheckBox b) {
      GameDataManager.ShareManager.SetCanPlaySound(isSelect);
   }

   public void OnChangeLimitReleaseCards(bool isSelect, CheckBox b) {
      GameDataManager.ShareManager.SetIsLimitReleaseCard(isSelect);
   }

   /// <summary>
   /// Ignores isSelect. Clicking the selected box unselects it, and this handler selects it again,
   /// so one box stays selected. For example, the third box stores 3 suits.
   /// </summary>
   public void OnChangeCardColorCount(bool isSelect, CheckBox b) {
      int boxIndex = _findIndex(cardsCountCheckBoxes, b);
      GameDataManager.ShareManager.SetCardColorCount(boxIndex + 1);
      // Passing false keeps these calls from running this handler again.
      _unSelectGroup(cardsCountCheckBoxes, false);
      cardsCountCheckBoxes[boxIndex].Select(false);
   }

   public void OnChangeBackground(bool isSelect, CheckBox b) {
      // The type ID is the box's position in its array.
      int typeID = _findIndex(backgroundCheckBoxes, b);
      GameDataManager.ShareManager.SetBackgroundType(typeID);
      _unSelectGroup(backgroundCheckBoxes, false);
      backgroundCheckBoxes[typeID].Select(false);

   }

   public void OnChangeCardFront(bool isSelect, CheckBox b) {
      int typeID = _findIndex(cardFrontCheckBoxes, b);
      GameDataManager.ShareManager.SetCardFrontType(typeID);
      _unSelectGroup(cardFrontCheckBoxes, false);
      cardFrontCheckBoxes[typeID].Select(false);
   }

   public void OnChangeCardBack(bool isSelect, CheckBox b) {
      int typeID = _findIndex(cardBackCheckBoxes, b);
      GameDataManager.ShareManager.SetCardBackType(typeID);
      _unSelectGroup(cardBackCheckBoxes, false);
      cardBackCheckBoxes[typeID].Select(false);
   }

   /// <summary>
   /// Exactly one of the three views is active after each of these methods; both close methods
   /// return to the main view.
   /// </summary>
   public void ShowStatisticsView() {
      SettingMainView.SetActive(false);
      StatisticsView.SetActive(true);
      RuleView.SetActive(false);
   }

   public void ShowRuleView() {
      SettingMainView.SetActive(false);
      StatisticsView.SetActive(false);
      RuleView.SetActive(true);
   }

   public void CloseStatisticsView() {
      SettingMainView.SetActive(true);
      StatisticsView.SetActive(false);
      RuleView.SetActive(false);
   }

   public void CloseRuleView() {
      SettingMainView.SetActive(true);
      StatisticsView.SetActive(false);
      RuleView.SetActive(false);
   }

   #endregion 
   
}
