// Stand-in for the ad wrapper the game calls: no ad service is reached, Init only says it ran.
using UnityEngine;

public class ADManger
{
    public static readonly ADManger inter = new ADManger();

    /// <summary>A placeholder, not a real banner id.</summary>
    public static string getAdmobBannerId
    {
        get { return "banner-id-placeholder"; }
    }

    public void Init()
    {
        Debug.Log("[ads] init");
    }
}
