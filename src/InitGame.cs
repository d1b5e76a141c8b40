/*
 * Runs at startup. It calls Init on ADManger.inter and UMengManger.inter, then, on Android only,
 * queues Java calls on the UI thread that set the context and default banner id before init and
 * the two request calls. It then loads the Game scene, so the queued Java work may finish after
 * that load begins.
 */
using UnityEngine;

public class InitGame : MonoBehaviour {

    void Awake()
    {
        ADManger.inter.Init();
        UMengManger.inter.Init();

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass logEx = new AndroidJavaClass("com.veldalio.crosspromotion.LogEx");
            jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                   {
                       logEx.CallStatic("setDebug", false);
                       AndroidJavaClass zy = new AndroidJavaClass("com.veldalio.crosspromotion.ZYCrossPromotion");
                       zy.CallStatic("setCurrentContext", jo);
                       zy.CallStatic("setDefaultBannerAdId", ADManger.getAdmobBannerId);
                       zy.CallStatic("init");
                       zy.CallStatic("requestExitCP");
                       zy.CallStatic("requestNewPopWindow");
                   }));
        }         
        
        Application.LoadLevel("Game");
    }
}
