/*
 * Builds the Init and Game scenes in code. Register maps each scene name to its builder. Init
 * holds only an InitGame object. Game creates the data, audio and touch managers, the camera, a
 * top holder with four texts, ten columns, the stock and finish piles, a card prefab, the
 * background, the cards manager and a bottom area with two dialog prefabs, then wires their
 * references together. The helpers name and parent each object, so names such as PutBox0 or
 * Background1 are predictable for the rest of the example.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built in code as Unity would load them. Prefabs live under one inactive
/// holder, so only their clones take part. Cards and piles take their size from their scale: the art
/// is a blank unit square.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Player.Register("Init", BuildInit);
        Player.Register("Game", BuildGame);
    }

    static void BuildInit()
    {
        new GameObject("InitGame").AddComponent<InitGame>();
    }

    /// <summary>
    /// The position is set after parenting, so x and y are relative to the parent, or to the world
    /// when the parent is null.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static Text MakeText(string name, Transform parent, float x, float y)
    {
        return Make(name, parent, x, y).AddComponent<Text>();
    }

    static GameObject MakeSprite(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    static BoxCollider2D[] MakeBoxes(string name, Transform parent, int count)
    {
        BoxCollider2D[] boxes = new BoxCollider2D[count];
        // Names count from zero, so five boxes are PutBox0 to PutBox4.
        for (int i = 0; i < count; i++) boxes[i] = Make(name + i, parent).AddComponent<BoxCollider2D>();
        return boxes;
    }

    static CheckBox MakeCheckBox(string name, Transform parent)
    {
        GameObject box = Make(name, parent);
        // Each check box gets a child named Mark.
        Make("Mark", box.transform);
        return box.AddComponent<CheckBox>();
    }

    static CheckBox[] MakeCheckBoxes(string name, Transform parent, int count)
    {
        CheckBox[] boxes = new CheckBox[count];
        // Names count from one, matching the one-based numbers Host uses for these groups.
        for (int i = 0; i < count; i++) boxes[i] = MakeCheckBox(name + (i + 1), parent);
        return boxes;
    }

    static void BuildGame()
    {
        Transform prefabs = Make("Prefabs", null).transform;
        // The holder is inactive, so prefabs built under it stay inactive and only their clones
        // are active.
        prefabs.gameObject.SetActive(false);

        new GameObject("GameDataManager").AddComponent<GameDataManager>();
        GameObject audio = new GameObject("SimpleAudioManager");
        audio.AddComponent<AudioSource>();
        audio.AddComponent<SimpleAudioManager>();
        new GameObject("TouchEventManager").AddComponent<TouchEventManager>();

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        CameraManager cameraManager = cameraObject.AddComponent<CameraManager>();

        // The piles hang from the top holder, so CameraManager's layouts place them below the top edge.
        GameObject top = new GameObject("Top");
        top.AddComponent<TopGameObjectsMananger>();
        // The four texts sit 2 units apart at x -3, -1, 1 and 3, each 0.3 below the top holder.
        Text levelText = MakeText("LevelText", top.transform, -3f, -0.3f);
        Text scoreText = MakeText("ScoreText", top.transform, -1f, -0.3f);
        Text moveText = MakeText("MoveText", top.transform, 1f, -0.3f);
        Text timeText = MakeText("TimeText", top.transform, 3f, -0.3f);
        // Moves and time start with visible values. Level and score start empty.
        moveText.text = "0";
        timeText.text = "00 : 00";

        GameObject emptyHighlight = MakeSprite("EmptyHighlight", prefabs);
        GameObject cardsGroups = Make("CardsGroups", top.transform);
        CardsGroup[] columns = new CardsGroup[10];
        for (int i = 0; i < columns.Length; i++)
        {
            // Column i sits at x = -4.1175 + 0.915 i, so column 0 is at -4.1175 and column 9 at
            // 4.1175, centred on the holder. Each 0.8-wide collider leaves a gap of 0.115 to its
            // neighbour.
            GameObject column = Make("CardsGroup" + i, cardsGroups.transform, -4.1175f + 0.915f * i);
            column.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.1f);
            columns[i] = column.AddComponent<CardsGroup>();
            // All ten columns share one highlight prefab.
            columns[i].emptyHighLight = emptyHighlight;
        }

        RemainCardsGroup remainGroup = Make("RemainCardsGroup", top.transform).AddComponent<RemainCardsGroup>();
        // The stock has five put boxes. Host counts cards per box.
        remainGroup.putBoxes = MakeBoxes("PutBox", remainGroup.transform, 5);
        remainGroup.releaseCardsHighLight = MakeSprite("ReleaseHighlight", prefabs);
        FinishCardsGroup finishGroup = Make("FinishCardsGroup", top.transform).AddComponent<FinishCardsGroup>();
        // The finish pile has eight put boxes.
        finishGroup.putBoxes = MakeBoxes("PutBox", finishGroup.transform, 8);

        Transform createCardsPoint = new GameObject("CreateCardsPoint").transform;
        SpriteRenderer background = new GameObject("Background").AddComponent<SpriteRenderer>();
        // The background is scaled to 20 by 20 units.
        background.transform.localScale = new Vector3(20f, 20f, 1f);

        cameraManager.createCardsPoint = createCardsPoint;
        cameraManager.cardsGroups = cardsGroups;
        cameraManager.remainCardsGroup = remainGroup;
        cameraManager.finishCardsGroup = finishGroup;
        cameraManager.background = background;

        GameObject card = Make("Card", prefabs);
        card.AddComponent<SpriteRenderer>();
        Animator animator = card.AddComponent<Animator>();
        // Each flip clip fires a start event, a middle event that shows or hides the face, and an
        // end event.
        animator.SetEvents("CardRotateToFront", "_onRotateStart", "_onRotateShowMiddle", "_onRotateEnd");
        animator.SetEvents("CardRotateToBack", "_onRotateStart", "_onRotateHideMiddle", "_onRotateEnd");
        card.AddComponent<BoxCollider2D>();
        card.AddComponent<Card>();

        GameObject winText = new GameObject("WinText");
        // Win text starts inactive. Host reports it once it is active.
        winText.SetActive(false);

        // A card is 0.8 wide and 1.1 high: the manager's scale, which the cards take on.
        CardsManager cardsManager = new GameObject("CardsManager").AddComponent<CardsManager>();
        cardsManager.transform.localScale = new Vector3(0.8f, 1.1f, 1f);
        cardsManager.cardsGroups = columns;
        cardsManager.remainGroup = remainGroup;
        cardsManager.finishGroup = finishGroup;
        cardsManager.cardPrefab = card;
        cardsManager.showCardPrefab = MakeSprite("HintCard", prefabs);
        cardsManager.winText = winText;
        cardsManager.backgroundRenderer = background;
        cardsManager.levelText = levelText;
        cardsManager.scoreText = scoreText;
        cardsManager.moveText = moveText;
        cardsManager.timeText = timeText;
        cardsManager.createCardsPoint = createCardsPoint;

        GameObject bottom = new GameObject("Bottom");
        BoxCollider2D bottomArea = bottom.AddComponent<BoxCollider2D>();
        // The area is 9.15 wide, ten column spacings of 0.915. Its centre is raised 0.4 so the
        // 0.8-high box starts at the Bottom object's origin.
        bottomArea.size = new Vector2(9.15f, 0.8f);
        bottomArea.center = new Vector2(0f, 0.4f);
        BottomGameObjectsMananger bottomManager = bottom.AddComponent<BottomGameObjectsMananger>();
        // The bottom bar sits at the collider's centre.
        bottomManager.bottomBar = Make("BottomBar", bottom.transform, 0f, 0.4f);
        bottomManager.showHelpText = MakeText("ShowHelpText", bottom.transform, 0f, 1.2f);
        // Both dialogs are built under the inactive holder and are only prefabs here.
        bottomManager.SettingUIPrefab = BuildSettingDialog(prefabs);
        bottomManager.NewGameUIPrefab = BuildNewGameDialog(prefabs);
    }

    static GameObject BuildSettingDialog(Transform prefabs)
    {
        GameObject dialog = Make("SettingUI", prefabs);
        SettingUIManager manager = dialog.AddComponent<SettingUIManager>();
        Transform main = Make("SettingMainView", dialog.transform).transform;
        manager.SettingMainView = main.gameObject;
        manager.StatisticsView = Make("StatisticsView", dialog.transform);
        // Statistics and rule views start hidden, so a fresh settings dialog reports the main
        // view.
        manager.StatisticsView.SetActive(false);
        manager.RuleView = Make("RuleView", dialog.transform);
        manager.RuleView.SetActive(false);

        manager.promptCheckBox = MakeCheckBox("Prompt", main);
        manager.gravityCheckBox = MakeCheckBox("Gravity", main);
        manager.soundCheckBox = MakeCheckBox("Sound", main);
        manager.limitReleaseCardCheckBox = MakeCheckBox("LimitReleaseCard", main);
        manager.backgroundCheckBoxes = MakeCheckBoxes("Background", main, 3);
        manager.cardFrontCheckBoxes = MakeCheckBoxes("CardFront", main, 3);
        manager.cardBackCheckBoxes = MakeCheckBoxes("CardBack", main, 3);
        // The suit-count group has four boxes, while the other three groups have three each.
        manager.cardsCountCheckBoxes = MakeCheckBoxes("CardsCount", main, 4);
        return dialog;
    }

    static GameObject BuildNewGameDialog(Transform prefabs)
    {
        GameObject dialog = Make("NewGameUI", prefabs);
        NewGameUIManager manager = dialog.AddComponent<NewGameUIManager>();
        // The level input field is the only part of the new game dialog built here.
        manager.levelInput = Make("LevelInput", dialog.transform).AddComponent<InputField>();
        return dialog;
    }
}
