/*
 * Runs one client's side of a four-player online card match played as two teams, seats 0 and 2
 * against seats 1 and 3, through a per-frame state machine in Update (matchingDeck, gameSetup,
 * sortCards, turn, evaluating, finish). Seat 0 deals: once every peer has reported matchReady it
 * shuffles, picks a starter and sends both in a startingInfo packet, and the other clients rebuild
 * the same deck in OnPacketReceived. Each turn waits until all peers send turnReady; then the
 * player on turn clicks a card, the throw is broadcast, and every client evaluates the capture on
 * its own, except that a choice between several captures is made only by the thrower and sent as
 * selectedTrick. Captured cards go to per-seat score decks, which are merged into two team decks
 * for end-of-hand scoring once every hand is empty. Readiness is tracked in per-seat bool arrays
 * in which the local seat is always pre-set to true, and nextRound packets plus the continue
 * button restart the cycle.
 */
using GameSparks.Core;
using GameSparks.RT;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using System.Runtime.InteropServices;
using EZCameraShake;

public class DealerMulti2vs2 : MonoBehaviour
{
    /// <summary>
    /// deckMade lets the dealer split dealing over two frames; cardsDistributed stays true from the
    /// start of dealing until the next hand is reset in the finish state.
    /// </summary>
    bool deckMade = false, cardsDistributed = false;
    /// <summary>
    /// Four seats times 10 cards gives the 40-card deck, so the starter in startingInfo sits at key
    /// 41, right after the 40 card keys.
    /// </summary>
    public const int cardsByPlayer = 10;
    public Deck deck;
    public GameObject hands;
    /// <summary>
    /// Indexed by seat number in scene child order, and that same index is used for turn, starter,
    /// lastTrick and the seats of network senders.
    /// </summary>
    public Hand[] hand;
    public GameObject scores;
    public Deck[] score;
    /// <summary>
    /// Receives the captured cards of seats 0 and 2 at the end of a hand; finishScore2 receives
    /// those of seats 1 and 3.
    /// </summary>
    public Deck finishScore1;
    public Deck finishScore2;
    /// <summary>
    /// Cards being captured are parented here during the first half of the capture animation,
    /// before they reach the player's score deck.
    /// </summary>
    public Hand submittedScore;
    public Hand table;
    public GameState gameState;
    public int starter, turn;
    public float cardDistributionWaitTime;
    bool cardThrown;
    public float scoreSubmittedInterval;
    bool scoreSubmitted;
    public float scaleCardScored;
    SelectTrick selectTrick;
    /// <summary>
    /// Seat of the most recent capture; on the last throw of a hand all remaining table cards are
    /// given to this seat.
    /// </summary>
    int lastTrick = 0;
    /// <summary>
    /// Hands played in the current match; 0 makes the dealer pick a random starter, and later hands
    /// rotate the starter by one seat.
    /// </summary>
    int manoNumber = 0;
    /// <summary>
    /// Running match totals; parziale1 belongs to the team of seats 0 and 2, parziale2 to seats 1
    /// and 3, whichever seat is local.
    /// </summary>
    int parziale1, parziale2;
    /// <summary>
    /// Set once the end-of-hand screen has been shown, so the finish state scores each hand only
    /// once.
    /// </summary>
    bool isFinished=false;
    public FinishCanvas finishCanvas;
    public Button continueButton;
    public Button menuButton;
    public int winScore;
    bool matchFinished = false;
    public bool pause = false;
    public SettingsMenu settingsMenu;
    public Popup popup;
    public PlayersInfo playersInfo;
    public UI ui;
    public string[] playerNames;

    /// <summary>
    /// Resend period, in seconds, for matchReady and turnReady packets while waiting on other
    /// peers.
    /// </summary>
    public float intervalSendMessage;
    float timerSendMessage;
    public bool readySent;
    /// <summary>
    /// Aggregate flags: opponentReady, turnReadyReceived and nextRoundReceived are true only when
    /// every entry of the matching per-seat array is true.
    /// </summary>
    public bool opponentReady;
    public bool[] opponentsReady;
    public bool turnReadyReceived;
    public bool[] turnsReadyReceived;
    public bool nextRoundSend;
    public bool nextRoundReceived;
    public bool[] nextRoundsReceived;
    bool deckSent;
    /// <summary>
    /// Local seat, copied from GameSparksManager in Start; every relative layout and label depends
    /// on it.
    /// </summary>
    int ownIndex;
    bool turnReadySent;
    public GameObject cardPrefab;

    public TextMeshProUGUI onlineStatusMessage;

    public GameObject turnoPositions;
    public GameObject[] turnoPos;
    public bool gameDisconnected;

    // Start is called before the first frame update
    void Start()
    {
        deckMade = false;
        readySent = false;
        gameState = GameState.matchingDeck;
        // Both arrays take scene child order, which must match seat numbering used by the network
        // code.
        hand = hands.GetComponentsInChildren<Hand>();
        score = scores.GetComponentsInChildren<Deck>();
        cardThrown = false;
        selectTrick = FindObjectOfType<SelectTrick>();
        lastTrick = 0;
        parziale1 = 0; parziale2 = 0;
        manoNumber = 0;
        isFinished = false;
        continueButton.onClick.AddListener(onContinueButtonClick);
        menuButton.onClick.AddListener(onMenuButtonClick);
        matchFinished = false;
        pause = false;
        ownIndex = GameSparksManager.instance.ownIndex;

        turnoPos = new GameObject[4];

        int i = 0;
        // Iterating a Transform yields only direct children; the name check skips any child named
        // like the container, and more than four other children would overflow turnoPos.
        foreach (Transform child in turnoPositions.transform)
        {
            if (child.name != turnoPositions.name)
            {
                turnoPos[i] = child.gameObject;
                i++;
            }
        }

        // Must run after hand, score and turnoPos are filled, because it moves those objects
        // around the local seat.
        setGameObjectsLayout();

        playerNames = new string[4];

        for (int j = 0; j < 4; j++)
        {
            // Names are stored relative to the local seat, at offsets 0 to 3 from ownIndex, while
            // GetPlayerList is indexed by absolute seat.
            playerNames[j] = GameSparksManager.instance.GetSessionInfo().GetPlayerList()[GUtils.increaseIndex(ownIndex, j)].displayName;
        }

        winScore = GameMode.winScore;

        opponentReady = false;

        // The local seat starts true in all three readiness arrays so the checks only wait for the
        // other three peers, the same rule clearBool keeps later.
        opponentsReady = new bool[4];
        for (int j = 0; j < opponentsReady.Length; j++)
        {
            if (j == GameSparksManager.instance.ownIndex)
            {
                opponentsReady[j] = true;
            }
            else
            {
                opponentsReady[j] = false;
            }
        }

        turnReadyReceived = false;
       

        turnsReadyReceived = new bool[4];
        for (int j = 0; j < turnsReadyReceived.Length; j++)
        {
            if (j == GameSparksManager.instance.ownIndex)
            {
                turnsReadyReceived[j] = true;
            }
            else
            {
                turnsReadyReceived[j] = false;
            }
        }

        nextRoundReceived = false;

        nextRoundsReceived = new bool[4];
        for (int j = 0; j < nextRoundsReceived.Length; j++)
        {
            if (j == GameSparksManager.instance.ownIndex)
            {
                nextRoundsReceived[j] = true;
            }
            else
            {
                nextRoundsReceived[j] = false;
            }
        }

        deckSent = false;

        gameDisconnected = false;

    }

    // Update is called once per frame
    void Update()
    {
        // Pause blocks card picking and the Escape popup while either submenu group is active.
        if (GUtils.isTagGroupActive("SubMenu1") || GUtils.isTagGroupActive("SubMenu2"))
        {
            pause = true;
        }
        else
        {
            pause = false;
        }

        // Team totals are swapped for seats 1 and 3 so the local team is always shown first, under
        // the label "Tu".
        if (ownIndex == 0 || ownIndex == 2)
        {
            playersInfo.setInfo(playerNames, new int[] { score[ownIndex].scopa, score[GUtils.increaseIndex(ownIndex, 1)].scopa, score[GUtils.increaseIndex(ownIndex, 2)].scopa, score[GUtils.increaseIndex(ownIndex, 3)].scopa }, parziale1, parziale2, "Tu", "Avversario");
        }
        else
        {
            playersInfo.setInfo(playerNames, new int[] { score[ownIndex].scopa, score[GUtils.increaseIndex(ownIndex, 1)].scopa, score[GUtils.increaseIndex(ownIndex, 2)].scopa, score[GUtils.increaseIndex(ownIndex, 3)].scopa }, parziale2, parziale1, "Tu", "Avversario");
        }


        switch (gameState)
        {
            //fase di attesa pronti e creazione del mazzo
            case GameState.matchingDeck:
                onlineStatusMessage.enabled = true;
                ui.gameObject.SetActive(true);
                // Only seat 0 deals, once per hand, and only after all peers are ready; making the
                // deck and sending it happen on different frames.
                if (ownIndex == 0 && opponentReady && !deckSent)
                {
                    if (!deckMade)
                    {
                        deck.make();
                        Deck.shuffle(deck.cards, deck.gameObject);

                        // Example: first hand picks a random seat 0 to 3; if it was 2, the next
                        // hand starts at the seat one step after 2, until a new match resets
                        // manoNumber to 0.
                        if (manoNumber == 0)
                        {
                            starter = UnityEngine.Random.Range(0, 4);
                        }
                        else
                        {
                            starter = GUtils.increaseIndex(starter, 1);
                        }

                        deckMade = true;

                    }
                    else
                    {
                        // The dealer switches to gameSetup straight after sending; other clients
                        // switch when startingInfo arrives.
                        sendStartingInfo(starter);
                        deckSent = true;
                        gameState = GameState.gameSetup;
                    }

                }

                // Until all peers are ready, matchReady is resent each time the timer passes
                // intervalSendMessage; once all are ready a single further matchReady goes out,
                // guarded by readySent until gameSetup clears it.
                if (!opponentReady)
                {
                    timerSendMessage += Time.deltaTime;

                    if (timerSendMessage > intervalSendMessage)
                    {
                        GameSparksManager.instance.sendPacket(PacketCodes.matchReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                        timerSendMessage = 0;
                    }
                }
                else if (!readySent)
                {
                    readySent = true;
                    GameSparksManager.instance.sendPacket(PacketCodes.matchReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                }

                checkOpponentReady();
                // Clearing these here means the finish-state logic starts each new hand with no
                // pending continue request.
                nextRoundSend = false;
                nextRoundReceived = false;

                break;
            //distribuzione carte e inizio partita
            case GameState.gameSetup:


                // Readiness and dealing flags are reset on entry to gameSetup so the next hand's
                // handshake starts clean.
                opponentReady = false;
                clearBool(opponentsReady);
                clearBool(nextRoundsReceived);
                deckMade = false;
                deckSent = false;
                readySent = false;
                continueButton.interactable = true;
                if (!isAnimating())
                {
                    if (!cardsDistributed)
                    {
                        // Non-dealer clients get their 40 cards from buildDeck, so dealing starts
                        // only once the deck is complete; turn is set to the starter at the same
                        // time.
                        if (deck.cards.Count == 4 * cardsByPlayer)
                        {
                            turn = starter;
                            cardsDistributed = true;
                            AudioManager.instance.efxSource.pitch = 2.5f;
                            AudioManager.instance.PlaySingle(AudioManager.instance.distributeCards);
                            StartCoroutine(distributeCards(cardDistributionWaitTime));
                        }
                    }
                    else
                    {
                        // After dealing, handType becomes 2 for the local hand and 1 for the
                        // others, replacing the 0 set in setGameObjectsLayout.
                        hand[ownIndex].handType = 2;
                        hand[GUtils.increaseIndex(ownIndex, 1)].handType = 1;
                        hand[GUtils.increaseIndex(ownIndex, 2)].handType = 1;
                        hand[GUtils.increaseIndex(ownIndex, 3)].handType = 1;
                        gameState = GameState.sortCards;
                        AudioManager.instance.efxSource.pitch = 1f;
                        AudioManager.instance.efxSource.Stop();
                    }
                }

                break;

            case GameState.sortCards:
                sortCards();
                gameState = GameState.turn;
                break;
          


            //giocatore corrente
            case GameState.turn:

                // A card may be thrown only when all four turnReady flags are set, no card is
                // animating and the game is not paused.
                checkTurnReceived();
                scoreSubmitted = false;
                if (turn == ownIndex)
                {
                    if (turnReadyReceived)
                    {
                        if (!turnReadySent)
                        {
                            GameSparksManager.instance.sendPacket(PacketCodes.turnReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                            turnReadySent = true;
                        }

                        if (!cardThrown)
                        {

                            if (!pause)
                            {
                                if (!isAnimating())
                                {
                                    pickMove();
                                }
                            }
                        }
                        else
                        {
                            // cardThrown is set by pickMove; the turnReady handshake is cleared
                            // for the next turn.
                            gameState = GameState.evaluating;
                            clearBool(turnsReadyReceived);
                        }
                    }
                    else if (timerSendMessage > intervalSendMessage)
                    {
                        GameSparksManager.instance.sendPacket(PacketCodes.turnReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                        timerSendMessage = 0;
                    }
                }
                else
                {
                    // Players not on turn keep resending turnReady until every peer has reported,
                    // then send one more, guarded by turnReadySent.
                    if (!turnReadyReceived)
                    {
                        timerSendMessage += Time.deltaTime;

                        if (timerSendMessage > intervalSendMessage)
                        {
                            GameSparksManager.instance.sendPacket(PacketCodes.turnReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                            timerSendMessage = 0;
                        }
                    }
                    else if (!turnReadySent)
                    {
                        GameSparksManager.instance.sendPacket(PacketCodes.turnReady, GameSparksRT.DeliveryIntent.RELIABLE, null);
                        turnReadySent = true;
                    }
                }


                break;

            //valutazione presa
            case GameState.evaluating:
                // Per-turn flags are reset before scoring so the following turn repeats the full
                // turnReady handshake.
                cardThrown = false;
                turnReadyReceived = false;
                turnReadySent = false;
                clearBool(turnsReadyReceived);
                if (!scoreSubmitted)
                {
                    // The last table card is the one just thrown; it is checked against the rest
                    // of the table, and scoreSubmitted keeps this from running again on later
                    // frames once a capture is under way.
                    submitTrick(GUtils.evaluateTrick(table.cards.ToList().GetRange(0, table.cards.Count - 1), table.cards.Last()), turn);
                }
                break;


            //fine partita e calcolo punteggio
            case GameState.finish:

                if (!isAnimating() && !isFinished)
                {
                    // The per-seat score decks are empty only after co_submitTrick has moved all
                    // captured cards into the two team decks.
                    if (score[0].cards.Count == 0 && score[1].cards.Count == 0 && score[2].cards.Count == 0 && score[3].cards.Count == 0)
                    {
                        if (ownIndex == 0 || ownIndex == 2)
                        {
                            // Arguments to evaluateGame are swapped for seats 1 and 3 so the
                            // screen shows the local team first.
                            finishCanvas.showFinishCanvas(GUtils.evaluateGame(finishScore1, finishScore2), new int[] { parziale1, parziale2 }, manoNumber, winScore);
                        }
                        else
                        {
                            finishCanvas.showFinishCanvas(GUtils.evaluateGame(finishScore2, finishScore1), new int[] { parziale2, parziale1 }, manoNumber, winScore);
                        }

                        // Entry [5] of the evaluateGame result is read as this hand's points,
                        // [5][0] for finishScore1's team and [5][1] for finishScore2's team.
                        parziale1 += GUtils.evaluateGame(finishScore1, finishScore2)[5][0];
                        parziale2 += GUtils.evaluateGame(finishScore1, finishScore2)[5][1];

                        // A team wins only by reaching winScore while strictly ahead; with
                        // winScore 11, totals of 11 to 11 keep the match going, while 12 to 11
                        // ends it.
                        if ((parziale1 > parziale2 && parziale1 >= winScore) || (parziale2 > parziale1 && parziale2 >= winScore))
                        {
                            // Applause plays when the leading team is the local team, checked by
                            // comparing whether team one leads with whether the local seat is 0 or
                            // 2.
                            if ((parziale1 > parziale2) == (ownIndex == 0 || ownIndex == 2))
                            {
                                AudioManager.instance.PlaySingle(AudioManager.instance.applause);
                            }
                            else
                            {
                                AudioManager.instance.PlaySingle(AudioManager.instance.sad_trombone);
                            }
                            matchFinished = true;
                        }

                        if (matchFinished)
                        {
                            continueButton.GetComponentInChildren<Text>().text = "Rivincita";
                        }
                        else
                        {
                            continueButton.GetComponentInChildren<Text>().text = "Continua";
                        }
                        isFinished = true;


                    }

                }

                // The next hand starts only after every peer has sent nextRound and this client
                // has pressed continue; whichever comes last, this block or onContinueButtonClick,
                // does the reset.
                checkNextRound();

                if (gameDisconnected)
                {
                    continueButton.interactable = false;
                  
                }
                else if(nextRoundReceived)
                {
                    if (nextRoundSend)
                    {
                        // A finished match resets the totals and hand count for a rematch;
                        // otherwise only the hand count advances and the totals carry over.
                        if (matchFinished)
                        {
                            isFinished = false;
                            cardsDistributed = false;
                            matchFinished = false;
                            finishScore1.destroyCards();
                            finishScore2.destroyCards();
                            parziale1 = 0; parziale2 = 0;
                            manoNumber = 0;

                            StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));


                            gameState = GameState.matchingDeck;

                        }
                        else
                        {
                            isFinished = false;
                            cardsDistributed = false;
                            finishScore1.destroyCards();
                            finishScore2.destroyCards();
                            manoNumber++;

                            StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));


                            gameState = GameState.matchingDeck;
                        }
                    }
                    else
                    {
                        continueButton.interactable = true;

                        if (GameSparksManager.instance.onlineState == 1)
                        {
                            onlineStatusMessage.gameObject.SetActive(true);
                            if (!matchFinished)
                            {
                                onlineStatusMessage.text = "Gli altri giocatori sono pronti!";
                            }
                            else
                            {
                                onlineStatusMessage.text = "Gli altri giocatori vogliono giocare di nuovo!";
                            }
                        }



                    }
                   

                }
                else
                {
                    // The local player pressed continue but at least one peer has not.
                    if (nextRoundSend)
                    {
                        if (GameSparksManager.instance.onlineState == 1)
                        {
                            onlineStatusMessage.gameObject.SetActive(true);
                            onlineStatusMessage.text = "In attesa degli altri giocatori...";
                        }
                        continueButton.interactable = false;
                    }
                    else
                    {
                        onlineStatusMessage.gameObject.SetActive(false);
                    }


                }

                break;
        }

        if (!pause)
        {
            // Escape asks for confirmation only while online and not paused.
            if (GameSparksManager.instance.onlineState == 1)
            {

                if (Input.GetKeyUp(KeyCode.Escape))
                {


                    popup.showPopup("Sei sicuro di voler abbandonare la partita?",
                             "NO", "SI",
                             Popup.onNoClick, Popup.onYesClick);
                }
            }

        }

        // The indicator shows the seat on turn only in the turn state and -1 at all other times.
        if (gameState == GameState.turn)
        {
            FindObjectOfType<PlayerIndicator>().turn = turn;
        }
        else
        {
            FindObjectOfType<PlayerIndicator>().turn = -1;
        }

    }

    /// <summary>
    /// Scans every Card in the scene on each call and returns true as soon as one is flipping,
    /// moving or rotating.
    /// </summary>
    bool isAnimating()
    {
        foreach (Card card in FindObjectsOfType<Card>())
        {

            if (card.isFlipping || card.isMoving || card.isRotating)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Decides the outcome of a throw: pass the turn, capture directly, or let the thrower choose.
    /// Options of exactly two cards are collected separately. When every hand is empty, each branch
    /// instead sends all table cards to score[lastTrick], which closes the hand.
    /// </summary>
    void submitTrick(Combination combination, int player)
    {

        Combination filteredCombination = new Combination();
        filteredCombination.comb = new List<Card[]>();

        foreach (Card[] trick in combination.comb)
        {
            if (trick.Length == 2)
            {
                filteredCombination.comb.Add(trick);
            }
        }

        filteredCombination.setMaximumScoreComb();



        // No capture: with cards still in hands the turn simply passes without touching
        // scoreSubmitted.
        if (combination.comb.Count == 0)
        {
            if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
            {

                turn = GUtils.increaseIndex(turn, 1);

                gameState = GameState.turn;
            }
            else
            {
                StartCoroutine(co_submitTrick(table.cards.ToArray(), score[lastTrick], scoreSubmittedInterval));
            }

        }
        else if (combination.comb.Count == 1)
        {
            lastTrick = player;
            if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
            {
                StartCoroutine(co_submitTrick(combination.comb[0], score[player], scoreSubmittedInterval));
            }
            else
            {
                StartCoroutine(co_submitTrick(table.cards.ToArray(), score[lastTrick], scoreSubmittedInterval));
            }

        }
        else
        {
            lastTrick = player;

            // Several options but only one of exactly two cards: the first entry of the full list
            // is captured without asking.
            if (filteredCombination.comb.Count == 1)
            {
                if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
                {
                    StartCoroutine(co_submitTrick(combination.comb[0], score[player], scoreSubmittedInterval));
                }
                else
                {
                    StartCoroutine(co_submitTrick(table.cards.ToArray(), score[lastTrick], scoreSubmittedInterval));
                }

            }
            else if (filteredCombination.comb.Count > 1)
            {
                if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
                {
                    //sceglie solo chi ha tirato, gli altri aspettano la sua scelta (PacketCodes.selectedTrick)
                    scoreSubmitted = true;
                    if (turn == ownIndex)
                    {
                        selectTrick.showSelectTrick(filteredCombination);
                    }
                }
                else
                {
                    StartCoroutine(co_submitTrick(table.cards.ToArray(), score[lastTrick], scoreSubmittedInterval));
                }

            }
            else
            {
                if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
                {
                    scoreSubmitted = true;
                    if (turn == ownIndex)
                    {
                        selectTrick.showSelectTrick(combination);
                    }
                }

                else
                {
                    StartCoroutine(co_submitTrick(table.cards.ToArray(), score[lastTrick], scoreSubmittedInterval));
                }

            }
        }
    }

    /// <summary>
    /// Sends the chosen capture as codes suit * 10 + value at keys 1, 2, 3 and so on, then plays it
    /// locally for the seat on turn; for example suit 2 and value 7 become 27. The receiver reads
    /// keys from 1 until one is missing, so numbering must stay contiguous.
    /// </summary>
    public void trickSelected(Card[] cardSelected)
    {
        using (RTData trick = RTData.Get())
        {
            for (int i = 0; i < cardSelected.Length; i++)
            {
                trick.SetInt((uint)(i + 1), cardSelected[i].suit * 10 + cardSelected[i].value);
            }
            GameSparksManager.instance.sendPacket(PacketCodes.selectedTrick, GameSparksRT.DeliveryIntent.RELIABLE, trick);
        }
        StartCoroutine(co_submitTrick(cardSelected, score[turn], scoreSubmittedInterval));
    }

    //funzione che assegna le carte dopo che le hai prese
    IEnumerator co_submitTrick(Card[] cardsTrick, Deck score, float interval)
    {
        // A scopa is disallowed only in GameMode.mode 1 when the last captured card has value 0.
        bool scopaPossible = false;
        if (cardsTrick.Last().value != 0 || (GameMode.mode != 1))
        {
            scopaPossible = true;
        }



        // Setting this at the start stops evaluating from starting a second submission while the
        // animation runs.
        scoreSubmitted = true;
        float startTime = Time.time;

        foreach (Card card in cardsTrick)
        {
            // Sorting order 41 draws the captured cards above the other cards during the
            // animation.
            card.transform.GetComponent<SpriteRenderer>().sortingOrder = 41;
        }



        // The interval is split into a quarter held still, a quarter scaling to scaleCardScored,
        // and a half held still; with interval 2 that is 0.5, 0.5 and 1 second.
        while (((Time.time - startTime) < interval / 4))
        {
            yield return null;
        }

        for (int i = 0; i < cardsTrick.Length; i++)
        {
            cardsTrick[i].transform.parent = submittedScore.transform;

        }

        startTime = Time.time;
        Vector3 initialScale = cardsTrick[0].transform.localScale;

        while (((Time.time - startTime) < interval / 4))
        {
            foreach (Card c in cardsTrick)
            {
                c.transform.localScale = Vector3.Lerp(initialScale, Vector3.one * scaleCardScored, (Time.time - startTime) / (interval / 4));
            }

            yield return null;
        }
        
        // Checked after the captured cards have left the table; an empty table counts as a scopa
        // only while cards remain in hands, so the last throw of a hand never scores one.
        if (table.cards.Count == 0 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count) > 0 && scopaPossible)
        {
            
            score.scopa += 1;
            CameraShaker.Instance.ShakeOnce(2f, 10f, 0f, 2f);
            AudioManager.instance.PlaySingle(AudioManager.instance.explosion);
        }
        startTime = Time.time;
        while (((Time.time - startTime) < 2*interval / 4))
        {
            yield return null;
        }


        for (int i = 0; i < cardsTrick.Length; i++)
        {
            // The card with value 6 and suit 3 triggers the "Settebello!!!" text, except on the
            // last throw of a hand.
            if (cardsTrick[i].value == 6 && cardsTrick[i].suit == 3 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count) > 0)
            {
                FindObjectOfType<UI>().startTextAnim("Settebello!!!");
                AudioManager.instance.PlaySingle(AudioManager.instance.slap);
            }


            cardsTrick[i].transform.parent = score.transform;
        }

        // The capture sound plays only if no other effect, such as the explosion or slap, is still
        // playing.
        if (!AudioManager.instance.efxSource.isPlaying)
        {
            AudioManager.instance.PlaySingle(AudioManager.instance.cardTrick);
        }

        if (table.cards.Count == 0 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count) > 0 && scopaPossible)
        {
            FindObjectOfType<UI>().startTextAnim("Scopa!!!");
        }

        // With cards left in hands the turn advances one seat; otherwise the hand ends and scoring
        // is prepared.
        if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
        {
            turn = GUtils.increaseIndex(turn, 1);

            gameState = GameState.turn;
        }
        else
        {
            // Waits until all 40 cards have reached the per-seat score decks, since the last table
            // cards may still be moving there.
            while (this.score[0].cards.Count + this.score[1].cards.Count + this.score[2].cards.Count + this.score[3].cards.Count < 4 * cardsByPlayer)
            {
                yield return null;
            }

            // Seats 0 and 2 merge into finishScore1 and seats 1 and 3 into finishScore2; per-seat
            // scopa counts are summed into the team decks and then zeroed.
            foreach (Card card in this.score[0].cards)
            {
                card.transform.parent = finishScore1.transform;
            }

            foreach (Card card in this.score[2].cards)
            {
                card.transform.parent = finishScore1.transform;
            }

            foreach (Card card in this.score[1].cards)
            {
                card.transform.parent = finishScore2.transform;
            }

            foreach (Card card in this.score[3].cards)
            {
                card.transform.parent = finishScore2.transform;
            }

            finishScore1.scopa = this.score[0].scopa + this.score[2].scopa;
            finishScore2.scopa = this.score[1].scopa + this.score[3].scopa;

            foreach (Deck playerScore in this.score)
            {
                playerScore.scopa = 0;
            }

            gameState = GameState.finish;


        }

    }

    //funzione che effettua la mossa dopo che l'hai selezionata
    void pickMove()
    {

        foreach (Card card in hand[turn].cards)
        {

            if (Input.GetMouseButton(0))
            {

                if (card.GetComponent<BoxCollider2D>().bounds.Contains((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                {

                    AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);

                    using (RTData cardIndex = RTData.Get())
                    {
                        cardIndex.SetInt((uint)cardIndices.cardIndex, card.suit * 10 + card.value);
                        GameSparksManager.instance.sendPacket(PacketCodes.thrownCard, GameSparksRT.DeliveryIntent.RELIABLE, cardIndex);
                    }

                   
                    card.transform.parent = table.transform;

                    cardThrown = true;
                    break;

                }
            }
        }



    }

    //coroutine della distribuzione
    IEnumerator distributeCards(float waitTime)
    {
        // Deals 10 cards to each seat, beginning at offset 0 from starter, waiting waitTime
        // between cards, so dealing lasts 40 times waitTime.
        for (int i = 0; i < hand.Length; i++)
        {
            for (int j = 0; j < cardsByPlayer; j++)
            {
                // Always takes deck.cards[0], so the loop depends on each move to a hand removing
                // that card from the deck's list.
                deck.cards[0].transform.parent = hand[GUtils.increaseIndex(i, starter)].transform;
                yield return new WaitForSeconds(waitTime);
            }
        }

    }

    /// <summary>
    /// Marks the local player ready for the next hand; if every peer has already sent nextRound,
    /// the reset runs here, otherwise the finish state runs it when the last packet arrives.
    /// </summary>
    void onContinueButtonClick()
    {
        GameSparksManager.instance.sendPacket(PacketCodes.nextRound, GameSparksRT.DeliveryIntent.RELIABLE, null);
        nextRoundSend = true;

        if (nextRoundReceived)
        {
            if (matchFinished)
            {
                isFinished = false;
                cardsDistributed = false;
                matchFinished = false;
                finishScore1.destroyCards();
                finishScore2.destroyCards();
                parziale1 = 0; parziale2 = 0;
                manoNumber = 0;

                StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));

                gameState = GameState.matchingDeck;

            }
            else
            {
                isFinished = false;
                cardsDistributed = false;
                finishScore1.destroyCards();
                finishScore2.destroyCards();
                manoNumber++;

                StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));

                gameState = GameState.matchingDeck;
            }
        }

    }

    /// <summary>
    /// After a finished match the menu button goes straight to scene 0 and sets the client offline;
    /// during play it asks for confirmation first.
    /// </summary>
    void onMenuButtonClick()
    {
        if (matchFinished)
        {
            SceneManager.LoadScene(0);
            GameSparksManager.instance.onlineState = 0;
        }
        else
        {
            popup.showPopup("Sei sicuro di voler abbandonare la partita?",
                 "NO", "SI",
                 Popup.onNoClick, Popup.onYesClick);
        }
       
          
    }

    /// <summary>
    /// The three check methods each AND their per-seat array into the aggregate flag; because the
    /// local seat is pre-set true, they wait only for the other three peers.
    /// </summary>
    void checkTurnReceived()
    {
        bool turnReceived = true;

        for (int i = 0; i < turnsReadyReceived.Length; i++)
        {
            if (!turnsReadyReceived[i])
            {
                turnReceived = false;
            }
        }

        turnReadyReceived = turnReceived;
    }

    void checkOpponentReady()
    {
        bool allReady = true;

        for (int i = 0; i < opponentsReady.Length; i++)
        {
            if (!opponentsReady[i])
            {
                allReady = false;
            }
        }

        opponentReady = allReady;
    }

    void checkNextRound()
    {
        bool nextRound = true;

        for (int i = 0; i < nextRoundsReceived.Length; i++)
        {
            if (!nextRoundsReceived[i])
            {
                nextRound = false;
            }
        }

        nextRoundReceived = nextRound;
    }

    /// <summary>
    /// Mirrors sendStartingInfo: keys 1 to 40 hold Vector2(suit, value) in deck order, overwriting
    /// the freshly made cards so every client ends up with the dealer's shuffled order.
    /// </summary>
    void buildDeck(RTPacket _packet)
    {
        deck.make();

        for (uint i = 0; i < 4 * cardsByPlayer; i++)
        {
            Vector2 cardValue = (Vector2)_packet.Data.GetVector2(i + 1);
            deck.cards[(int)i].suit = (int)cardValue.x;
            deck.cards[(int)i].value = (int)cardValue.y;

        }

    }

    /// <summary>
    /// Rotates the seat objects so that offset j from the local seat takes the original placement
    /// of object j; positions are first copied into temporary objects so no slot reads a value that
    /// was already moved. Hands, turn markers and score decks are rotated this way, score decks by
    /// position only.
    /// </summary>
    void setGameObjectsLayout()
    {
        GameObject[] temp = new GameObject[4];

        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = new GameObject();
        }

        for (int j = 0; j < 4; j++)
        {
            temp[j].transform.position = hand[j].transform.position;
            temp[j].transform.rotation = Quaternion.Euler(hand[j].gameObject.transform.rotation.eulerAngles);

        }


        for (int j = 0; j < temp.Length; j++)
        {
            hand[GUtils.increaseIndex(ownIndex, j)].transform.position = temp[j].transform.position;
            hand[GUtils.increaseIndex(ownIndex, j)].transform.rotation = Quaternion.Euler(temp[j].transform.rotation.eulerAngles);

        }


        for (int j = 0; j < 4; j++)
        {
            temp[j].transform.position = turnoPos[j].transform.position;
            temp[j].transform.rotation = Quaternion.Euler(turnoPos[j].gameObject.transform.rotation.eulerAngles);

        }


        for (int j = 0; j < temp.Length; j++)
        {
            turnoPos[GUtils.increaseIndex(ownIndex, j)].transform.position = temp[j].transform.position;
            turnoPos[GUtils.increaseIndex(ownIndex, j)].transform.rotation = Quaternion.Euler(temp[j].transform.rotation.eulerAngles);

        }


        for (int j = 0; j < 4; j++)
        {
            temp[j].transform.position = score[j].gameObject.transform.position;

        }


        for (int j = 0; j < temp.Length; j++)
        {
            score[GUtils.increaseIndex(ownIndex, j)].transform.position = temp[j].transform.position;
        }



        // The local hand is laid out as one row of 10 unflipped cards; the three other hands use
        // two rows, flipped, with small height and rotation offsets.
        hand[ownIndex].row = 1;
        hand[ownIndex].columns = cardsByPlayer;
        hand[ownIndex].width = 17;
        hand[ownIndex].deltaWidth = 1.7f;
        hand[ownIndex].handType = 0;
        hand[ownIndex].deltaRot = 0;
        hand[ownIndex].deltaHeigth = 0;
        hand[ownIndex].flip = false;


        hand[GUtils.increaseIndex(ownIndex, 1)].row = 2;
        hand[GUtils.increaseIndex(ownIndex, 1)].columns = cardsByPlayer;
        hand[GUtils.increaseIndex(ownIndex, 1)].width = 3;
        hand[GUtils.increaseIndex(ownIndex, 1)].deltaWidth = 4;
        hand[GUtils.increaseIndex(ownIndex, 1)].deltaHeigth = 0.05f;
        hand[GUtils.increaseIndex(ownIndex, 1)].deltaRot = -5;
        hand[GUtils.increaseIndex(ownIndex, 1)].handType = 0;
        hand[GUtils.increaseIndex(ownIndex, 1)].flip = true;


        hand[GUtils.increaseIndex(ownIndex, 2)].row = 2;
        hand[GUtils.increaseIndex(ownIndex, 2)].columns = cardsByPlayer;
        hand[GUtils.increaseIndex(ownIndex, 2)].width = 3;
        hand[GUtils.increaseIndex(ownIndex, 2)].deltaWidth = 4;
        hand[GUtils.increaseIndex(ownIndex, 2)].deltaHeigth = 0.05f;
        hand[GUtils.increaseIndex(ownIndex, 2)].deltaRot = 5;
        hand[GUtils.increaseIndex(ownIndex, 2)].handType = 0;
        hand[GUtils.increaseIndex(ownIndex, 2)].flip = true;

        hand[GUtils.increaseIndex(ownIndex, 3)].row = 2;
        hand[GUtils.increaseIndex(ownIndex, 3)].columns = cardsByPlayer;
        hand[GUtils.increaseIndex(ownIndex, 3)].width = 3;
        hand[GUtils.increaseIndex(ownIndex, 3)].deltaWidth = 4;
        hand[GUtils.increaseIndex(ownIndex, 3)].deltaHeigth = 0.05f;
        hand[GUtils.increaseIndex(ownIndex, 3)].deltaRot = -5;
        hand[GUtils.increaseIndex(ownIndex, 3)].handType = 0;
        hand[GUtils.increaseIndex(ownIndex, 3)].flip = true;


    }

    /// <summary>
    /// Dispatches by opcode; the sender's seat comes from findIndexByPeer and indexes the per-seat
    /// readiness arrays.
    /// </summary>
    public void OnPacketReceived(RTPacket _packet)
    {

        if (_packet.OpCode == PacketCodes.matchReady)
        {
            //segna come pronto il giocatore che ha inviato il pacchetto
            opponentsReady[GameSparksManager.instance.findIndexByPeer(_packet.Sender)] = true;
        }
        else if (_packet.OpCode == PacketCodes.startingInfo)
        {
            buildDeck(_packet);
            // The starter is read from key 41, right after the 40 card keys written by
            // sendStartingInfo.
            starter = (int)_packet.Data.GetInt(41);
            gameState = GameState.gameSetup;

        }
        else if (_packet.OpCode == PacketCodes.turnReady)
        {
            turnsReadyReceived[GameSparksManager.instance.findIndexByPeer(_packet.Sender)] = true;
        }
        else if (_packet.OpCode == PacketCodes.thrownCard)
        {
            int senderIndex = GameSparksManager.instance.findIndexByPeer(_packet.Sender);
            int? playedCode = _packet.Data.GetInt((uint)cardIndices.cardIndex);

            // A throw is ignored unless it comes from a valid seat, that seat is on turn, and a
            // card code is present.
            if (senderIndex < 0 || senderIndex >= hand.Length || senderIndex != turn || playedCode == null)
            {
                return;
            }

            // The card is found by the same suit * 10 + value code that pickMove sends; a code not
            // in the sender's hand is ignored.
            int cardPosition = hand[senderIndex].cards.FindIndex(c => c.suit * 10 + c.value == playedCode);

            if (cardPosition < 0 || cardPosition >= hand[senderIndex].cards.Count)
            {
                return;
            }

            hand[senderIndex].cards[cardPosition].transform.parent = table.transform;

            AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);
            turnReadyReceived = false;
            clearBool(turnsReadyReceived);

            // Switching to evaluating is delayed to the end of the frame through changeState,
            // after the card has been reparented to the table.
            StartCoroutine(changeState(GameState.evaluating));

        }
        else if (_packet.OpCode == PacketCodes.selectedTrick)
        {
            //la presa scelta da chi ha tirato, carta per carta
            Card[] onTable = table.GetComponentsInChildren<Card>();
            List<Card> trick = new List<Card>();
            // Reads codes from key 1 upward until GetInt returns null; First throws
            // InvalidOperationException if no table card matches a code.
            for (uint i = 1; _packet.Data.GetInt(i) is int code; i++)
            {
                trick.Add(onTable.First(c => c.suit * 10 + c.value == code));
            }
            // The capture is credited to the seat on turn, which is the thrower that made the
            // choice.
            StartCoroutine(co_submitTrick(trick.ToArray(), score[turn], scoreSubmittedInterval));
        }
        else if (_packet.OpCode == PacketCodes.nextRound)
        {
            nextRoundsReceived[GameSparksManager.instance.findIndexByPeer(_packet.Sender)] = true;
        }
        

    }

    /// <summary>
    /// Any peer leaving ends the online session; during a hand the popup only offers a return to
    /// scene 0, while on the end-of-hand screen only a status message is shown and continue is
    /// disabled by the finish state.
    /// </summary>
    public void playerDisconnected(int peer)
    {
        gameDisconnected = true;

        GameSparksManager.instance.disconnect();
        GameSparksManager.instance.onlineState = 0;

        if (!isFinished)
        {
            popup.showPopup(GameSparksManager.instance.GetSessionInfo().GetPlayerList()[GameSparksManager.instance.findIndexByPeer(peer)].displayName + " si è disconnesso.", "Esci",
                            delegate {
                                SceneManager.LoadScene(0);
                            });
        }
        else
        {
            onlineStatusMessage.text = GameSparksManager.instance.GetSessionInfo().GetPlayerList()[GameSparksManager.instance.findIndexByPeer(peer)].displayName + " si è disconnesso.";
            onlineStatusMessage.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Waits for the end of the current frame before changing gameState.
    /// </summary>
    IEnumerator changeState(GameState state)
    {
        yield return new WaitForEndOfFrame();
        gameState = state;
    }

    /// <summary>
    /// Writes each deck card as Vector2(suit, value) at keys 1 to 40 and the starter at the next
    /// key, which buildDeck and the starter read on the receiving side expect.
    /// </summary>
    void sendStartingInfo(int _starter)
    {
        using (RTData info = RTData.Get())
        {
            for (int i = 0; i < deck.cards.Count; i++)
            {

                info.SetVector2((uint)(i + 1), new Vector2(deck.cards[i].suit, deck.cards[i].value));
            }
            info.SetInt((uint)deck.cards.Count + 1, _starter);

            GameSparksManager.instance.sendPacket(PacketCodes.startingInfo, GameSparksRT.DeliveryIntent.RELIABLE, info);
        }
    }

    /// <summary>
    /// Resets a per-seat array for the next handshake, leaving only the local seat true.
    /// </summary>
    void clearBool(bool[] b)
    {
        for (int i = 0; i < b.Length; i++)
        {
            if (i == ownIndex)
            {
                b[i] = true;
            }
            else
            {
                b[i] = false;
            }
        }
    }

    /// <summary>
    /// Sorts the local hand by card value only, using Array.Sort with the values as keys and the
    /// cards as items; the cards are detached and reattached in sorted order so their sibling order
    /// follows the new list.
    /// </summary>
    void sortCards()
    {
        Card[] group = hand[ownIndex].cards.ToArray();
        int[] numbers = new int[cardsByPlayer];

        int j = 0;

        foreach (Card card in group)
        {
            numbers[j] = card.value;
            j++;
        }

        foreach (Card card in group)
        {
            card.transform.SetParent(null);
        }

        Debug.Log(numbers);

        System.Array.Sort(numbers, group);

        hand[ownIndex].cards = group.ToList();

        Debug.Log(numbers);

        foreach (Card card in group)
        {
            card.transform.SetParent(hand[ownIndex].transform);
        }
    }


}
