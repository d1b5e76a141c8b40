/*
 * Runs one round of a two-deck solitaire table: it deals the shuffled cards into the tableau
 * groups and a reserve, reacts to pick-up, drop and release callbacks from those groups, records
 * each move for undo, and keeps score, move count and the clock on screen. Awake takes a level
 * handed over through NextGameInit, or asks GameDataManager for one. Start wires itself into the
 * groups, and the _start coroutine deals before play opens. While any card is animating, touch
 * stays locked. When the last one lands, RemoveMotionCard checks for a win, runs a pending second
 * undo or sweeps complete suits to the finish pile. A restartable coroutine shows hints after 20
 * seconds without player action when prompts are on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;




public class CardsManager : MonoBehaviour, CardsGroupDelegate, GameDataChangeDelegate, RemainCardsGroupDelegate
{
    public CardsGroup[] cardsGroups;
    public RemainCardsGroup remainGroup;
    public FinishCardsGroup finishGroup;
    public GameObject cardPrefab;
    public GameObject showCardPrefab;
    public GameObject winText;

    public SpriteRenderer backgroundRenderer;

    public Text levelText;
    public Text scoreText;
    public Text moveText;
    public Text timeText;

    /// <summary>
    /// Hand-off values written by NextGameInit before the scene loads; Awake copies them into the
    /// instance and resets them, so they apply to one game only.
    /// </summary>
    private static bool _s_isRandomGame = false;
	private static bool _s_hasInit = false;
    private bool _isRandomGame;
    private int _level = 1;
    /// <summary>
    /// Starting score. Each move counted through _updateMoveCount costs one point, and each
    /// completed suit adds 100.
    /// </summary>
    private int _score = 500;
    private int _moveCount;
    /// <summary>
    /// Elapsed play seconds, advanced by _timeRun only while the game is started and not paused.
    /// </summary>
    private int _timeSec;




    public Transform createCardsPoint;
    /// <summary>
    /// Singleton reference, set in Awake, cleared in OnDestroy and read through ShareManager.
    /// </summary>
    private static CardsManager _manager;
    /// <summary>
    /// Every card of the deal in shuffled order; filled by _start and used for the win check and
    /// for sprite swaps.
    /// </summary>
    private Card[] _allCards;
    /// <summary>
    /// Cards currently animating. While this list is non-empty, touch stays disabled and StepBack
    /// refuses to run.
    /// </summary>
    private List<Card> _motionCards = new List<Card>();
    /// <summary>
    /// Undo stack of MoveInfo records, newest last; StepBack pops from the end.
    /// </summary>
    private List<MoveInfo> _moveSteps = new List<MoveInfo>();
    /// <summary>
    /// Root objects of the hint ghost cards now on screen, kept so a stopped or restarted hint can
    /// hide them.
    /// </summary>
    private List<GameObject> _showHelpObject = new List<GameObject>();
    /// <summary>
    /// Set when an undo pulls a finished suit back out, so that the move which completed that suit
    /// is also undone once the cards stop moving.
    /// </summary>
    private bool _hasNextStepBack;
    /// <summary>
    /// Handle of the running _showHelp coroutine, kept so it can be stopped; null when no hint is
    /// pending.
    /// </summary>
    private IEnumerator _showHelpCoroutine;

    /// <summary>
    /// Position of the top held card when the hold began, compared on release to tell a tap from a
    /// drag.
    /// </summary>
    private Vector2 _holdCardsBeginPoint;

    private int _cardFrontType;
    private int _cardBackType;

    private bool _isGameStart;
    private bool _isGameEnd;
    private bool _isGamePause;


    private static int _s_level = 1;

    /// <summary>
    /// Number of distinct suits to deal, read from the settings; used to build the deck and
    /// reported with the win statistics.
    /// </summary>
    private int _cardColorCount = 1;

    #region 

    /// <summary>
    /// Current instance, or null once it has been destroyed.
    /// </summary>
    public static CardsManager ShareManager
    {
        get
        {
            return _manager;
        }
    }

    /// <summary>
    /// Stores the setup for the next scene load, which the next Awake consumes; _gameFinish calls
    /// this before reloading the scene.
    /// </summary>
    public static void NextGameInit(bool isRandomGame, int level)
    {
        _s_isRandomGame = isRandomGame;
        _s_level = level;
		_s_hasInit = true;
    }
    #endregion

    #region private function

    private void _updateLevel(int level)
    {
        _level = level;
        levelText.text = _level.ToString();
    }
    private void _updateScore(int score)
    {
        _score = score;
        scoreText.text = _score.ToString();
    }
    private void _updateMoveCount(int moveCount)
    {
        _moveCount = moveCount;
        moveText.text = _moveCount.ToString();
        // Each counted move, undos included, costs one point. The score can drop below zero here
        // and is reset to zero only in StepBack.
        _updateScore(_score - 1);
    }
    /// <summary>
    /// The value shown is minutes and seconds. For example, 125 seconds shows as "02 : 05". Past 99
    /// minutes the first field grows to three digits.
    /// </summary>
    private void _updateTime(int timeSec)
    {
        _timeSec = timeSec;
        int minutes = _timeSec / 60;
        int seconds = _timeSec % 60;

        string minutesText = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
        string secondsText = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();

        timeText.text = minutesText + " : " + secondsText;
    }
    #endregion

    #region unity function
    private void Awake()
    {
        _manager = this;
        _isGameStart = false;
        _isGameEnd = false;

        _isRandomGame = _s_isRandomGame;
        _level = _s_level;



        // Without a hand-off from NextGameInit, the level comes from saved progress instead.
        if (!_s_hasInit)
        {
            _level = GameDataManager.ShareManager.NextLevel();
        }

        // Clear the hand-off so a later load that skips NextGameInit falls back to
        // GameDataManager.
        _s_isRandomGame = false;
        _s_level = 0;
		_s_hasInit = false;
    }

    /// <summary>
    /// Runs after Awake: applies the saved card and background styles, makes this manager the
    /// delegate of every tableau group and the reserve, shows level and score, then starts the
    /// deal.
    /// </summary>
    void Start()
    {
        _cardBackType = GameDataManager.ShareManager.CurrentCardBackTypeID();
        _cardFrontType = GameDataManager.ShareManager.CurrentCardFrontTypeID();
        _cardColorCount = GameDataManager.ShareManager.CardColorCount();


        backgroundRenderer.sprite = GetBackGround(GameDataManager.ShareManager.CurrentBackgroundTypeID());



        foreach (CardsGroup group in cardsGroups)
        {
            group.Set(this);
        }

        remainGroup.Set(this);


        _updateLevel(_level);
        _updateScore(_score);
        StartCoroutine(_start());

        GameDataManager.ShareManager.Add(this);
    }

    public int Level()
    {
        return _level;
    }

    /// <summary>
    /// Deals the game as a timed animation. The short waits let each card's move be seen before the
    /// next one starts.
    /// </summary>
    private IEnumerator _start()
    {
        yield return new WaitForSeconds(0.1f);
        TouchEventManager.ShareManager.Touchable (TouchAbleType.RemainGroup);

        // Two decks in suit order. The deal below reads indices 0 through 103, so the list must
        // hold at least 104 entries.
        List<CardType> cardTypes = GetOrder_A_To_K_Cards(_cardColorCount);
        // The shuffle is seeded by the level, so replaying a level gives the same deal.
        cardTypes = _toRandomOrder(cardTypes);

        Sprite back = GetCardBackSprite(_cardBackType);
        _allCards = new Card[cardTypes.Count];
        for (int i = 0; i < cardTypes.Count; i++)
        {
            CardType cardType = cardTypes[i];
            Sprite front = GetCardFrontSprite(_cardFrontType, cardType.kind, cardType.point);

            GameObject newCard = Instantiate(cardPrefab, createCardsPoint.position, Quaternion.identity) as GameObject;
            Card card = newCard.GetComponent<Card>();
            card.Init(cardType.kind, cardType.point, front, back);
            card.Set(-i);

            _allCards[i] = card;

            //order and little move
            card.transform.parent = this.transform;
            card.transform.localScale = Vector3.one;
            // Each card sits 0.0015 units below the previous one, so the undealt pile reads as a
            // stack; card 100 ends 0.15 below card 0.
            card.transform.position += new Vector3(0, -0.0015f * i, 0);
        }
        yield return new WaitForSeconds(0.2f);

        int addCount = 0;
        // The first 54 cards go round-robin into the tableau. With ten groups, groups 0 to 3 get
        // six cards and groups 4 to 9 get five.
        for (int i = 0; i < 54; i++)
        {
            Card card = _allCards[i];
            card.Set(i);
            List<Card> cards = new List<Card>();
            cards.Add(card);
			cardsGroups[i % cardsGroups.Length].AddCards(cards);
            addCount++;
            // The sound plays on every fifth card, not on every card.
            if (addCount % 5 == 0)
            {
                PlaySound("startaddcard");
            }
            yield return new WaitForSeconds(0.01f);
        }

        // The remaining 50 cards, indices 54 to 103, go to the reserve in five batches of ten, one
        // batch per release.
        for (int i = 0; i < 5; i++)
        {
            List<Card> cards = new List<Card>();
            for (int j = 0; j < 10; j++)
            {
                Card card = _allCards[54 + i * 10 + j];
                card.Set(54 + i * 10 + j);
                cards.Add(card);
            }
            remainGroup.Add(cards);
            addCount++;
            yield return new WaitForSeconds(0.01f);
        }
        yield return new WaitForSeconds(0.35f);


        PlaySound("holdcard");
        // Only each group's last card is turned face up; the rest stay face down.
        for (int i = 0; i < cardsGroups.Length; i++)
        {
            Card bottom = cardsGroups[i].BottomCard();
            if (bottom != null)
            {
                bottom.ShowFront();
            }
        }
        yield return new WaitForSeconds(0.3f);
        // Hints and the clock both check this flag, so they stay idle until the deal has finished.
        _isGameStart = true;
        StartCoroutine(_timeRun());
    }

    /// <summary>
    /// Ticks once per second for as long as the component stays enabled. Seconds spent paused are
    /// skipped, not counted later.
    /// </summary>
    private IEnumerator _timeRun()
    {
        while (this.enabled)
        {
            yield return new WaitForSeconds(1);
            if (_isGameStart && !_isGamePause)
            {
                _timeSec++;
                _updateTime(_timeSec);
            }
        }
    }

    void OnDestroy()
    {
        _manager = null;
    }


    #endregion



    #region logic

    /// <summary>
    /// Called as a card starts moving. The first registration locks touch, and duplicates are
    /// ignored so each card is counted once.
    /// </summary>
    public void AddMotionCard(Card card)
    {
        if (!_motionCards.Contains(card))
        {
            _motionCards.Add(card);
            TouchEventManager.ShareManager.SetTouchAble(false);
        }
    }

    /// <summary>
    /// Freezes the clock, cancels any pending hint along with its ghost cards, and locks touch.
    /// </summary>
    public void Pause()
    {
        _isGamePause = true;
        StopHelpPrompt();
        TouchEventManager.ShareManager.SetTouchAble(false);
    }
    public void Resume()
    {
        StartCoroutine(_resume());
    }
    /// <summary>
    /// Waits half a second before unpausing and unlocking touch, then re-arms the 20-second hint
    /// countdown if prompts are on.
    /// </summary>
    private IEnumerator _resume()
    {
        yield return new WaitForSeconds(0.5f);
        _isGamePause = false;
        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }
        if (TouchEventManager.ShareManager != null)
        {
            TouchEventManager.ShareManager.SetTouchAble(true);
        }
    }


    /// <summary>
    /// Called as a card finishes moving. Only when the last moving card lands is touch unlocked and
    /// the board checked, since each follow-up below starts new motion.
    /// </summary>
    public void RemoveMotionCard(Card card)
    {
        if (_motionCards.Contains(card))
        {
            _motionCards.Remove(card);
        }

        if (_motionCards.Count == 0)
        {
            TouchEventManager.ShareManager.SetTouchAble(true);

            // Every dealt card is in the finish pile, so every suit has been completed.
            if (finishGroup.CardsCount() == _allCards.Length)
            {
                _onFinish();
            }
        }
        // A pending undo takes priority over the auto-collect. Otherwise any suit that has just
        // become complete is swept to the finish pile.
        if (_motionCards.Count == 0 && _hasNextStepBack)
        {
            StepBack();
            _hasNextStepBack = false;
        }
        else if (_motionCards.Count == 0)
        {
            _autoToFinishGroup();
        }
    }

    private void _onFinish()
    {
        _isGameEnd = true;
        StartCoroutine(_gameFinish());
    }
    /// <summary>
    /// Shows the win and records the statistics. After five more seconds it marks the level
    /// finished and reloads the scene, passing the next level through NextGameInit.
    /// </summary>
    private IEnumerator _gameFinish()
    {
        yield return new WaitForSeconds(0.5f);
        PlaySound("victory");
        winText.SetActive(true);
        GameDataManager.ShareManager.UpdateWinData(_cardColorCount, _timeSec, _moveCount, _score);
        yield return new WaitForSeconds(5);
        GameDataManager.ShareManager.FinishLevel(_level);

        int nextLevel = GameDataManager.ShareManager.NextLevel();
        NextGameInit(false, nextLevel);
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Moves each run of 13 same-suit cards to the finish pile as an undoable step. The net gain is
    /// 99 per suit: for example, 480 drops to 479 for the move, then rises to 579.
    /// </summary>
    private void _autoToFinishGroup()
    {
        foreach (CardsGroup group in cardsGroups)
        {
            List<Card> maxOrderCards = group.MaxOrderCards();
            if (maxOrderCards != null && maxOrderCards.Count == 13 && isSameCardKind(maxOrderCards))
            {
                MoveInfo info = new MoveInfo(MoveType.CardsGroupToFinishGroup, group, maxOrderCards);
                // The tag is taken before the cards leave the group, while the card above them is
                // still in place.
                info.tag = _moveInfoTag(maxOrderCards, group);
                _moveSteps.Add(info);
                _updateMoveCount(_moveCount + 1);
                _updateScore(_score + 100);
                finishGroup.Add(maxOrderCards);
                PlaySound("finish_a_group");
            }
        }
    }
    /// <summary>
    /// Returns 1 when the card just above the moved run in its source group is face down, and 0
    /// otherwise. An undo uses this to turn that card back over after the move has revealed it.
    /// </summary>
    private int _moveInfoTag(List<Card> maxOrderCards, CardsGroup fromGroup)
    {
        int tag = 0;
        Card frontCard = maxOrderCards[0];
        int frontCardIndex = fromGroup.FindIndex(frontCard);

        Card groupChildCard = fromGroup.GetCard(frontCardIndex - 1);
        if (groupChildCard != null && !groupChildCard.IsShowFront())
        {
            tag = 1;
        }
        Debug.Log(">>" + tag.ToString());
        return tag;
    }

    /// <summary>
    /// True when every card shares the first card's suit; an empty list counts as true.
    /// </summary>
    private bool isSameCardKind(List<Card> cards)
    {
        bool result = true;
        if (cards.Count == 0)
        {
            return result;
        }
        CardKind kind = cards [0].kind;
        foreach (Card card in cards)
        {
            if (card.kind != kind)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Plays a one-shot clip from the Audios resource folder, looked up by name.
    /// </summary>
    public void PlaySound(string name)
    {
        SimpleAudioManager.ShareManager.PlayOneShot("Audios/" + name);
    }

    #endregion

    #region callback

    /// <summary>
    /// Called when the player picks up a run. The held cards get Set values from 300 up, above the
    /// bands used for dealt (0 to 103), released (100 up) and undone (200 up) cards. The top card's
    /// start position is saved for tap detection.
    /// </summary>
    public void OnHoldCardsBegin(List<Card> cards, CardsGroup group)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            Card card = cards[i];
            card.Set (300 + i);	
        }

        Card topHoldCard = cards[0];

        Vector3 beginPos = topHoldCard.transform.position;
        _holdCardsBeginPoint = new Vector2(beginPos.x, beginPos.y);
        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }

        PlaySound("holdcard");
    }

    public void OnHoldCardsMove(List<Card> cards, CardsGroup group)
    {

    }

    /// <summary>
    /// Returns true when the run was placed somewhere. A tap is tried first. Failing that, the run
    /// goes to the first other group where both isCardMoveAtGroupBottom and isCardCanAdd accept the
    /// top card.
    /// </summary>
    public bool OnHoldCardsEnd(List<Card> cards, CardsGroup group)
    {
        PlaySound("dropcard");
        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }
        bool didAdd = _autoFindAndAdd(cards, group);
        if (didAdd)
        {
            return true;
        }
        for (int i = 0; i < cardsGroups.Length; i++)
        {
            CardsGroup toGroup = cardsGroups[i];
            if (toGroup != group)
            {
                Card topCard = cards[0];
                if (toGroup.isCardMoveAtGroupBottom(topCard) && toGroup.isCardCanAdd(topCard))
                {
                    MoveInfo info = new MoveInfo(MoveType.CardsGroupToCardsGroup, group, cards);
                    info.tag = _moveInfoTag(cards, group);
                    _moveSteps.Add(info);
                    _updateMoveCount(_moveCount + 1);
                    toGroup.AddCards(cards);

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Treats a release within 0.05 units of the pick-up point as a tap and sends the run to a
    /// group that accepts it. It prefers a group whose bottom card is the same suit and one point
    /// index higher: a top card at index 6 goes onto a same-suit index-7 card. Without such a
    /// group, the first accepting group in array order is used.
    /// </summary>
    private bool _autoFindAndAdd(List<Card> cards, CardsGroup group)
    {
        Vector3 topCardCurPos = cards[0].transform.position;
        Vector2 curPos = new Vector2(topCardCurPos.x, topCardCurPos.y);
        Vector2 d = curPos - _holdCardsBeginPoint;

        // The distance of d from zero is simply its length.
        if (Vector2.Distance(d, Vector2.zero) < 0.05f)
        {
            List<CardsGroup> otherGroups = new List<CardsGroup>();
            for (int i = 0; i < cardsGroups.Length; i++)
            {
                CardsGroup toGroup = cardsGroups[i];
                if (toGroup != group)
                {
                    Card topCard = cards[0];
                    if (toGroup.isCardCanAdd(topCard))
                    {
                        otherGroups.Add(toGroup);
                    }
                }
            }
            if (otherGroups.Count >= 1)
            {
                CardsGroup firstGroup = otherGroups[0];
                foreach (CardsGroup otherGroup in otherGroups)
                {
                    Card topCard = cards[0];
                    Card otherBottom = otherGroup.BottomCard();
                    if (otherBottom != null && Card.CardPointToIndex (otherBottom.point) - Card.CardPointToIndex (topCard.point) == 1 && 
                        Card.isSameKind (topCard, otherBottom))
                    {
                        firstGroup = otherGroup;
                        break;
                    }
                }

                MoveInfo info = new MoveInfo(MoveType.CardsGroupToCardsGroup, group, cards);
                info.tag = _moveInfoTag(cards, group);
                _moveSteps.Add(info);
                _updateMoveCount(_moveCount + 1);
                firstGroup.AddCards(cards);
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Deals a reserve batch, one card onto each group. The count check only logs an error; the
    /// deal goes on with whatever list arrived.
    /// </summary>
    public void OnReleaseCards(List<Card> cards, int groupIndex)
    {
        if (cards.Count != 10)
        {
            Debug.LogError("OnReleaseCards Erro");
        }

        // With the limit setting on, no release is allowed while any group is empty. The first
        // empty group is highlighted and no move is recorded.
        if (GameDataManager.ShareManager.IsLimitReleaseCards())
        {
            foreach (CardsGroup group in cardsGroups)
            {
                Card bottomCard = group.BottomCard();
                if (bottomCard == null)
                {
                    group.ShowEmptyHighlight();
                    BottomGameObjectsMananger.ShareManager.ShowHelpText("Move cards to the empty cell");
                    return;
                }
            }
        }



        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }

        // Recorded before the animation starts, so an undo returns the whole batch to the reserve.
        MoveInfo info = new MoveInfo(MoveType.RemainGroupToCardsGroup, remainGroup, cards);
        _moveSteps.Add(info);
        _updateMoveCount(_moveCount + 1);

        StartCoroutine(_AddNewTenCardsIn(cards));
    }

    /// <summary>
    /// Needs at least one card per group. Card i goes to group i with a Set value of 100 + i and is
    /// turned face up 0.03 seconds after it is added. The sound plays for cards 0 and 5.
    /// </summary>
    private IEnumerator _AddNewTenCardsIn(List<Card> cards)
    {
        for (int i = 0; i < cardsGroups.Length; i++)
        {
            List<Card> newCards = new List<Card>();

            newCards.Add(cards[i]);


            cards[i].Set(100 + i);
            cardsGroups[i].AddCards(newCards);
            yield return new WaitForSeconds(0.03f);
            cards[i].ShowFront();
            if (i % 5 == 0)
            {
                PlaySound("startaddcard");
            }
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    #endregion
    #region AInfo

    /// <summary>
    /// Builds two decks in rank-major order, taking the suit index modulo kindCount. With kindCount
    /// 2, each rank cycles through suits 0, 1, 0, 1, so only two suits appear, each twice as often;
    /// kindCount 1 gives a single suit.
    /// </summary>
    public List<CardType> GetOrder_A_To_K_Cards(int kindCount)
    {
        List<CardType> cardTypes = new List<CardType>();
        for (int l = 0; l < 2; l++)
        {
            for (int i = 0; i < Card.cardpoints.Length; i++)
            {
                for (int j = 0; j < Card.cardkinds.Length; j++)
                {
                    cardTypes.Add(new CardType(Card.IndexToCardKind(j % kindCount), Card.IndexToCardPoint(i)));
                }
            }
        }

        return cardTypes;
    }

    /// <summary>
    /// Each step draws a random remaining entry and removes it from the input. The input list
    /// therefore ends empty, and every entry appears exactly once in the result.
    /// </summary>
    private List<CardType> _toRandomOrder(List<CardType> cardTypes)
    {
        List<CardType> ranCardTypes = new List<CardType>();
        System.Random ran = new System.Random(_level);

        int count = cardTypes.Count;
        for (int i = 0; i < count; i++)
        {
            int ranIndex = ran.Next(0, cardTypes.Count);
            ranCardTypes.Add(cardTypes[ranIndex]);
            cardTypes.RemoveAt(ranIndex);
        }

        return ranCardTypes;
    }


    /// <summary>
    /// Indexed by front type ID and by suit index. An ID outside 0 to 2 or a suit index outside 0
    /// to 3 throws IndexOutOfRangeException.
    /// </summary>
    static string[] s_frontTypePrefix = { "m", "n", "mc" };
    static string[] s_cardKindSuffix = { "s", "h", "c", "d" };
    /// <summary>
    /// Builds the resource path from the front style, a 1-based rank and a suit letter. For
    /// example, type 0 with rank index 0 and suit index 1 loads Textures/m1h. A missing resource
    /// yields null.
    /// </summary>
    public Sprite GetCardFrontSprite(int typeID, CardKind k, CardPoint p)
    {
        int pointIndex = Card.CardPointToIndex(p) + 1;
        int kindIndex = Card.CardKindToIndex(k);
        string prefix = s_frontTypePrefix[typeID];
        string suffix = s_cardKindSuffix[kindIndex];
        return Resources.Load("Textures/" + prefix + pointIndex.ToString() + suffix, typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Type IDs are 0-based while the file names start at 1, so type 0 loads card_back_type_1.
    /// </summary>
    public Sprite GetCardBackSprite(int typeID)
    {
        return Resources.Load("Textures/" + "card_back_type_" + (typeID + 1).ToString(), typeof(Sprite)) as Sprite;
    }


    /// <summary>
    /// Does nothing before the deal ends or after a win. Otherwise it cancels any pending hint,
    /// hides its ghost cards and schedules a fresh hint after delaytime seconds. Player actions
    /// call this, so hints appear only after a stretch without input.
    /// </summary>
    public void RestartHelpPrompt(float delaytime)
    {
        if (!_isGameStart || _isGameEnd)
        {
            return;
        }


        if (_showHelpCoroutine != null)
        {
            StopCoroutine(_showHelpCoroutine);
            _showHelpCoroutine = null;
            _hideHelpCards();
        }
        _showHelpCoroutine = _showHelp(delaytime);
        StartCoroutine(_showHelpCoroutine);
    }

    public void StopHelpPrompt()
    {
        if (_showHelpCoroutine != null)
        {
            StopCoroutine(_showHelpCoroutine);
            _showHelpCoroutine = null;
            _hideHelpCards();
        }
    }

    /// <summary>
    /// Only deactivates the roots. Each root is still destroyed by its own _createHelpCard
    /// coroutine, which stopping _showHelp does not stop.
    /// </summary>
    private void _hideHelpCards()
    {
        foreach (GameObject card in _showHelpObject)
        {
            card.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes the newest recorded move and refuses while the stack is empty or cards are moving.
    /// Undoing a finished suit flags the move before it, which RemoveMotionCard undoes once the
    /// cards land; that second undo adds no move count.
    /// </summary>
    public void StepBack()
    {
        if (_moveSteps.Count == 0)
        {
            return;
        }
        if (_motionCards.Count != 0)
        {
            return;
        }
        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }

        // A negative score is reset to zero here, before this undo is charged.
        if (_score < 0)
        {
            _score = 0;
            _updateScore(_score);
        }

        MoveInfo lastStepInfo = _moveSteps[_moveSteps.Count - 1];
        // Undone cards get Set values from 200 up.
        for (int i = 0; i < lastStepInfo.moveCards.Count; i++)
        {
            Card card = lastStepInfo.moveCards[i];
            card.Set(200 + i);
        }

        if (!_hasNextStepBack)
        {
            _updateMoveCount(_moveCount + 1);
        }

        if (lastStepInfo.moveType == MoveType.CardsGroupToCardsGroup)
        {
            CardsGroup group = (CardsGroup)lastStepInfo.fromGroup;
            // Tag 1 means the card uncovered by the move had been face down, so it is turned back
            // over before the run returns on top of it.
            if (lastStepInfo.tag == 1)
            {
                group.HideBottomCardIfCan();
            }
         		group.AddCards(lastStepInfo.moveCards);
            _hasNextStepBack = false;
        }
        else if (lastStepInfo.moveType == MoveType.RemainGroupToCardsGroup)
        {
			remainGroup.Add(lastStepInfo.moveCards);
            _hasNextStepBack = false;
        }
        else if (lastStepInfo.moveType == MoveType.CardsGroupToFinishGroup)
        {
            CardsGroup group = (CardsGroup)lastStepInfo.fromGroup;
            if (lastStepInfo.tag == 1)
            {
                group.HideBottomCardIfCan();
            }
			group.AddCards(lastStepInfo.moveCards);
            _hasNextStepBack = true;

            // Takes back the 100 points the suit earned.
            _updateScore(_score - 100);
        }


        _moveSteps.Remove(lastStepInfo);
    }

    /// <summary>
    /// Shows hints in priority order, at most one per source group and one second apart. First come
    /// runs of two or more with same-suit targets, then single cards with same-suit targets.
    /// Otherwise an empty group is shown, then both passes again with other-suit targets, then the
    /// reserve, then a no-moves message. Afterwards it re-arms for another 20 seconds if prompts
    /// are on.
    /// </summary>
    private IEnumerator _showHelp(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        Debug.Log(">>Start show help");
        float showPerTime = 1.0f;
        int showHelpCount = 0;
        int showSameKindHelpCount = 0;
        for (int i = 0; i < cardsGroups.Length; i++)
        {
            CardsGroup fromGroup = cardsGroups[i];
            List<Card> maxOrderCards = fromGroup.MaxOrderCards();
            if (maxOrderCards == null || maxOrderCards.Count < 2)
            {
                continue;
            }
            foreach (CardsGroup toGroup in cardsGroups)
            {
                Card bottomCard = toGroup.BottomCard();
                if (bottomCard == null)
                {
                    continue;
                }
                if (fromGroup != toGroup && toGroup.isCardCanAdd(maxOrderCards[0]) && 
                    Card.isSameKind (bottomCard, maxOrderCards[0]))
                {
                    List<CardType> types = _cardsTypes(maxOrderCards);
                    Vector3 fromPos = maxOrderCards[0].transform.position;
                    // Ghost cards land 0.4 units below the target's bottom card, the same spacing
                    // used between ghost cards.
                    Vector3 toPos = bottomCard.transform.position - new Vector3(0, 0.4f, 0);
                    // A travel time of 0.95 seconds lets each ghost finish within the one-second
                    // step.
                    StartCoroutine(_createHelpCard(types, fromPos, toPos, showPerTime - 0.05f));
                    showHelpCount++;
                    showSameKindHelpCount++;
                    yield return new WaitForSeconds(showPerTime);
                    break;
                }
            }
        }

        for (int i = 0; i < cardsGroups.Length; i++)
        {
            CardsGroup fromGroup = cardsGroups[i];
            List<Card> maxOrderCards = fromGroup.MaxOrderCards();
            if (maxOrderCards == null || maxOrderCards.Count != 1)
            {
                continue;
            }
            foreach (CardsGroup toGroup in cardsGroups)
            {
                Card bottomCard = toGroup.BottomCard();
                if (bottomCard == null)
                {
                    continue;
                }
                if (fromGroup != toGroup && toGroup.isCardCanAdd(maxOrderCards[0]) && 
                    Card.isSameKind (bottomCard, maxOrderCards[0]))
                {
                    List<CardType> types = _cardsTypes(maxOrderCards);
                    Vector3 fromPos = maxOrderCards[0].transform.position;
                    Vector3 toPos = bottomCard.transform.position - new Vector3(0, 0.4f, 0);
                    StartCoroutine(_createHelpCard(types, fromPos, toPos, showPerTime - 0.05f));
                    showHelpCount++;
                    showSameKindHelpCount++;
                    yield return new WaitForSeconds(showPerTime);
                    break;
                }
            }
        }

        if (showHelpCount == 0 && showSameKindHelpCount == 0)
        {
            for (int i = 0; i < cardsGroups.Length; i++)
            {
                CardsGroup group = cardsGroups[i];
                Card bottomCard = group.BottomCard();
                if (bottomCard == null)
                {
                    group.ShowEmptyHighlight();
                    BottomGameObjectsMananger.ShareManager.ShowHelpText("Move cards to the empty cell");
                    showHelpCount++;
                    yield return new WaitForSeconds(showPerTime);
                    break;
                }
            }
        }


        if (showHelpCount == 0 && showSameKindHelpCount == 0)
        {
            for (int i = 0; i < cardsGroups.Length; i++)
            {
                CardsGroup fromGroup = cardsGroups[i];
                List<Card> maxOrderCards = fromGroup.MaxOrderCards();
                if (maxOrderCards == null || maxOrderCards.Count < 2)
                {
                    continue;
                }
                foreach (CardsGroup toGroup in cardsGroups)
                {
                    Card bottomCard = toGroup.BottomCard();
                    if (bottomCard == null)
                    {
                        continue;
                    }
                    if (fromGroup != toGroup && toGroup.isCardCanAdd(maxOrderCards[0]) && 
                        !Card.isSameKind (bottomCard, maxOrderCards[0]))
                    {
                        List<CardType> types = _cardsTypes(maxOrderCards);
                        Vector3 fromPos = maxOrderCards[0].transform.position;
                        Vector3 toPos = bottomCard.transform.position - new Vector3(0, 0.4f, 0);
                        StartCoroutine(_createHelpCard(types, fromPos, toPos, showPerTime - 0.05f));
                        showHelpCount++;
                        yield return new WaitForSeconds(showPerTime);
                        break;
                    }
                }
            }

            for (int i = 0; i < cardsGroups.Length; i++)
            {
                CardsGroup fromGroup = cardsGroups[i];
                List<Card> maxOrderCards = fromGroup.MaxOrderCards();
                if (maxOrderCards == null || maxOrderCards.Count != 1)
                {
                    continue;
                }
                foreach (CardsGroup toGroup in cardsGroups)
                {
                    Card bottomCard = toGroup.BottomCard();
                    if (bottomCard == null)
                    {
                        continue;
                    }
                    if (fromGroup != toGroup && toGroup.isCardCanAdd(maxOrderCards[0]) && 
                        !Card.isSameKind (bottomCard, maxOrderCards[0]))
                    {
                        List<CardType> types = _cardsTypes(maxOrderCards);
                        Vector3 fromPos = maxOrderCards[0].transform.position;
                        Vector3 toPos = bottomCard.transform.position - new Vector3(0, 0.4f, 0);
                        StartCoroutine(_createHelpCard(types, fromPos, toPos, showPerTime - 0.05f));
                        showHelpCount++;
                        yield return new WaitForSeconds(showPerTime);
                        break;
                    }
                }
            }
        }



        if (showHelpCount == 0)
        {
            bool isShow = remainGroup.ShowHighlight();
            if (isShow)
            {
                showHelpCount++;
                BottomGameObjectsMananger.ShareManager.ShowHelpText("Click to release new cards.");

                yield return new WaitForSeconds(showPerTime);
            }
        }

        if (showHelpCount == 0)
        {
            BottomGameObjectsMananger.ShareManager.ShowHelpText("You have not an available moving.");
            showHelpCount++;
            yield return new WaitForSeconds(showPerTime);
        }


        // Cleared before re-arming, so RestartHelpPrompt does not call StopCoroutine on this
        // coroutine from inside itself.
        _showHelpCoroutine = null;
        if (GameDataManager.ShareManager.CanPrompt())
        {
            RestartHelpPrompt(20);
        }
    }

    /// <summary>
    /// Snapshots the suit and rank of each card for building ghost sprites.
    /// </summary>
    private List<CardType> _cardsTypes(List<Card> cards)
    {
        List<CardType> cardTypes = new List<CardType>();
        foreach (Card card in cards)
        {
            cardTypes.Add(new CardType(card.kind, card.point));
        }

        return cardTypes;
    }

    /// <summary>
    /// Builds a ghost copy of a run under a new root at fromPos, slides it to toPos, holds it for
    /// 0.3 seconds, then unregisters and destroys it. The slide uses time / (moveTime - 0.3), so
    /// with moveTime 0.95 it lasts 0.65 seconds. Lerp clamps at 1, so the root ends exactly on
    /// toPos and the loop stops.
    /// </summary>
    private IEnumerator _createHelpCard(List<CardType> cardTypes, Vector3 fromPos, Vector3 toPos, float moveTime)
    {
        GameObject rootObject = new GameObject();
        rootObject.transform.parent = this.transform;
        rootObject.transform.localScale = Vector3.one;
        rootObject.transform.position = fromPos;
        _showHelpObject.Add(rootObject);

        for (int i = 0; i < cardTypes.Count; i++)
        {
            CardType type = cardTypes[i];
            SpriteRenderer helpCard = _createHelpCard(type.kind, type.point, i, _cardFrontType);
            helpCard.transform.position = fromPos + new Vector3(0, -0.4f * i, 0);
            helpCard.transform.parent = rootObject.transform;
            helpCard.transform.localScale = Vector3.one;
        }

        float time = 0;
        while (this.enabled)
        {
            yield return null;
            time += Time.deltaTime;
            rootObject.transform.position = Vector3.Lerp(fromPos, toPos, time / (moveTime - 0.3f));
            if (rootObject.transform.position == toPos)
            {
                break;
            }
        }

        yield return new WaitForSeconds(0.3f);
        if (_showHelpObject.Contains(rootObject))
        {
            _showHelpObject.Remove(rootObject);
        }
        Destroy(rootObject);
    }

    private SpriteRenderer _createHelpCard(CardKind kind, CardPoint point, int addInLayerOrder, int frontTypeID)
    {
        GameObject helpCard = Instantiate(showCardPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        SpriteRenderer helpCardRenderer = helpCard.GetComponent<SpriteRenderer>();

        Sprite sprite = GetCardFrontSprite(frontTypeID, kind, point);
        helpCardRenderer.sprite = sprite;

        // Each later card draws one sorting order above the previous one, matching a fanned run.
        helpCardRenderer.sortingOrder += addInLayerOrder;

        return helpCardRenderer;
    }

    private Sprite GetBackGround(int typeID)
    {
        return Resources.Load("Textures/" + "bg" + (typeID + 1).ToString(), typeof(Sprite)) as Sprite;
    }

    #endregion

    #region

    /// <summary>
    /// When rotation is allowed, the screen may turn to either landscape side or upright portrait,
    /// but not to upside-down portrait.
    /// </summary>
    public void OnCanGravityChanged(bool canGravity)
    {
        if (canGravity)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else
        {
            // Assigning the current orientation back replaces AutoRotation with a fixed
            // orientation, locking the screen where it is. The camera layout then follows that
            // orientation.
            Screen.orientation = Screen.orientation;
            ScreenOrientation orientation = Screen.orientation;
            if (orientation == ScreenOrientation.Portrait || 
                orientation == ScreenOrientation.PortraitUpsideDown)
            {
                CameraManager.ShareManager.ChangePortraitLayout();
            }
            if (orientation == ScreenOrientation.LandscapeRight || 
                orientation == ScreenOrientation.LandscapeLeft)
            {
                CameraManager.ShareManager.ChangeLandscapeLayout();
            }
        }
    }

    public void OnCanPromptChanged(bool canPrompt)
    {
    }
	public void OnIsLimitReleaseCards (bool isLimit)
	{
	}



    public void OnChangeCardColorCount(int count)
    {
    }

    /// <summary>
    /// Reloads the front sprite of every dealt card in the new style.
    /// </summary>
    public void OnChangeCardFront(int typeID)
    {
        this._cardFrontType = typeID;

        foreach (Card card in _allCards)
        {
            Sprite sprite = GetCardFrontSprite(this._cardFrontType, card.kind, card.point);
            card.ChangeFrontSprite(sprite);
        }
    }

    public void OnChangeBackground(int typeID)
    {

        backgroundRenderer.sprite = GetBackGround(typeID);
    }

    public void OnChangeCardBack(int typeID)
    {
        this._cardBackType = typeID;

        // The same back sprite is loaded once per card.
        foreach (Card card in _allCards)
        {
            Sprite sprite = GetCardBackSprite(this._cardBackType);
            card.ChangeBackSprite(sprite);
        }
    }

    public void OnChangeSound(bool canPlay)
    {
    }

    #endregion
}

/// <summary>
/// Kind of a recorded move, which decides how StepBack reverses it.
/// </summary>
public enum MoveType
{
    CardsGroupToCardsGroup,
    RemainGroupToCardsGroup,
    CardsGroupToFinishGroup
}

/// <summary>
/// One undo record: the source group, the cards that moved and the tag from _moveInfoTag. For
/// reserve releases StepBack ignores fromGroup and returns the cards to remainGroup.
/// </summary>
public class MoveInfo
{
    public MoveType moveType;
    public Group fromGroup;
    public List<Card> moveCards;
    public int tag; // 1 turn back

    public MoveInfo(MoveType moveType, Group fromGroup, List<Card> moveCards)
    {
        this.moveType = moveType;
        this.fromGroup = fromGroup;
        this.moveCards = moveCards;
    }
}
