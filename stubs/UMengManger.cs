// Stand-in for the analytics wrapper the game calls: nothing is sent, Init only says it ran.
using UnityEngine;

public class UMengManger
{
    public static readonly UMengManger inter = new UMengManger();

    public void Init()
    {
        Debug.Log("[analytics] init");
    }
}
