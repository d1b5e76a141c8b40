/*
 * Holds the game's saved settings and per-suit-count statistics in PlayerPrefs, reachable through
 * a static ShareManager set in Awake. Awake loads the settings once. Each setter stores the new
 * value in its field, saves it, then calls the matching method on every registered
 * GameDataChangeDelegate. Statistics and the finished level are not cached: each call reads or
 * writes PlayerPrefs directly under keys built from a suit count. Start pushes the saved sound
 * flag to SimpleAudioManager, relying on its ShareManager being set by then.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implemented by listeners that react to a setting change; each method receives the new value
/// after it has been saved.
/// </summary>
public interface GameDataChangeDelegate {
   void OnCanGravityChanged(bool canGravity);
   void OnCanPromptChanged(bool canPrompt);
   void OnIsLimitReleaseCards(bool isLimit);
   void OnChangeCardColorCount(int count);
   void OnChangeCardFront(int typeID);
   void OnChangeCardBack(int typeID);
   void OnChangeBackground(int typeID);
   void OnChangeSound(bool canPlay);
}

public class GameDataManager : MonoBehaviour {

   /// <summary>
   /// Renaming any of these keys makes earlier saved values unreachable, so their defaults are read
   /// instead.
   /// </summary>
   const string GravityKey = "Gravity";
   const string PromptKey = "Prompt";
   const string SoundKey = "Sound";
   const string LimitReleaseCardsKey = "LimitReleaseCards";
   const string BackgroundTypeKey = "BackgroundTypeID";
   const string CardFrontTypeKey = "CardFrontTypeID";
   const string CardBackTypeKey = "CardBackTypeID";
   const string CardColorCountKey = "CardColorCount";
   const string FinishLevelKey = "FinishLevel";

   /// <summary>
   /// Listeners in registration order. Add skips nulls and duplicates, so each listener is called
   /// at most once per change.
   /// </summary>
   List<GameDataChangeDelegate> _changeDelegates;
   bool _canGravity;
   bool _canPrompt;
   bool _isLimitReleaseCards;
   bool _canSoundPlay;
   int _backgroundTypeID;
   int _cardFrontTypeID;
   int _cardBackTypeID;
   int _cardColorCount;

   #region Manager 

   /// <summary>
   /// Holds whichever instance ran Awake last; it stays null until one has, and nothing here clears
   /// it.
   /// </summary>
   static GameDataManager _manager = null;

   public static GameDataManager ShareManager {
      get {
         return _manager;
      }
   }

   void Awake() {
      _manager = this;
      _changeDelegates = new List<GameDataChangeDelegate>();

      // Gravity, prompts and sound read as on when never saved; the release limit reads as off.
      _canGravity = PlayerPrefs.GetInt(GravityKey, 1) == 1;

      _canPrompt = PlayerPrefs.GetInt(PromptKey, 1) == 1;

      _canSoundPlay = PlayerPrefs.GetInt(SoundKey, 1) == 1;

      _isLimitReleaseCards = PlayerPrefs.GetInt(LimitReleaseCardsKey, 0) == 1;

      _backgroundTypeID = PlayerPrefs.GetInt(BackgroundTypeKey, 0);
      _cardFrontTypeID = PlayerPrefs.GetInt(CardFrontTypeKey, 0);
      _cardBackTypeID = PlayerPrefs.GetInt(CardBackTypeKey, 0);

      // A missing suit count reads as 1, which SettingUIManager turns into index 0 of its
      // suit-count boxes.
      _cardColorCount = PlayerPrefs.GetInt(CardColorCountKey, 1);
   }

   #endregion

   #region Statistics 

   public void UpdateFailed() {
      // Counts a loss for the currently selected suit count; with 2 suits the key is
      // CardColor_2_FailedCount.
      string keyPrefix = "CardColor_" + _cardColorCount.ToString() + "_";
      int failedCount = PlayerPrefs.GetInt(keyPrefix + "FailedCount", 0);
      PlayerPrefs.SetInt(keyPrefix + "FailedCount", failedCount + 1);
   }

   public int MaxTime(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "MaxTime", 0);
   }

   public int WinCount(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "WinCount", 0);
   }

   public int FailedCount(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "FailedCount", 0);
   }

   public int MinTime(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      // int.MaxValue comes back until a first win stores a real time; UpdateWinData compares
      // against the same default.
      return PlayerPrefs.GetInt(keyPrefix + "MinTime", int.MaxValue);
   }

   public int AveragerWinTime(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "AveragerWinTime", 0);
   }

   public int MinMove(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "MinMove", int.MaxValue);
   }
   public int MaxMove(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "MaxMove", 0);
   }
   public int MaxScore(int colorCount) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      return PlayerPrefs.GetInt(keyPrefix + "MaxScore", 0);
   }

   /// <summary>
   /// Records one win for colorCount. The running average and win count always change; each minimum
   /// or maximum changes only when the new value beats the stored one.
   /// </summary>
   public void UpdateWinData(int colorCount, int timeSec, int moveCount, int score) {
      string keyPrefix = "CardColor_" + colorCount.ToString() + "_";
      int maxTime = PlayerPrefs.GetInt(keyPrefix + "MaxTime", 0), 
                minTime = PlayerPrefs.GetInt(keyPrefix + "MinTime", int.MaxValue), 
                winCount = PlayerPrefs.GetInt(keyPrefix + "WinCount", 0), 
                lastAveragerWinTime = PlayerPrefs.GetInt(keyPrefix + "AveragerWinTime", 0), 
                minMove = PlayerPrefs.GetInt(keyPrefix + "MinMove", int.MaxValue), 
                maxMove = PlayerPrefs.GetInt(keyPrefix + "MaxMove", 0), 
                maxScore = PlayerPrefs.GetInt(keyPrefix + "MaxScore", 0);

      // A running mean over all wins, truncated to whole seconds. With an average of 100 over 2
      // wins and a new time of 51, (200 + 51) / 3 = 83.67 is stored as 83. With no earlier wins,
      // the average is just timeSec.
      int averagerWinTime = (int)((float)(lastAveragerWinTime * winCount + timeSec) / (winCount + 1));

      PlayerPrefs.SetInt(keyPrefix + "AveragerWinTime", averagerWinTime);
      PlayerPrefs.SetInt(keyPrefix + "WinCount", winCount + 1);

      // A first win with a time between 0 and int.MaxValue sets both MinTime and MaxTime, because
      // those start at int.MaxValue and 0.
      if (timeSec < minTime)
         PlayerPrefs.SetInt(keyPrefix + "MinTime", timeSec);

      if (timeSec > maxTime)
         PlayerPrefs.SetInt(keyPrefix + "MaxTime", timeSec);

      if (moveCount < minMove)
         PlayerPrefs.SetInt(keyPrefix + "MinMove", moveCount);

      if (moveCount > maxMove)
         PlayerPrefs.SetInt(keyPrefix + "MaxMove", moveCount);

      if (score > maxScore) 
         PlayerPrefs.SetInt(keyPrefix + "MaxScore", score);
   }

   #endregion

   #region Start 

   void Start() {
      // The saved sound flag takes effect at scene start even if no setter is called.
      SimpleAudioManager.ShareManager.SetCanPlay(_canSoundPlay);
   }

   #endregion

   #region Level Data API 

   public int FinishLevel() {
      return PlayerPrefs.GetInt(FinishLevelKey, 0);
   }

   /// <summary>
   /// The stored level advances only when level is exactly one past it. With 4 stored,
   /// FinishLevel(5) stores 5, while 7 or a replay of 3 leave it at 4.
   /// </summary>
   public void FinishLevel(int level) {
      int lastFinishLevel = FinishLevel();
      if (level - 1 == lastFinishLevel)
         PlayerPrefs.SetInt(FinishLevelKey, level);
   }

   public int NextLevel() {
      return FinishLevel() + 1;
   }

   #endregion 

   #region Settings Data API 

   public void Add(GameDataChangeDelegate d) {
      if (d == null) return;
      if (!_changeDelegates.Contains(d)) 
         _changeDelegates.Add(d);
   }

   public void Remove(GameDataChangeDelegate d) {
      if (d == null) return;
      if (_changeDelegates.Contains(d)) 
         _changeDelegates.Remove(d);
   }

   /// <summary>
   /// The setters share one order: field, then PlayerPrefs, then listeners, so a listener that
   /// reads the getter sees the new value. Listeners are called even when the value is unchanged.
   /// </summary>
   public void SetCanGravity(bool canGravity) {
      _canGravity = canGravity;
      PlayerPrefs.SetInt(GravityKey, _canGravity ? 1 : 0);
      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnCanGravityChanged(_canGravity);
      }
   }

   public void SetCanPlaySound(bool canPlay) {
      _canSoundPlay = canPlay;
      PlayerPrefs.SetInt(SoundKey, _canSoundPlay ? 1 : 0);
      
      // Sound reaches SimpleAudioManager before the listeners, so it takes effect with no listener
      // registered.
      SimpleAudioManager.ShareManager.SetCanPlay(_canSoundPlay);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnChangeSound(_canSoundPlay);
      }
   }

   public void SetCanPrompt(bool canPrompt) {
      _canPrompt = canPrompt;
      PlayerPrefs.SetInt(PromptKey, canPrompt ? 1 : 0);
      
      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnCanPromptChanged(_canPrompt);
      }
   }

   public void SetIsLimitReleaseCard(bool isLimitReleaseCard) {
      _isLimitReleaseCards = isLimitReleaseCard;
      PlayerPrefs.SetInt(LimitReleaseCardsKey, _isLimitReleaseCards ? 1 : 0);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnIsLimitReleaseCards(_isLimitReleaseCards);
      }
   }

   public void SetCardColorCount(int count) {
      // Values outside 0 to 4 are dropped with no save and no notification; 0 passes this check.
      if (count < 0 || count > 4) 
         return;
      
      _cardColorCount = count;
      PlayerPrefs.SetInt(CardColorCountKey, _cardColorCount);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnChangeCardColorCount(_cardColorCount);
      }
   }

   public void SetCardFrontType(int typeID) {
      // Type IDs are stored without a range check; SettingUIManager later uses them as array
      // indices.
      _cardFrontTypeID = typeID;
      PlayerPrefs.SetInt(CardFrontTypeKey, _cardFrontTypeID);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnChangeCardFront(_cardFrontTypeID);
      }
   }

   public void SetCardBackType(int typeID) {
      _cardBackTypeID = typeID;
      PlayerPrefs.SetInt(CardBackTypeKey, _cardBackTypeID);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnChangeCardBack(_cardBackTypeID);
      }
   }

   public void SetBackgroundType(int typeID) {
      _backgroundTypeID = typeID;
      PlayerPrefs.SetInt(BackgroundTypeKey, _backgroundTypeID);

      foreach (GameDataChangeDelegate d in _changeDelegates) {
         d.OnChangeBackground(_backgroundTypeID);
      }
   }

   public bool CanGravity() {
      return _canGravity;
   }

   public bool CanPrompt() {
      return _canPrompt;
   }

   public bool CanSoundPlay() {
      return _canSoundPlay;
   }

   public bool IsLimitReleaseCards() {
      return _isLimitReleaseCards;
   }

   public int CurrentBackgroundTypeID() {
      return _backgroundTypeID;
   }

   public int CurrentCardFrontTypeID() {
      return _cardFrontTypeID;
   }

   public int CurrentCardBackTypeID() {
      return _cardBackTypeID;
   }

   public int CardColorCount() {
      return _cardColorCount;
   }

   #endregion 

   #region Update 

   void Update() {
   }

   #endregion

}
