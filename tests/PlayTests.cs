/*
 * Plays the game end to end through the Game, Host, Player and Board helpers, as a user would.
 * Each test checks what a player would see: log output, card layout, the move and score counters,
 * and saved statistics. Most tests start from Game.Start, and the level-1 deal comes out the same
 * each time. The card positions the tests name, such as the 3 at the end of column 5, depend on
 * that fixed deal. Time-driven effects such as animations, the automatic hint and the next-level
 * deal are advanced with Player.Run. Game.Output captures the log text written while an action
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's jobs, played through the example's scenes as a user would.</summary>
public class PlayTests
{
    [Fact]
    public void StartInitialisesTheServicesAndLoadsGame()
    {
        // Clears saved state first, so Host.Start runs as on a first launch with no earlier
        // settings or progress.
        Game.ClearSaved();
        string output = Game.Output(() => Host.Start());

        Assert.Contains("[ads] init", output);
        Assert.Contains("[analytics] init", output);
        // Each of these platform calls only has to appear somewhere in the captured output; their
        // order is not checked.
        foreach (string call in new[] { "UnityPlayer.currentActivity", "runOnUiThread", "LogEx.setDebug(false)",
                     "ZYCrossPromotion.setCurrentContext", "setDefaultBannerAdId", "ZYCrossPromotion.init()",
                     "requestExitCP()", "requestNewPopWindow()" })
            Assert.Contains(call, output);
        // Once the services are started, the host is expected to have loaded the scene named Game.
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void DealLaysOutTheLevelTheSameWayEachTime()
    {
        string output = Game.Output(() => Game.Start());

        // There are ten columns: four of 6 cards and six of 5, so 54 cards are dealt. With the 50
        // in the stock that makes 104, the same 104 that reach the finish pile in a full win.
        Assert.Equal(new[] { 6, 6, 6, 6, 5, 5, 5, 5, 5, 5 }, Game.Manager.cardsGroups.Select(g => g.CardCount()));
        foreach (CardsGroup column in Game.Manager.cardsGroups)
        {
            // Only the end card of each column faces up, and it uses a front sprite under
            // Textures/m; the first card in the column stays face down.
            Assert.True(column.BottomCard().IsShowFront());
            Assert.StartsWith("Textures/m", Game.Sprite(column.BottomCard()));
            Assert.False(column.GetCard(0).IsShowFront());
        }
        // The stock is held as five batches of ten cards, one batch for each later deal.
        Assert.Equal(new[] { 10, 10, 10, 10, 10 }, Board.Batches.Select(b => b.childCount));
        Assert.Equal(0, Game.Manager.finishGroup.CardsCount());
        Assert.Equal("1", Game.Manager.levelText.text);
        // The score starts at 500 and moves at 0, and later tests measure their changes from these
        // values.
        Assert.Equal(500, Game.Score);
        Assert.Equal(0, Game.Moves);
        Assert.Contains("[sound] Audios/startaddcard", output);
        // The timer text has already moved off its zero reading, so the clock counts from the
        // deal.
        Assert.NotEqual("00 : 00", Game.Manager.timeText.text);

        // Records each card's rank and column name, restarts, and compares the lists, which shows
        // the deal is repeatable.
        List<string> first = Game.Cards().Select(c => c.point + " " + c.BelongGroup().name).ToList();
        Game.Restart();
        Assert.Equal(first, Game.Cards().Select(c => c.point + " " + c.BelongGroup().name).ToList());
    }

    [Fact]
    public void DraggedRunMovesOntoAColumnOneRankHigher()
    {
        Game.Start();
        // Level 1: column 5 ends in a 3, column 1 in a 4.
        Card three = Game.Column(5).BottomCard();
        Assert.Equal(CardPoint.Card_3, three.point);
        Card uncovered = Game.Column(5).GetCard(3);

        // Host.TapPoint gives the screen point of the column 1 end card, so the drop lands on
        // column 1.
        string output = Game.Output(() => Game.Drag(three, Host.TapPoint(Game.Column(1).BottomCard())));

        Assert.Same(three, Game.Column(1).BottomCard());
        // Taking the 3 off column 5 turns the card that was beneath it face up.
        Assert.True(uncovered.IsShowFront());
        Assert.Equal(1, Game.Moves);
        // Each move costs one point, so 500 becomes 499.
        Assert.Equal(499, Game.Score);
        Assert.Contains("[sound] Audios/holdcard", output);
        Assert.Contains("[sound] Audios/dropcard", output);
    }

    [Fact]
    public void RunDroppedElsewhereGlidesBack()
    {
        Game.Start();
        Card jack = Game.Column(4).BottomCard();
        Vector3 slot = jack.transform.localPosition;

        // The test expects no column to accept the jack at this point. The jack returns to the
        // exact local position it had, and neither counter changes.
        Game.Drag(jack, new Vector2(360, 400));

        Assert.Same(jack, Game.Column(4).BottomCard());
        Assert.True(jack.transform.localPosition == slot);
        Assert.Equal(0, Game.Moves);
        Assert.Equal(500, Game.Score);
    }

    [Fact]
    public void TappedCardGoesToTheColumnOneRankHigherAndAStuckCardStays()
    {
        Game.Start();
        Card jack = Game.Column(4).BottomCard();
        // Column 7 ends in a queen, which is the one-rank-higher target for the jack.
        Assert.Equal(CardPoint.Card_Q, Game.Column(7).BottomCard().point);

        Game.Tap(jack);
        Assert.Same(jack, Game.Column(7).BottomCard());
        Assert.Equal(1, Game.Moves);

        // The ace is expected to find no target in this deal, so it stays where it is and the move
        // count remains 1.
        Card ace = Game.Column(0).BottomCard();
        Game.Tap(ace);
        Assert.Same(ace, Game.Column(0).BottomCard());
        Assert.Equal(1, Game.Moves);
    }

    [Fact]
    public void StockDealsOneCardToEachColumnFiveTimes()
    {
        Game.Start();
        // Each stock tap adds one face-up card to every column, counts as one move, and leaves ten
        // fewer stock cards: 40, 30, 20, 10 and then 0 after the fifth tap.
        for (int deal = 1; deal <= 5; deal++)
        {
            int[] before = Game.Manager.cardsGroups.Select(g => g.CardCount()).ToArray();
            Board.TapStock();
            Assert.Equal(before.Select(n => n + 1), Game.Manager.cardsGroups.Select(g => g.CardCount()));
            Assert.All(Game.Manager.cardsGroups, g => Assert.True(g.BottomCard().IsShowFront()));
            Assert.Equal(deal, Game.Moves);
            Assert.Equal(50 - deal * 10, Board.StockCount);
        }
    }

    [Fact]
    public void ReleaseLimitRefusesTheStockWhileAColumnIsEmpty()
    {
        Game.Start();
        // With the release limit switched on, the stock must not deal while any column is empty.
        GameDataManager.ShareManager.SetIsLimitReleaseCard(true);
        // The five cards of column 9 go onto column 8, which leaves column 9 empty. Player.Run
        // then lets the moves settle.
        Game.Arrange(Game.Column(8), Enumerable.Range(0, 5).Select(i => Game.Column(9).GetCard(i)));
        Player.Run(1f);

        Board.TapStock();

        // The refused deal keeps all 50 stock cards and counts no move, but it shows the help text
        // and highlights the empty column.
        Assert.Equal(50, Board.StockCount);
        Assert.Equal(0, Game.Moves);
        Assert.Equal("Move cards to the empty cell", Board.HelpText);
        Assert.True(Host.Highlighted(Game.Column(9).transform));
    }

    [Fact]
    public void KingToAceRunGoesToTheFinishPile()
    {
        Game.Start();
        // The taken set stops a later KingToAce call from reusing the same cards; here it starts
        // empty.
        Game.Arrange(Game.Column(0), Game.KingToAce(CardKind.Spade, new HashSet<Card>()));

        string output = Game.Output(() => Player.Run(2f));

        // A complete 13-card run leaves by itself as one move and adds 100 points, so 500 - 1 +
        // 100 = 599.
        Assert.Equal(13, Game.Manager.finishGroup.CardsCount());
        Assert.Equal(1, Game.Moves);
        Assert.Equal(599, Game.Score);
        Assert.Contains("[sound] Audios/finish_a_group", output);
    }

    [Fact]
    public void UndoHidesTheTurnedCardAgain()
    {
        Game.Start();
        Card three = Game.Column(5).BottomCard();
        Card uncovered = Game.Column(5).GetCard(3);
        Game.Drag(three, Host.TapPoint(Game.Column(1).BottomCard()));

        // Undo is triggered by a host command, then time runs so the return animation can finish.
        string output = Game.Output(() => { Host.Execute("click undo"); Player.Run(1f); });

        Assert.Same(three, Game.Column(5).BottomCard());
        // Undo restores both the card's place and the face-down state of the card it had
        // uncovered, so column 5 is back to 5 cards.
        Assert.False(uncovered.IsShowFront());
        Assert.Equal(5, Game.Column(5).CardCount());
        Assert.Contains("[sound] Audios/undo", output);
    }

    [Fact]
    public void UndoPutsAStockDealBackFaceDown()
    {
        Game.Start();
        Board.TapStock();
        List<Card> dealt = Game.Manager.cardsGroups.Select(g => g.BottomCard()).ToList();

        Host.Execute("click undo");
        Player.Run(1f);

        // Undoing a deal puts the ten dealt cards back into a stock batch face down and restores
        // the dealt column counts.
        Assert.Equal(new[] { 10, 10, 10, 10, 10 }, Board.Batches.Select(b => b.childCount));
        Assert.All(dealt, c => Assert.False(c.IsShowFront()));
        Assert.Equal(new[] { 6, 6, 6, 6, 5, 5, 5, 5, 5, 5 }, Game.Manager.cardsGroups.Select(g => g.CardCount()));
    }

    [Fact]
    public void UndoOfAFinishMoveAlsoUndoesTheMoveThatCompletedTheRun()
    {
        Game.Start();
        HashSet<Card> taken = new HashSet<Card>();
        List<Card> run = Game.KingToAce(CardKind.Spade, taken);
        Card ace = run[12];
        // Column 0 holds king down to 2 and column 1 holds the ace alone, so tapping the ace
        // completes the run.
        Game.Arrange(Game.Column(0), run.Take(12));
        Game.Arrange(Game.Column(1), new[] { ace });
        Player.Run(1f);

        Game.Tap(ace);
        Player.Run(1f);
        Assert.Equal(13, Game.Manager.finishGroup.CardsCount());
        // The score traces as 500, minus 1 for the ace move, minus 1 for the finish move, plus 100
        // for the run, giving 598.
        Assert.Equal(598, Game.Score);

        Host.Execute("click undo");
        Player.Run(2f);

        Assert.Equal(0, Game.Manager.finishGroup.CardsCount());
        Assert.Same(ace, Game.Column(1).BottomCard());
        Assert.Same(run[11], Game.Column(0).BottomCard());
        // One undo reverses both the finish and the ace move. The undo counts as a third move, and
        // with the 100 points removed the score is 500 - 3 = 497.
        Assert.Equal(3, Game.Moves);
        Assert.Equal(497, Game.Score);
    }

    [Fact]
    public void UndoWithNothingToUndoChangesNothing()
    {
        Game.Start();
        List<Card> ends = Game.Manager.cardsGroups.Select(g => g.BottomCard()).ToList();

        // Undo with an empty history leaves the column ends, moves and score exactly as dealt.
        Host.Execute("click undo");

        Assert.Equal(ends, Game.Manager.cardsGroups.Select(g => g.BottomCard()));
        Assert.Equal(0, Game.Moves);
        Assert.Equal(500, Game.Score);
    }

    [Fact]
    public void HintMovesGhostCardsFromAMovableCardToItsTarget()
    {
        Game.Start();
        // Board.Ghosts lists the sprite paths of the hint's moving copies, so a single entry means
        // the hint moves one card.
        Host.Execute("click hint");

        // Level 1: the jack in column 4 can go on the queen in column 7.
        Assert.Equal(new List<string> { "Textures/m11s" }, Board.Ghosts());
    }

    [Fact]
    public void HintComesByItselfTwentySecondsAfterTheLastAction()
    {
        Game.Start();
        Board.TapStock();

        // The idle timer restarts at the stock tap: no hint shows after 18 seconds, but one shows
        // by 20.
        Player.Run(18f);
        Assert.Empty(Board.Ghosts());
        Player.Run(2f);
        Assert.NotEmpty(Board.Ghosts());
    }

    [Fact]
    public void WinRecordsStatisticsAndDealsTheNextLevel()
    {
        Game.Start();
        HashSet<Card> taken = new HashSet<Card>();
        // Eight spade runs, one per column, fill the finish pile with 8 × 13 = 104 cards. The
        // shared taken set keeps any card from being used twice.
        for (int i = 0; i < 8; i++) Game.Arrange(Game.Column(i), Game.KingToAce(CardKind.Spade, taken));

        string output = Game.Output(() => Player.Run(2f));

        Assert.Equal(104, Game.Manager.finishGroup.CardsCount());
        Assert.True(Game.Manager.winText.activeSelf);
        Assert.Contains("[sound] Audios/victory", output);
        int moves = Game.Moves, score = Game.Score;
        GameDataManager data = GameDataManager.ShareManager;
        // After a single win, the minimum, maximum and average times agree. MinMove is expected to
        // be 8, while MaxMove and MaxScore hold the values read at the win.
        Assert.Equal(1, data.WinCount(1));
        Assert.Equal(data.MinTime(1), data.MaxTime(1));
        Assert.Equal(data.MaxTime(1), data.AveragerWinTime(1));
        Assert.Equal(8, data.MinMove(1));
        Assert.Equal(moves, data.MaxMove(1));
        Assert.Equal(score, data.MaxScore(1));

        // Eight seconds later the next level is dealt: level 1 counts as finished, the level text
        // shows 2 and the stock is full again.
        Player.Run(8f);
        Assert.Equal(1, GameDataManager.ShareManager.FinishLevel());
        Assert.Equal("2", Game.Manager.levelText.text);
        Assert.Equal(50, Board.StockCount);

        // A restart stays on level 2 and keeps the recorded win.
        Game.Restart();
        Assert.Equal("2", Game.Manager.levelText.text);
        Assert.Equal(1, GameDataManager.ShareManager.WinCount(1));
    }

    [Fact]
    public void BottomBarSlidesAwayAndBackAndHelpTextClears()
    {
        Game.Start();
        BottomGameObjectsMananger bottom = BottomGameObjectsMananger.ShareManager;
        // A point 0.2 units above the bottom manager, converted to screen coordinates, is tapped
        // to toggle the bar.
        Vector2 area = Host.ScreenPoint(bottom.transform.position + new Vector3(0f, 0.2f, 0f));

        Host.Tap(area.x, area.y);
        Player.Run(1f);
        // The bar slides from its shown y of 0.4 down to -1.2 and back again, compared to three
        // decimal places.
        Assert.Equal(-1.2f, bottom.bottomBar.transform.localPosition.y, 3);
        Host.Tap(area.x, area.y);
        Player.Run(1f);
        Assert.Equal(0.4f, bottom.bottomBar.transform.localPosition.y, 3);

        bottom.ShowHelpText("Click to release new cards.");
        Player.Run(1.4f);
        Assert.Equal("Click to release new cards.", Board.HelpText);
        // The help text stays for at least 1.4 seconds and is cleared by 1.6.
        Player.Run(0.2f);
        Assert.Equal(string.Empty, Board.HelpText);
    }
}
