using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as a new user would: nothing saved, Init loads Game, the deal ends.</summary>
static class Game
{
    public static CardsManager Start()
    {
        ClearSaved();
        Host.Start();
        Player.Run(3f);
        return CardsManager.ShareManager;
    }

    public static void ClearSaved()
    {
        System.IO.File.Delete("playerprefs.txt");
        PlayerPrefs.DeleteAll();
    }
}
