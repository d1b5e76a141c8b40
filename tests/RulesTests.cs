/*
 * Checks the single rules the play tests rest on. These cover what forms an ordered run, which run
 * can move, what a column accepts, how a tapped card picks a target, how touches reach delegates,
 * and the order of the hint's fallbacks. StartWithSuits saves a suit count and restarts so that
 * both spades and hearts are dealt. Find then takes a distinct card of a given suit and rank,
 * recording it in a shared set so later calls skip it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the game's jobs rest on.</summary>
public class RulesTests
{
    static CardsManager StartWithSuits(int suits)
    {
        Game.ClearSaved();
        // The suit count is written after clearing and before Game.Restart, so the new deal uses
        // it.
        PlayerPrefs.SetInt("CardColorCount", suits);
        return Game.Restart();
    }

    static Card Find(CardKind kind, CardPoint point, HashSet<Card> taken)
    {
        // First throws if no untaken card matches, so each test depends on the two-suit deal
        // containing the cards it asks for.
        Card card = Game.Cards().First(c => c.kind == kind && c.point == point && !taken.Contains(c));
        taken.Add(card);
        return card;
    }

    [Fact]
    public void OrderedRunsAreOneRankApartAndTheMovableRunIsFaceUpAndOneSuit()
    {
        StartWithSuits(2);
        HashSet<Card> taken = new HashSet<Card>();
        Card sevenSpade = Find(CardKind.Spade, CardPoint.Card_7, taken);
        Card sixHeart = Find(CardKind.Heart, CardPoint.Card_6, taken);
        Card fiveHeart = Find(CardKind.Heart, CardPoint.Card_5, taken);
        Card fourHeart = Find(CardKind.Heart, CardPoint.Card_4, taken);

        // Order means each next card is exactly one rank lower, whatever its suit. The spade 7 may
        // lead the heart 6 and 5, but a gap (7, 5) or a rising pair (5, 6) fails.
        Assert.True(Card.IsOrderCards(new List<Card> { sevenSpade, sixHeart, fiveHeart }));
        Assert.False(Card.IsOrderCards(new List<Card> { sevenSpade, fiveHeart }));
        Assert.False(Card.IsOrderCards(new List<Card> { fiveHeart, sixHeart }));

        Game.Arrange(Game.Column(0), new[] { sevenSpade, sixHeart, fiveHeart, fourHeart });
        Player.Run(1f);
        // The movable run taken from the column end also keeps to one suit, so the spade 7 is left
        // out.
        Assert.Equal(new[] { sixHeart, fiveHeart, fourHeart }, Game.Column(0).MaxOrderCards());

        // Turning the 6 face down cuts the movable run to its face-up part.
        sixHeart.ShowBack();
        Assert.Equal(new[] { fiveHeart, fourHeart }, Game.Column(0).MaxOrderCards());

        // Only the movable run can be held: touching the seven moves nothing.
        Game.Tap(sevenSpade);
        Assert.Equal(0, Game.Moves);
    }

    [Fact]
    public void AColumnTakesAnyCardWhenEmptyElseOneRankBelowItsFaceUpEnd()
    {
        StartWithSuits(2);
        HashSet<Card> taken = new HashSet<Card>();
        Card eightSpade = Find(CardKind.Spade, CardPoint.Card_8, taken);
        Card sevenHeart = Find(CardKind.Heart, CardPoint.Card_7, taken);
        Card sixHeart = Find(CardKind.Heart, CardPoint.Card_6, taken);
        Game.Arrange(Game.Column(0), new[] { eightSpade });
        Player.Run(1f);

        // Only a 7 fits under a face-up 8; once the 8 is turned face down, even the 7 is refused.
        Assert.True(Game.Column(0).isCardCanAdd(sevenHeart));
        Assert.False(Game.Column(0).isCardCanAdd(sixHeart));
        eightSpade.ShowBack();
        Assert.False(Game.Column(0).isCardCanAdd(sevenHeart));

        Game.Arrange(Game.Column(8), Enumerable.Range(0, 5).Select(i => Game.Column(9).GetCard(i)));
        Player.Run(1f);
        // The emptied column 9 accepts any card, even a 6.
        Assert.True(Game.Column(9).isCardCanAdd(sixHeart));
    }

    [Fact]
    public void ATappedCardPrefersTheColumnOfItsOwnSuit()
    {
        StartWithSuits(2);
        HashSet<Card> taken = new HashSet<Card>();
        // Columns 0 and 1 both end in a 5, one a heart and one a spade.
        Game.Arrange(Game.Column(0), new[] { Find(CardKind.Heart, CardPoint.Card_5, taken) });
        Game.Arrange(Game.Column(1), new[] { Find(CardKind.Spade, CardPoint.Card_5, taken) });
        Card fourSpade = Find(CardKind.Spade, CardPoint.Card_4, taken);
        Game.Arrange(Game.Column(2), new[] { fourSpade });
        Player.Run(1f);

        Game.Tap(fourSpade);

        // With two equal-rank targets, the spade 4 goes onto the spade 5.
        Assert.Same(fourSpade, Game.Column(1).BottomCard());
    }

    /// <summary>
    /// Recorder logs every touch callback and always accepts the begin, so it receives the rest of
    /// that touch.
    /// </summary>
    class Recorder : TouchDelegate
    {
        public List<string> calls = new List<string>();
        public bool OnTouchBegin(Vector2 touchPoint) { calls.Add("begin"); return true; }
        public void OnTouchMove(Vector2 touchPoint) { calls.Add("move"); }
        public void OnTouchEnd(Vector2 touchPoint) { calls.Add("end"); }
    }

    [Fact]
    public void TouchGoesToTheDelegateDrawnOnTopOfAnOpenLayer()
    {
        Game.Start();
        TouchEventManager touch = TouchEventManager.ShareManager;
        Recorder low = new Recorder(), high = new Recorder(), closed = new Recorder();
        // Of the two delegates added with 0, the one given 160 gets the tap over the one given
        // 150, and the delegate added with 5 gets nothing.
        touch.AddTouchDelegate(0, 150, low);
        touch.AddTouchDelegate(0, 160, high);
        touch.AddTouchDelegate(5, 500, closed);

        Host.Tap(360, 400);
        Assert.Equal(new[] { "begin", "end" }, high.calls);
        Assert.Empty(low.calls);
        Assert.Empty(closed.calls);

        // After the reset with 170, low receives the next tap.
        touch.ResetTouchDelegate(0, 170, low);
        Host.Tap(360, 400);
        Assert.Equal(new[] { "begin", "end" }, low.calls);
        Assert.Empty(closed.calls);
    }

    [Fact]
    public void ATouchRefusedWhileUntouchableButOneTakenGoesOn()
    {
        Game.Start();
        TouchEventManager touch = TouchEventManager.ShareManager;
        Recorder recorder = new Recorder();
        touch.AddTouchDelegate(0, 150, recorder);

        // A touch that began before SetTouchAble(false) still gets its move and end. A new tap
        // afterwards adds no calls, so the count stays at 3.
        Player.Press(360, 400);
        touch.SetTouchAble(false);
        Player.Move(360, 450);
        Player.Release(360, 450);
        Assert.Equal(new[] { "begin", "move", "end" }, recorder.calls);

        Host.Tap(360, 400);
        Assert.Equal(3, recorder.calls.Count);
    }

    [Fact]
    public void HintFallsBackToTheEmptyColumnThenTheStockThenNoMove()
    {
        Game.Start();
        // The hint falls back in order: with column 9 empty it highlights that column; after
        // LeaveNoMoves(10) it highlights the stock; and once all five deals are used it only shows
        // the no-move message.
        Game.Arrange(Game.Column(8), Enumerable.Range(0, 5).Select(i => Game.Column(9).GetCard(i)));
        Board.LeaveNoMoves(9);
        Host.Execute("click hint");
        Assert.Equal("Move cards to the empty cell", Board.HelpText);
        Assert.True(Host.Highlighted(Game.Column(9).transform));
        Assert.Empty(Board.Ghosts());

        Board.LeaveNoMoves(10);
        Host.Execute("click hint");
        Assert.Equal("Click to release new cards.", Board.HelpText);
        Assert.True(Host.Highlighted(Game.Manager.remainGroup.transform));

        for (int i = 0; i < 5; i++) Board.TapStock();
        Board.LeaveNoMoves(10);
        Host.Execute("click hint");
        Assert.Equal("You have not an available moving.", Board.HelpText);
    }
}
