/*
 * Drives the game from typed commands and prints its state as text. Start loads Init and lets half
 * a second of frames run. Execute splits a line into words and sends the first word to a pointer
 * gesture, a key release, a rotation, a wait, a dialog button or a text entry. It then always runs
 * another half second, so each effect has settled before the next command. Show reads the cards
 * manager, piles, bottom bar, hints and open dialogs, and gives tap points in whole screen pixels
 * through Camera.main, so the printed numbers can be typed back into tap and drag. A null
 * ShareManager means that dialog or scene is not present.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: loads Init, runs one typed command at a time, each followed by half a second of
/// frames, and prints the screen as text. Points are screen pixels, origin bottom left.
/// </summary>
public static class Host
{
    public static void Start()
    {
        // The scenes are registered before Player.Start, which loads Init by name.
        Scenes.Register();
        Player.Start("Init");
        Player.Run(0.5f);
    }

    public static void Execute(string line)
    {
        // RemoveEmptyEntries collapses repeated spaces, so "tap  10  20" still yields the three
        // words "tap", "10" and "20".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line returns before the half-second run at the end, so no time passes for it.
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "show": Console.Write(Show()); break;
                // A missing argument reads past the end of words and lands in the
                // IndexOutOfRangeException branch below.
                case "tap": Tap(Number(words[1]), Number(words[2])); break;
                case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                // Enum.Parse ignores case here, so "escape" and "Escape" both match; an unknown
                // name throws ArgumentException.
                case "key": Player.ReleaseKey(Enum.Parse<KeyCode>(words[1], true)); break;
                // Any word other than "landscape" turns the screen to portrait.
                case "rotate": Player.Turn(words[1] == "landscape" ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait); break;
                case "wait": Player.Run(Number(words[1])); break;
                // The optional third word is a one-based choice within a group of check boxes.
                // Without it 0 is passed.
                case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0); break;
                // The raw line is used so the text may hold spaces. Trim makes the line start with
                // "type", Substring(4) drops those four letters, and the second Trim drops the
                // gap: "  type  12 " becomes "12".
                case "type": Type(line.Trim().Substring(4).Trim()); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("bad command: " + line);
        }
        // Runs after every command, including bad and unknown ones.
        Player.Run(0.5f);
    }

    /// <summary>
    /// Parses with the invariant culture, so "12.5" reads the same whatever the machine's locale
    /// is.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    public static void Tap(float x, float y)
    {
        // Press and release at one point with no move between, which makes a click rather than a
        // drag.
        Player.Press(x, y);
        Player.Release(x, y);
    }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Player.Press(x1, y1);
        // Ten evenly spaced moves, with the last one exactly on the end point. For "drag 0 0 100
        // 50" the pointer visits (10,5), (20,10) and so on up to (100,50) before release.
        for (int i = 1; i <= 10; i++) Player.Move(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f);
        Player.Release(x2, y2);
    }

    /// <summary>Each button calls what the scene's button calls.</summary>
    static void Click(string name, int number)
    {
        BottomGameObjectsMananger bottom = BottomGameObjectsMananger.ShareManager;
        SettingUIManager settings = SettingUIManager.ShareManager;
        NewGameUIManager newGame = NewGameUIManager.ShareManager;
        switch (name)
        {
            // Bottom bar buttons are handled whatever dialog is open.
            case "undo": bottom.StepBack(); return;
            case "hint": bottom.Prompt(); return;
            case "newgame": bottom.ShowNewGameUI(); return;
            case "settings": bottom.ShowSettingUI(); return;
            case "restart": bottom.RestartGame(); return;
        }
        // "close" reaches the new game dialog only when no settings dialog is open. Otherwise it
        // falls through to settings.Close below.
        if (name == "close" && settings == null && newGame != null) { newGame.Close(); return; }
        // Confirms with the level field itself, so the new game starts from whatever text the
        // field holds.
        if (name == "ok" && newGame != null) { newGame.GoToNewGame(newGame.levelInput); return; }
        if (settings == null) { Console.WriteLine("no dialog for: " + name); return; }
        switch (name)
        {
            case "prompt": settings.promptCheckBox.OnClick(); break;
            case "gravity": settings.gravityCheckBox.OnClick(); break;
            case "sound": settings.soundCheckBox.OnClick(); break;
            case "limit": settings.limitReleaseCardCheckBox.OnClick(); break;
            // The one-based number picks the box: "click background 2" clicks
            // backgroundCheckBoxes[1].
            case "background": settings.backgroundCheckBoxes[number - 1].OnClick(); break;
            case "front": settings.cardFrontCheckBoxes[number - 1].OnClick(); break;
            case "cardback": settings.cardBackCheckBoxes[number - 1].OnClick(); break;
            case "suits": settings.cardsCountCheckBoxes[number - 1].OnClick(); break;
            case "statistics": settings.ShowStatisticsView(); break;
            case "rules": settings.ShowRuleView(); break;
            case "main":
                // "main" leaves whichever sub-view is open, checking the statistics view first.
                if (settings.StatisticsView.activeSelf) settings.CloseStatisticsView();
                else settings.CloseRuleView();
                break;
            case "close": settings.Close(); break;
            default: Console.WriteLine("unknown button: " + name); break;
        }
    }

    /// <summary>As the level field's value-changed event does.</summary>
    static void Type(string text)
    {
        NewGameUIManager newGame = NewGameUIManager.ShareManager;
        if (newGame == null) { Console.WriteLine("no new game dialog"); return; }
        // The text is stored before the handler runs, so the handler reads the new value from the
        // field.
        newGame.levelInput.text = text;
        newGame.OnLevelInput(newGame.levelInput);
    }

    public static string Show()
    {
        CardsManager game = CardsManager.ShareManager;
        // Without a cards manager, the report is just this line.
        if (game == null) return "no game\n";
        StringBuilder s = new StringBuilder();
        s.AppendFormat("level {0}  score {1}  moves {2}  time {3}\n", game.levelText.text, game.scoreText.text, game.moveText.text, game.timeText.text);
        // The card back's art comes from the first active face-down card among all objects, and
        // prints "-" when no such card exists.
        Card back = Player.Objects.Select(o => o.GetComponent<Card>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy && !c.IsShowFront());
        s.AppendFormat("screen {0} x {1}  background {2}  card back {3}\n", Screen.width, Screen.height,
            Name(game.backgroundRenderer.sprite), back == null ? "-" : Name(back.GetComponent<SpriteRenderer>().sprite));
        for (int i = 0; i < game.cardsGroups.Length; i++)
        {
            CardsGroup column = game.cardsGroups[i];
            s.Append("column " + i + ":");
            // An empty column reports its collider's centre on screen, as the drop point for a
            // drag.
            if (column.CardCount() == 0)
                s.Append(" empty, drop at " + Point(column.transform.TransformPoint(column.GetComponent<BoxCollider2D>().center)));
            for (int j = 0; j < column.CardCount(); j++)
            {
                Card card = column.GetCard(j);
                // Face-down cards print as ## without a position.
                if (!card.IsShowFront()) { s.Append(" ##"); continue; }
                Vector3 p = TapPoint(card);
                s.Append(" " + Name(card.GetComponent<SpriteRenderer>().sprite) + "@(" + p.x + "," + p.y + ")");
            }
            if (Highlighted(column.transform)) s.Append("  highlighted");
            s.Append('\n');
        }
        // Each stock batch is one put box, and its child count is the number of cards in it, for
        // example "stock: 10 10 10 0 0".
        Transform[] batches = game.remainGroup.putBoxes.Select(b => b.transform).ToArray();
        s.Append("stock: " + string.Join(" ", batches.Select(b => b.childCount)));
        Transform last = batches.LastOrDefault(b => b.childCount > 0);
        // The tap point is the last child of the last non-empty box.
        if (last != null) s.Append("  tap " + Point(last.GetChild(last.childCount - 1).position));
        s.Append(Highlighted(game.remainGroup.transform) ? "  highlighted\n" : "\n");
        s.Append("finish: " + game.finishGroup.CardsCount() + "\n");
        BottomGameObjectsMananger bottom = BottomGameObjectsMananger.ShareManager;
        // The tap point sits 0.2 above the Bottom object's origin. Scenes centres that object's
        // 0.8-high collider 0.4 up, so the point falls inside its lower half.
        s.Append("bottom bar at " + Point(bottom.bottomBar.transform.position) + ", its area tap " + Point(bottom.transform.position + new Vector3(0f, 0.2f, 0f)) + "\n");
        string help = bottom.showHelpText.text;
        // Help is printed only when its text is not empty.
        if (help != string.Empty) s.Append("help: " + help + "\n");
        foreach (GameObject hint in HintCards())
            s.Append("hint: " + string.Join(" ", hint.GetComponentsInChildren<SpriteRenderer>().Select(r => Name(r.sprite))) +
                     " at " + Point(hint.transform.position) + "\n");
        if (game.winText.activeSelf) s.Append("win text shown\n");
        ShowDialogs(s);
        return s.ToString();
    }

    /// <summary>The hint's ghost runs on the screen: the cards manager's children that are not cards.</summary>
    public static GameObject[] HintCards()
    {
        Transform manager = CardsManager.ShareManager.transform;
        // Only direct children are examined, and inactive ones are skipped.
        return Enumerable.Range(0, manager.childCount).Select(i => manager.GetChild(i).gameObject)
            .Where(o => o.activeInHierarchy && o.GetComponent<Card>() == null).ToArray();
    }

    /// <summary>A highlight is a child that is neither a card nor a put box.</summary>
    public static bool Highlighted(Transform pile)
    {
        for (int i = 0; i < pile.childCount; i++)
        {
            GameObject child = pile.GetChild(i).gameObject;
            // Put boxes are told apart by their BoxCollider2D, and cards by their Card component.
            // The first active match ends the search.
            if (child.activeInHierarchy && child.GetComponent<Card>() == null && child.GetComponent<BoxCollider2D>() == null) return true;
        }
        return false;
    }

    static void ShowDialogs(StringBuilder s)
    {
        SettingUIManager settings = SettingUIManager.ShareManager;
        if (settings != null)
        {
            // If both sub-views were active, statistics would be reported.
            string view = settings.StatisticsView.activeSelf ? "statistics" : settings.RuleView.activeSelf ? "rules" : "main";
            s.AppendFormat("settings dialog, {0} view: prompt {1}, gravity {2}, sound {3}, limit {4}, background {5}, front {6}, cardback {7}, suits {8}\n",
                view, OnOff(settings.promptCheckBox), OnOff(settings.gravityCheckBox), OnOff(settings.soundCheckBox),
                OnOff(settings.limitReleaseCardCheckBox), Chosen(settings.backgroundCheckBoxes), Chosen(settings.cardFrontCheckBoxes),
                Chosen(settings.cardBackCheckBoxes), Chosen(settings.cardsCountCheckBoxes));
            if (view == "statistics")
            {
                GameDataManager data = GameDataManager.ShareManager;
                // Statistics are read for the currently chosen suit count only.
                int n = data.CardColorCount();
                // Shortest time and fewest moves print "-" until there is at least one win.
                bool won = data.WinCount(n) > 0;
                s.AppendFormat("statistics, {0} suit(s): wins {1}, failed {2}, shortest {3}, longest {4}, average {5}, fewest moves {6}, most moves {7}, best score {8}\n",
                    n, data.WinCount(n), data.FailedCount(n), won ? data.MinTime(n).ToString() : "-", data.MaxTime(n),
                    data.AveragerWinTime(n), won ? data.MinMove(n).ToString() : "-", data.MaxMove(n), data.MaxScore(n));
            }
        }
        NewGameUIManager newGame = NewGameUIManager.ShareManager;
        if (newGame != null) s.Append("new game dialog: level " + newGame.levelInput.text + "\n");
    }

    static string OnOff(CheckBox box) { return box.IsSelect() ? "on" : "off"; }

    static string Chosen(CheckBox[] boxes)
    {
        // Lists the selected boxes by one-based index joined with "+": the first and third
        // selected gives "1+3".
        string chosen = string.Join("+", Enumerable.Range(0, boxes.Length).Where(i => boxes[i].IsSelect()).Select(i => (i + 1).ToString()));
        return chosen == string.Empty ? "none" : chosen;
    }

    /// <summary>
    /// Prints "-" for a null object, and strips "Textures/" from asset names.
    /// </summary>
    static string Name(UnityEngine.Object o) { return o == null ? "-" : o.name.Replace("Textures/", ""); }

    /// <summary>A screen point where a tap reaches the card: the strip the next card leaves uncovered.</summary>
    public static Vector2 TapPoint(Card card)
    {
        Vector3 p = card.Position();
        CardsGroup column = card.BelongGroup() as CardsGroup;
        Card next = column == null ? null : column.GetCard(column.FindIndex(card) + 1);
        // If cards are positioned by their centres, this is the midpoint between the two top
        // edges. For example, y 1, next y 0.7 and height 1.1 give 1.4, which lies between 1.25 and
        // 1.55. A card outside a CardsGroup, or with no following card, keeps its own position.
        if (next != null) p.y = (p.y + next.Position().y + card.GetComponent<SpriteRenderer>().bounds.size.y) / 2f;
        return ScreenPoint(p);
    }

    public static Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        // Rounded to whole pixels so the printed values can be typed back. Math.Round rounds
        // halves to even, so 2.5 becomes 2.
        return new Vector2((float)Math.Round(p.x), (float)Math.Round(p.y));
    }

    static string Point(Vector3 world)
    {
        Vector2 p = ScreenPoint(world);
        return "(" + p.x + "," + p.y + ")";
    }
}
