/*
 * Drives the game through Host commands ("click", "type", "key", "rotate") after Game.Start, then
 * checks the dialogs' ShareManager singletons, the bar's texts, the saved counters and the layout.
 * A paused game is detected by the time text staying unchanged across Player.Run. CardsTakeTouch
 * probes whether taps reach the board; it moves a card when they do, so each test calls it only
 * where that change no longer matters.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The bottom bar's dialogs, the settings, the back key and rotation.</summary>
public class DialogTests
{
    /// <summary>
    /// Taps the bottom card of the column at index 4 and reports whether another card now ends that
    /// column, meaning the tap moved it. Game.Tap also runs one second of frames.
    /// </summary>
    static bool CardsTakeTouch()
    {
        Card jack = Game.Column(4).BottomCard();
        Game.Tap(jack);
        return Game.Column(4).BottomCard() != jack;
    }

    [Fact]
    public void NewGameDialogPausesAndDealsTheLevelInItsField()
    {
        Game.Start();
        Host.Execute("click newgame");
        InputField field = NewGameUIManager.ShareManager.levelInput;
        // int.Parse throws if the field does not hold a plain number, so this also checks the
        // offered text's form.
        int offered = int.Parse(field.text);
        Assert.InRange(offered, 1, 99999);
        // The clock text staying the same over two seconds of frames is the sign that the game is
        // paused while the dialog is open.
        string time = Game.Manager.timeText.text;
        Player.Run(2f);
        Assert.Equal(time, Game.Manager.timeText.text);
        Assert.False(CardsTakeTouch());

        Host.Execute("type 1234");
        Host.Execute("click ok");
        // Three seconds let the dialog close and the new deal finish before ShareManager and the
        // level text are checked.
        Player.Run(3f);

        Assert.Null(NewGameUIManager.ShareManager);
        Assert.Equal("1234", Game.Manager.levelText.text);
        // Abandoning the game in progress for a new one is recorded as one failure under
        // FailedCount(1).
        Assert.Equal(1, GameDataManager.ShareManager.FailedCount(1));
    }

    [Fact]
    public void LevelFieldIsKeptWithinItsBounds()
    {
        Game.Start();
        Host.Execute("click newgame");
        InputField field = NewGameUIManager.ShareManager.levelInput;

        // The field's rules, traced: empty stays empty, the seven digits "1234567" are cut to
        // "123456", and both "0" and "-5" become "1".
        Host.Execute("type");
        Assert.Equal(string.Empty, field.text);
        Host.Execute("type 1234567");
        Assert.Equal("123456", field.text);
        Host.Execute("type 0");
        Assert.Equal("1", field.text);
        Host.Execute("type -5");
        Assert.Equal("1", field.text);

        // OK on an empty field still deals, and the level shown is 1.
        Host.Execute("type");
        Host.Execute("click ok");
        Player.Run(3f);
        Assert.Null(NewGameUIManager.ShareManager);
        Assert.Equal("1", Game.Manager.levelText.text);
        Assert.Equal(1, GameDataManager.ShareManager.FailedCount(1));
    }

    [Fact]
    public void ClosedDialogResumesTheGameHalfASecondLater()
    {
        Game.Start();
        Host.Execute("click newgame");
        // Close is called directly rather than through the button, so only the dialog's own delay
        // is measured.
        NewGameUIManager.ShareManager.Close();
        Player.Run(0.3f);
        Assert.Null(NewGameUIManager.ShareManager);
        // After 0.3 s the dialog is gone but taps are still ignored; after 0.6 s in all they work,
        // so the resume falls between the two.
        Assert.False(CardsTakeTouch());

        Player.Run(0.3f);
        Assert.True(CardsTakeTouch());
    }

    [Fact]
    public void BarButtonsDoNothingWhileADialogIsOpen()
    {
        Game.Start();
        // One stock deal before the dialog opens gives undo something to revert. The stock still
        // holding 40 cards and no failure being recorded show that undo and restart did nothing.
        Board.TapStock();
        Host.Execute("click newgame");

        foreach (string button in new[] { "undo", "hint", "settings", "restart" }) Host.Execute("click " + button);
        Player.Run(2f);

        Assert.Null(SettingUIManager.ShareManager);
        Assert.Equal(40, Board.StockCount);
        Assert.Empty(Board.Ghosts());
        Assert.Equal(0, GameDataManager.ShareManager.FailedCount(1));
    }

    [Fact]
    public void RestartRecordsAFailureAndDealsTheSameCards()
    {
        Game.Start();
        // The bottom card's point in each column is recorded before a move, so the restart can be
        // compared card by card.
        var dealt = Game.Manager.cardsGroups.Select(g => g.BottomCard().point).ToList();
        Board.TapStock();

        Host.Execute("click restart");
        Player.Run(3f);

        Assert.Equal(1, GameDataManager.ShareManager.FailedCount(1));
        Assert.Equal(0, Game.Moves);
        Assert.Equal(dealt, Game.Manager.cardsGroups.Select(g => g.BottomCard().point));
    }

    [Fact]
    public void SettingsDialogShowsTheSavedStatesAndAppliesEachChange()
    {
        Game.Start();
        Host.Execute("click settings");
        SettingUIManager settings = SettingUIManager.ShareManager;
        // Defaults for a new user: prompt, gravity and sound are on, limit is off, and the first
        // box of each choice group is selected.
        Assert.True(settings.promptCheckBox.IsSelect() && settings.gravityCheckBox.IsSelect() && settings.soundCheckBox.IsSelect());
        Assert.False(settings.limitReleaseCardCheckBox.IsSelect());
        foreach (CheckBox[] group in new[] { settings.backgroundCheckBoxes, settings.cardFrontCheckBoxes, settings.cardBackCheckBoxes, settings.cardsCountCheckBoxes })
            Assert.Equal(new[] { 0 }, Enumerable.Range(0, group.Length).Where(i => group[i].IsSelect()));
        string time = Game.Manager.timeText.text;
        Player.Run(2f);
        Assert.Equal(time, Game.Manager.timeText.text);

        Host.Execute("click background 2");
        Host.Execute("click front 3");
        Host.Execute("click cardback 2");
        // "click background 2" shows the sprite "Textures/bg2". Together with the saved
        // BackgroundTypeID of 1 checked at the end, this shows that the clicked number is
        // one-based and the stored id is zero-based.
        Assert.Equal("Textures/bg2", Game.Manager.backgroundRenderer.sprite.name);
        Assert.All(Game.Cards().Where(c => c.IsShowFront()), c => Assert.StartsWith("Textures/mc", Game.Sprite(c)));
        Assert.All(Game.Cards().Where(c => !c.IsShowFront()), c => Assert.Equal("Textures/card_back_type_2", Game.Sprite(c)));

        Host.Execute("click sound");
        // With sound off, an undo prints no "[sound]" line.
        Assert.DoesNotContain("[sound]", Game.Output(() => Host.Execute("click undo")));
        Host.Execute("click limit");
        Assert.True(GameDataManager.ShareManager.IsLimitReleaseCards());

        // The suit count takes effect only at the next deal, which is why a restart comes before
        // counting distinct kinds among the live cards.
        Host.Execute("click suits 2");
        Host.Execute("click close");
        Player.Run(1f);
        Assert.Null(SettingUIManager.ShareManager);
        Assert.True(CardsTakeTouch());

        Host.Execute("click restart");
        Player.Run(3f);
        Assert.Equal(2, Game.Cards().Select(c => c.kind).Distinct().Count());
        Assert.Equal(1, PlayerPrefs.GetInt("BackgroundTypeID"));
    }

    [Fact]
    public void PromptOffStopsTheAutomaticHints()
    {
        Game.Start();
        Host.Execute("click settings");
        Host.Execute("click prompt");
        Host.Execute("click close");
        Board.TapStock();

        // Even after 25 seconds without a move, no hint ghost cards appear once the prompt is off.
        Player.Run(25f);

        Assert.Empty(Board.Ghosts());
    }

    [Fact]
    public void ChoosingTheChosenBoxKeepsItOnAndOneBoxStaysChosen()
    {
        Game.Start();
        Host.Execute("click settings");
        CheckBox[] suits = SettingUIManager.ShareManager.cardsCountCheckBoxes;

        // Clicking the already chosen first box keeps it chosen; choosing the fourth clears the
        // first, so exactly one box stays selected.
        Host.Execute("click suits 1");
        Assert.Equal(new[] { true, false, false, false }, suits.Select(b => b.IsSelect()));
        Host.Execute("click suits 4");
        Assert.Equal(new[] { false, false, false, true }, suits.Select(b => b.IsSelect()));
        Assert.Equal(4, GameDataManager.ShareManager.CardColorCount());
    }

    [Fact]
    public void StatisticsAndRulesViewsReturnToTheMainOne()
    {
        Game.Start();
        Host.Execute("click settings");
        SettingUIManager settings = SettingUIManager.ShareManager;

        // Each sub view replaces the main view, and "click main" brings the main view back before
        // the next one is opened.
        Host.Execute("click statistics");
        Assert.True(settings.StatisticsView.activeSelf);
        Assert.False(settings.SettingMainView.activeSelf);
        Host.Execute("click main");
        Host.Execute("click rules");
        Assert.True(settings.RuleView.activeSelf);
        Assert.False(settings.StatisticsView.activeSelf);
        Host.Execute("click main");
        Assert.True(settings.SettingMainView.activeSelf);
        Assert.False(settings.RuleView.activeSelf);
    }

    [Fact]
    public void BackKeyClosesSettingsThenNewGameThenAsksTheCrossPromotion()
    {
        Game.Start();
        Host.Execute("click settings");
        // Escape closes the open dialog first. Only with no dialog left does it go to the
        // cross-promotion, whose back call is printed before its exit prompt.
        Host.Execute("key Escape");
        Assert.Null(SettingUIManager.ShareManager);

        Host.Execute("click newgame");
        Host.Execute("key Escape");
        Assert.Null(NewGameUIManager.ShareManager);

        string output = Game.Output(() => Host.Execute("key Escape"));
        int pressed = output.IndexOf("ZYCrossPromotion.onBackPressed()");
        Assert.True(pressed >= 0);
        Assert.True(output.IndexOf("ZYCrossPromotion.showExitCP()") > pressed);
    }

    [Fact]
    public void TurningTheDeviceLaysTheGameOutForLandscapeAndBack()
    {
        Game.Start();
        Host.Execute("rotate landscape");

        // In landscape, the camera shows 7.5 world units of height, the bottom bar is scaled to
        // 0.7, and the stock moves to (5.25, -6.06). Turning back to portrait restores a 9.15-unit
        // width and a scale of 1.
        Assert.Equal(7.5f, Camera.main.orthographicSize * 2f, 3);
        Assert.Equal(0.7f, BottomGameObjectsMananger.ShareManager.transform.localScale.x, 3);
        Assert.Equal(new Vector3(5.25f, -6.06f, 0f), Game.Manager.remainGroup.transform.localPosition);

        Host.Execute("rotate portrait");
        Assert.Equal(9.15f, CameraManager.ShareManager.WidthInWorld(), 2);
        Assert.Equal(1f, BottomGameObjectsMananger.ShareManager.transform.localScale.x, 3);
        Assert.Equal(new Vector3(0.47f, -1.37f, 0f), Game.Manager.remainGroup.transform.localPosition);
    }

    [Fact]
    public void GravityOffLocksTheScreenAndLeavesTheLayout()
    {
        Game.Start();
        Host.Execute("click settings");
        Host.Execute("click gravity");
        Host.Execute("click close");
        float size = Camera.main.orthographicSize;

        Host.Execute("rotate landscape");

        // With gravity off, turning the device leaves the orientation at Portrait, and the camera
        // size and bar scale stay unchanged.
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(size, Camera.main.orthographicSize);
        Assert.Equal(1f, BottomGameObjectsMananger.ShareManager.transform.localScale.x, 3);
    }
}
