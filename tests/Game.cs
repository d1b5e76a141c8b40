using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scenes as a user would, and arranges cards with the game's own calls.</summary>
static class Game
{
    /// <summary>Starts the program as a new user would: nothing saved, Init loads Game, the deal ends.</summary>
    public static CardsManager Start()
    {
        ClearSaved();
        return Restart();
    }

    /// <summary>Starts the program again, with what it saved.</summary>
    public static CardsManager Restart()
    {
        Host.Start();
        Player.Run(3f);
        return CardsManager.ShareManager;
    }

    public static void ClearSaved()
    {
        File.Delete("playerprefs.txt");
        PlayerPrefs.DeleteAll();
    }

    public static CardsManager Manager { get { return CardsManager.ShareManager; } }
    public static CardsGroup Column(int i) { return Manager.cardsGroups[i]; }
    public static int Moves { get { return int.Parse(Manager.moveText.text); } }
    public static int Score { get { return int.Parse(Manager.scoreText.text); } }

    public static List<Card> Cards()
    {
        return Player.Objects.Select(o => o.GetComponent<Card>()).Where(c => c != null && c.gameObject.activeInHierarchy).ToList();
    }

    public static string Sprite(Card card) { return card.GetComponent<SpriteRenderer>().sprite.name; }

    public static void Tap(Card card)
    {
        Vector2 p = Host.TapPoint(card);
        Host.Tap(p.x, p.y);
        Player.Run(1f);
    }

    public static void Drag(Card card, Vector2 to)
    {
        Vector2 from = Host.TapPoint(card);
        Host.Drag(from.x, from.y, to.x, to.y);
        Player.Run(1f);
    }

    /// <summary>Puts the cards, in order, face up at the end of the column.</summary>
    public static void Arrange(CardsGroup column, IEnumerable<Card> cards)
    {
        foreach (Card card in cards.ToList())
        {
            column.AddCards(new List<Card> { card });
            card.ShowFront();
        }
    }

    /// <summary>A King-to-Ace run of one suit from cards not yet taken.</summary>
    public static List<Card> KingToAce(CardKind kind, HashSet<Card> taken)
    {
        List<Card> run = new List<Card>();
        for (int point = 12; point >= 0; point--)
        {
            Card card = Cards().First(c => c.kind == kind && Card.CardPointToIndex(c.point) == point && !taken.Contains(c));
            taken.Add(card);
            run.Add(card);
        }
        return run;
    }

    /// <summary>What the action prints, while it still goes to the console.</summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); }
        finally { Console.SetOut(console); }
        return captured.ToString();
    }
}

static class Board
{
    public static Transform[] Batches { get { return Game.Manager.remainGroup.putBoxes.Select(b => b.transform).ToArray(); } }
    public static int StockCount { get { return Batches.Sum(b => b.childCount); } }

    public static void TapStock()
    {
        Transform batch = Batches.Last(b => b.childCount > 0);
        Vector2 p = Host.ScreenPoint(batch.GetChild(batch.childCount - 1).position);
        Host.Tap(p.x, p.y);
        Player.Run(1f);
    }

    public static string HelpText { get { return BottomGameObjectsMananger.ShareManager.showHelpText.text; } }

    /// <summary>The sprites of the hint's ghost cards on the screen.</summary>
    public static List<string> Ghosts()
    {
        return Host.HintCards().SelectMany(hint => hint.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name)).ToList();
    }

    /// <summary>
    /// Ends each of the first columns with a card of an odd rank (A, 3 ... K) taken from the columns
    /// and turns every other column card face down, so no card can move onto another.
    /// </summary>
    public static void LeaveNoMoves(int columns)
    {
        List<Card> ends = Game.Cards().Where(c => c.BelongGroup() is CardsGroup && Card.CardPointToIndex(c.point) % 2 == 0).Take(columns).ToList();
        for (int i = 0; i < columns; i++) Game.Arrange(Game.Column(i), new[] { ends[i] });
        Player.Run(1f);
        foreach (CardsGroup column in Game.Manager.cardsGroups)
            for (int j = 0; j < column.CardCount() - 1; j++)
                if (column.GetCard(j).IsShowFront()) column.GetCard(j).ShowBack();
    }
}
