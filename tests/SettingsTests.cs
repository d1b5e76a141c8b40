/*
 * Checks that settings survive restarting the Data scene through PlayerPrefs and its
 * playerprefs.txt file, and that a cleared save gives the defaults. StartDataScene registers and
 * starts a scene holding only GameDataManager and SimpleAudioManager, with an AudioSource on the
 * audio object.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static void StartDataScene()
    {
        Player.Register("Data", () =>
        {
            new GameObject("GameDataManager").AddComponent<GameDataManager>();
            GameObject audio = new GameObject("SimpleAudioManager");
            audio.AddComponent<AudioSource>();
            audio.AddComponent<SimpleAudioManager>();
        });
        Player.Start("Data");
    }

    [Fact]
    public void SettingsOutliveTheProgramThroughPlayerPrefsFile()
    {
        Game.ClearSaved();
        StartDataScene();
        GameDataManager.ShareManager.SetCanGravity(false);
        GameDataManager.ShareManager.SetCanPlaySound(false);
        GameDataManager.ShareManager.SetCardColorCount(2);

        // The second start builds a fresh manager, so the values can only come back from the saved
        // preferences.
        StartDataScene();

        Assert.False(GameDataManager.ShareManager.CanGravity());
        Assert.False(GameDataManager.ShareManager.CanSoundPlay());
        Assert.Equal(2, GameDataManager.ShareManager.CardColorCount());
        // The file stores each entry as key=value text.
        Assert.Contains("CardColorCount=2", System.IO.File.ReadAllText("playerprefs.txt"));
    }

    [Fact]
    public void NothingSavedGivesTheDefaults()
    {
        Game.ClearSaved();
        StartDataScene();

        // With nothing saved, gravity, prompt and sound are on, the release limit is off, all
        // style ids are 0 and the suit count is 1.
        GameDataManager data = GameDataManager.ShareManager;
        Assert.True(data.CanGravity());
        Assert.True(data.CanPrompt());
        Assert.True(data.CanSoundPlay());
        Assert.False(data.IsLimitReleaseCards());
        Assert.Equal(0, data.CurrentBackgroundTypeID());
        Assert.Equal(0, data.CurrentCardFrontTypeID());
        Assert.Equal(0, data.CurrentCardBackTypeID());
        Assert.Equal(1, data.CardColorCount());
    }
}
