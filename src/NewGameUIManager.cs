using UnityEngine;
using UnityEngine.UI;

public class NewGameUIManager : MonoBehaviour {

   public InputField levelInput;

   #region Manager 

   static NewGameUIManager _manager = null;

   public static NewGameUIManager ShareManager {
      get {
         return _manager;
      }
   }

   void Awake() {
      _manager = this;
   }

   #endregion

   #region UI Event Function 

   /// <summary>
   /// Keeps the level field within 1 to 1,000,000 by trimming the last digit or resetting to 1;
   /// int.Parse throws on text that is not a number.
   /// </summary>
   public void OnLevelInput(InputField levelInput) {
      if (levelInput.text.Length < 1)
         return;

      int level = int.Parse(levelInput.text);
      if (level > 1000000)
         levelInput.text = levelInput.text.Substring(0, levelInput.text.Length - 1);
      else if (level <= 0)
         levelInput.text = "1";
   }

   #endregion

   #region Start 

   /// <summary>
   /// The game is paused while the dialog is open; OnDestroy resumes it if the cards manager still
   /// exists.
   /// </summary>
   void Start() {
      CardsManager.ShareManager.Pause();

      levelInput.text = Random.Range(1, 100000).ToString();
   }

   public void Close() {
      Destroy(this.gameObject);
   }

   void OnDestroy() {
      _manager = null;
      if (CardsManager.ShareManager != null)
         CardsManager.ShareManager.Resume();
   }

   #endregion 

   #region Operation 

   /// <summary>
   /// Leaving for a new game counts the current game as a loss at the current suit count before the
   /// scene reloads. An empty field starts level 1, the field's lowest.
   /// </summary>
   public void GoToNewGame(InputField levelInput) {
      int level;
      if (!int.TryParse(levelInput.text, out level))
         level = 1;
      GameDataManager.ShareManager.UpdateFailed();
      CardsManager.NextGameInit(true, level);
      Application.LoadLevel("Game");
   }

   #endregion

   
}
