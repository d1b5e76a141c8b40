/*
 * Drives the bottom toolbar. It anchors itself to the camera's bottom middle, slides the bottom
 * bar down or back up on each touch end it receives, and shows help text briefly. It also forwards
 * the undo, hint, new game, settings and restart actions, but refuses them while a settings or
 * new-game overlay manager exists. The static _manager is valid from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BottomGameObjectsMananger : MonoBehaviour, TouchDelegate
{
    /// <summary>
    /// Null until Awake runs and again after OnDestroy, so callers must check it before use.
    /// </summary>
    public static BottomGameObjectsMananger ShareManager
    {
        get { return _manager; }
    }

    private static BottomGameObjectsMananger _manager = null;

    public GameObject SettingUIPrefab, NewGameUIPrefab;
    public GameObject bottomBar;
    public Text showHelpText;
    private BoxCollider2D _touchBound2D;
    private Vector3 _bottomBarStartLocalPos;
    private IEnumerator _showHelpTextCoroutine;
    private IEnumerator _bottomBarMoveCoroutine;
    /// <summary>
    /// True while the bar sits at its recorded start position; OnTouchEnd flips it on every call.
    /// </summary>
    private bool _isBottomBarShow = true;

    void Awake()
    {
        _manager = this;
        _showHelpTextCoroutine = null;
        _bottomBarMoveCoroutine = null;
        _touchBound2D = GetComponent<BoxCollider2D>();
        // Captured once, before any slide, so every target is computed from the original position
        // rather than from wherever an interrupted slide left the bar.
        _bottomBarStartLocalPos = bottomBar.transform.localPosition;
    }

    void Start()
    {
        UpdateToBottom();
        TouchEventManager.ShareManager.AddTouchDelegate(0, 0, this);
        TouchEventManager.ShareManager.Touchable(0);
    }

    public void ShowHelpText(string text)
    {
        // The running coroutine has to be stopped: if it were left alive, it would blank the new
        // message before the new message's own 1.5 seconds are up.
        if (_showHelpTextCoroutine != null)
        {
            StopCoroutine(_showHelpTextCoroutine);
            _showHelpTextCoroutine = null;
            showHelpText.text = string.Empty;
        }

        _showHelpTextCoroutine = _showHelpText(text);
        StartCoroutine(_showHelpTextCoroutine);
    }

    private IEnumerator _showHelpText(string text)
    {
        showHelpText.text = text;
        yield return new WaitForSeconds(1.5f);
        showHelpText.text = string.Empty;
    }

    /// <summary>
    /// if return false, the touch will can be delegate by cards node, 
    /// so if not the case (regarding true, moveHorizonCard or moveWithCards)
    /// then need to return false if touchPoint overlap with this objects
    /// </summary>
    public bool OnTouchBegin(Vector2 touchPoint)
    {
        return _touchBound2D.OverlapPoint(touchPoint);
    }

    public void OnTouchMove(Vector2 touchPoint)
    {
    }

    public void OnTouchEnd(Vector2 touchPoint)
    {
        // Example: while the bar is shown, the target is the start position moved down 1.6 units;
        // on the next touch the target is the start position itself, so the bar toggles between
        // two fixed spots.
        Vector3 targetPos = _bottomBarStartLocalPos;
        if (_isBottomBarShow)
        {
            targetPos -= new Vector3(0, 1.6f, 0);
        }
        _isBottomBarShow = !_isBottomBarShow;

        // The new slide starts from the bar's current position, so reversing mid-slide carries on
        // smoothly. At 6 units per second, the full 1.6 unit trip takes about 0.27 seconds.
        if (_bottomBarMoveCoroutine != null)
        {
            StopCoroutine(_bottomBarMoveCoroutine);
            _bottomBarMoveCoroutine = null;
        }

        _bottomBarMoveCoroutine = _bottomBarMove(targetPos, 6);
        StartCoroutine(_bottomBarMoveCoroutine);
    }

    private IEnumerator _bottomBarMove(Vector3 toLocalPos, float speed)
    {
        // MoveTowards never overshoots, so the exact equality test below is eventually met; the
        // loop also ends if the component is disabled.
        while (enabled)
        {
            bottomBar.transform.localPosition = Vector3.MoveTowards(bottomBar.transform.localPosition, toLocalPos, Time.deltaTime * speed);
            if (bottomBar.transform.localPosition == toLocalPos)
            {
                break;
            }
            yield return null;
        }

        _bottomBarMoveCoroutine = null;
    }

    void OnDestroy()
    {
        _manager = null;
    }

    public void UpdateToBottom()
    {
        Vector2 bottomMiddlePos = CameraManager.ShareManager.BottomMiddlePosition();

        transform.position = new Vector3(bottomMiddlePos.x, bottomMiddlePos.y, 0);
    }

    public void StepBack()
    {
        // The sound plays even when an open overlay blocks the undo.
        PlaySound("undo");

        if (!_isShowUI())
        {
            return;
        }

        CardsManager.ShareManager.StepBack();
    }

    private bool _isShowUI()
    {
        // Returns true only when neither overlay exists, and that is what lets the toolbar actions
        // run.
        if (SettingUIManager.ShareManager != null || NewGameUIManager.ShareManager != null)
        {
            return false;
        }

        return true;
    }

    public void Prompt()
    {
        if (!_isShowUI())
        {
            return;
        }
        CardsManager.ShareManager.RestartHelpPrompt(0);
    }


    public void ShowNewGameUI()
    {
        if (!_isShowUI())
        {
            return;
        }
        Instantiate(NewGameUIPrefab, Vector3.zero, Quaternion.identity);
    }

    public void ShowSettingUI()
    {
        if (!_isShowUI())
        {
            return;
        }
        Instantiate(SettingUIPrefab, Vector3.zero, Quaternion.identity);
    }

    public void RestartGame()
    {
        if (!_isShowUI())
        {
            return;
        }
        // Sets up the next game at the current level and records a failure before the scene reload
        // discards this scene's objects.
        CardsManager.NextGameInit(false, CardsManager.ShareManager.Level());
        GameDataManager.ShareManager.UpdateFailed();
        Application.LoadLevel("Game");
    }

    public void PlaySound(string name)
    {
        // For example, PlaySound("undo") plays "Audios/undo".
        SimpleAudioManager.ShareManager.PlayOneShot("Audios/" + name);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass cp = new AndroidJavaClass("com.veldalio.crosspromotion.ZYCrossPromotion");

            // Back closes the settings overlay first, then the new-game overlay. Only when neither
            // is open is the press passed to the Java class on the Android UI thread, where a true
            // result from onBackPressed ends handling; otherwise showExitCP is called.
            if (SettingUIManager.ShareManager != null)
            {
                SettingUIManager.ShareManager.Close();
            }
            else if (NewGameUIManager.ShareManager != null)
            {
                NewGameUIManager.ShareManager.Close();
            }
            else
            {
                jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    if (cp.CallStatic<bool>("onBackPressed"))
                        return;
                    cp.CallStatic("showExitCP");
                }));
            }
        }
    }
}
