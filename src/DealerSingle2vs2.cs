/*
 * Runs a four-seat match as a state machine stepped in Update. gameSetup builds, shuffles and
 * deals the deck, and sortCards orders seat 0's hand. turn takes a mouse move from seat 0 or a
 * delayed AI move, and evaluating passes the last table card to GUtils.evaluateTrick. submitTrick
 * picks the capture; co_submitTrick animates it, counts scopa, and either passes the turn or, once
 * every hand is empty, merges the piles into finishScore1 (seats 0, 2) and finishScore2 (seats 1,
 * 3). finish adds the points and checks winScore.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Class che gestisce il flusso della partita in cui voi contro il computer e il vostro compagno ( team-> <Tu;Pc2> <PcAvversario;PcCompagno>)
/// </summary>
public class DealerSingle2vs2 : MonoBehaviour
{
    /// <summary>
    /// Set once the deck is built and shuffled for a hand. It is cleared in the turn state so the
    /// next gameSetup rebuilds the deck.
    /// </summary>
    private bool deckMade;
    /// <summary>
    /// Set when the deal coroutine starts. Only the continue button clears it, so a new hand waits
    /// for that click.
    /// </summary>
    private bool cardsDistributed;

    /// <summary>
    /// Numero di carte distribuite a ciascun giocatore
    /// </summary>
    public const int cardsByPlayer = 10;

    /// <summary>
    /// Il deck della partita da cui estrare le carte
    /// </summary>
    public Deck deck;

    /// <summary>
    /// Un oggetto GameObject che contiene le carte dei player
    /// </summary>
    public GameObject hands;
    /// <summary>
    /// La mano delle carte
    /// </summary>
    public Hand[] hand;

    /// <summary>
    /// Un oggetto GameObject che contiene le carte
    /// </summary>
    public GameObject scores;
    /// <summary>
    /// Il "mazzetto" delle carte prese
    /// </summary>
    public Deck[] score;
    /// <summary>
    /// Il punteggio della mano del team 1
    /// </summary>
    public Deck finishScore1;
    /// <summary>
    /// Il punteggio della mano del team 2
    /// </summary>
    public Deck finishScore2;
    /// <summary>
    /// Dove vengono mostrate le carte prese prima di spostarle nel "mazzetto"
    /// </summary>
    public Hand submittedScore;

    /// <summary>
    /// Cards on the table. evaluating treats the last card as the one just thrown and the rest as
    /// the table it plays against.
    /// </summary>
    public Hand table;

    /// <summary>
    /// es.gameState == gameSetup
    /// </summary>
    public GameState gameState;

    /// <summary>
    /// Seat the deal starts from. It is random for the first hand of a match, then moves on one
    /// seat each hand.
    /// </summary>
    public int starter;
    /// <summary>
    /// Seat whose move is awaited. Seat 0 is the human and the only seat read from the mouse.
    /// </summary>
    public int turn;

    public float cardDistributionWaitTime;

    /// <summary>
    /// Set when a card reaches the table. The next unpaused frame without animation moves to
    /// evaluating, which clears it.
    /// </summary>
    private bool cardThrown;
    private AIsingle2vs2 ai;
    public float aiWaitingMax;
    public float aiWaitingMin;
    /// <summary>
    /// aiActivating marks the delay coroutine as running, and aiActivated marks it done so the next
    /// aiMove throws. Both are cleared after the throw.
    /// </summary>
    private bool aiActivated;
    private bool aiActivating;
    /// <summary>
    /// Total length of the capture animation in seconds: a quarter pause, a quarter of scaling,
    /// then half holding.
    /// </summary>
    public float scoreSubmittedInterval;
    /// <summary>
    /// While true, evaluating does nothing. It is set when a capture starts or the human is offered
    /// a choice, and cleared by the next turn frame.
    /// </summary>
    private bool scoreSubmitted;
    public float scaleCardScored;
    SelectTrick selectTrick;
    /// <summary>
    /// Seat of the latest capture, which receives the cards left on the table after the last throw.
    /// </summary>
    int lastTrick;

    /// <summary>
    /// Numero della mano, 0 è la prima mano e cosi via
    /// </summary>
    int manoNumber;

    /// <summary>
    /// Score totale team1
    /// </summary>
    int parziale1;
    /// <summary>
    /// Score totale team2
    /// </summary>
    int parziale2;

    /// <summary>
    /// Se la mano è finita o no
    /// </summary>
    bool isFinished;

    /// <summary>
    /// Il canvas del punteggio finale
    /// </summary>
    public FinishCanvas finishCanvas;
    /// <summary>
    /// Il pulsante "continua" del canvas
    /// </summary>
    public Button continueButton;
    /// <summary>
    /// Il pulsante "menu" del canvas
    /// </summary>
    public Button menuButton;
    /// <summary>
    /// Il punteggio della partita
    /// </summary>
    public int winScore;

    /// <summary>
    /// se la partita è finita o no
    /// </summary>
    bool matchFinished;

    /// <summary>
    /// se ci troviamo nel menu pause o no
    /// </summary>
    public bool pause;

    /// <summary>
    /// Il menù delle impostazioni
    /// </summary>
    public SettingsMenu settingsMenu;

    /// <summary>
    /// LO sfondo durante le scelte delle scope o dell'uscita dal gioco
    /// </summary>
    public Popup popup;
    /// <summary>
    /// l'oggetto del ui con le caratteristiche del giocatore
    /// </summary>
    public PlayersInfo playersInfo;

    /// <summary>
    /// Il codice della Ui dietro il gioco
    /// </summary>
    public UI ui;

    /// <summary>
    /// La lista dei nomi disponibili
    /// </summary>
    public List<string> nameList;

    /// <summary>
    /// I nomi che comporranno la partita
    /// </summary>
    public string[] playerNames;

    /// <summary>
    /// Il file con dentro i nomi
    /// </summary>
    public TextAsset namesFile;

    // Use this for initialization
    void Start()
    {
        deckMade = false;
        gameState = GameState.gameSetup;
        // Seat index follows child order, so hand[i] and score[i] match only if both parents list
        // their seats in the same order.
        hand = hands.GetComponentsInChildren<Hand>();
        score = scores.GetComponentsInChildren<Deck>();
        cardThrown = false;
        ai = FindObjectOfType<AIsingle2vs2>();
        aiActivated = false;
        aiActivating = false;
        selectTrick = FindObjectOfType<SelectTrick>();
        lastTrick = 0;

        //Setta la partita
        parziale1 = 0;
        parziale2 = 0;
        manoNumber = 0;
        isFinished = false;

        continueButton.onClick.AddListener(onContinueButtonClick);
        menuButton.onClick.AddListener(onMenuButtonClick);

        matchFinished = false;
        pause = false;

        loadNames();

        // Seat 0 is always the human. The other three names are drawn without replacement, so the
        // names file needs at least three entries.
        playerNames = new string[4];
        playerNames[0] = "Tu";
        for(int i = 1; i < 4; i++)
        {
            // Choose a random number
            int k = Random.Range(0, nameList.Count);
            playerNames[i] = nameList[k];
            nameList.RemoveAt(k);
        }

        // Replaces any winScore set in the Inspector with the value held by GameMode.
        winScore = GameMode.winScore;
    }

    // Update is called once per frame
    void Update()
    {
        //--PauseMode--
        if (GUtils.isTagGroupActive("SubMenu1") || GUtils.isTagGroupActive("SubMenu2"))
        {
            pause = true;
        }
        else
            pause = false;
        //-------------

        //Mostra le informazioni dei giocatori
        playersInfo.setInfo(playerNames, 
                            new int[] { score[0].scopa, score[1].scopa, score[2].scopa, score[3].scopa },
                            parziale1, parziale2, "Tu", "Avversario");

        //---Stati di gioco---
        switch (gameState)
        {
            // Setup spreads over frames that each wait for card animations. One frame builds the
            // deck and picks the starter, a later one starts the deal, and a later one sets hand
            // types and moves on.
            case GameState.gameSetup:
                ui.gameObject.SetActive(true);
                if (!isAnimating())
                {
                    if (!deckMade)
                    {
                        //Crea il mazzo
                        deck.make();
                        Deck.shuffle(deck.cards, deck.gameObject);
                        deckMade = true;

                        //decide il mescolatore
                        if (manoNumber == 0)
                            starter = UnityEngine.Random.Range(0, 4);
                        else
                            starter = GUtils.increaseIndex(starter, 1);

                        //decide il turno
                        turn = starter;
                    }
                    else if (!cardsDistributed)
                    {
                        // Set before the coroutine starts, so later frames go to the final branch,
                        // which still waits for isAnimating to be false.
                        cardsDistributed = true;

                        // The dealing sound plays at 2.5 times pitch. Pitch returns to 1 and the
                        // sound stops when setup ends.
                        AudioManager.instance.efxSource.pitch = 2.5f;
                        AudioManager.instance.PlaySingle(AudioManager.instance.distributeCards);
                        StartCoroutine(distributeCards(cardDistributionWaitTime));
                    }
                    else
                    {
                        hand[0].handType = 2;
                        hand[1].handType = 1;
                        hand[2].handType = 1;
                        hand[3].handType = 1;

                        // Empties the zeroProbCards lists so guesses from the previous hand are
                        // dropped.
                        ai.aiInitialize();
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
            case GameState.turn:
                if (!pause)
                {
                    // Cleared on every turn frame so a finished capture does not block the next
                    // evaluating step, and so the next setup rebuilds the deck.
                    scoreSubmitted = false;
                    deckMade = false;

                    if (!isAnimating())
                    {
                        // A thrown card is evaluated only after its move to the table stops
                        // animating, because isAnimating is checked first.
                        if (!cardThrown)
                        {
                            if (turn == 0)
                            {
                                //mossa del giocatore umano
                                pickMove();
                            }
                            else
                            {
                                //mossa del giocatore ai
                                aiMove();
                            }
                        }
                        else
                        {
                            gameState = GameState.evaluating;
                        }
                    }
                }
                break;
            //In questo stato c'è la logica associata alla presa delle carte es. verifica prese multiple, prese scopa etc.
            case GameState.evaluating:
                cardThrown = false;
                if (!scoreSubmitted)
                {
                    // GetRange(0, Count - 1) is the table before the throw and Last() is the
                    // thrown card. The table holds at least that card here.
                    submitTrick(GUtils.evaluateTrick(table.cards.ToList<Card>().GetRange(0, table.cards.Count - 1), table.cards.Last()), turn);
                }
                break;
            //In questo stato avviene il punteggio finale e mostra la schermata di punteggio finale
            case GameState.finish:
                // Waits until co_submitTrick's reparenting has emptied all four seat piles into
                // the team decks. isFinished keeps the hand from being scored twice.
                if (!isAnimating() && !isFinished)
                {
                    if (score[0].cards.Count == 0 && score[1].cards.Count == 0 && score[2].cards.Count == 0 && score[3].cards.Count == 0)
                    {
                        finishCanvas.showFinishCanvas(GUtils.evaluateGame(finishScore1, finishScore2), new int[] {parziale1,parziale2 }, manoNumber, winScore);

                        // Entry [5] of evaluateGame's result is added to the running totals, one
                        // value per team.
                        parziale1 = parziale1 + GUtils.evaluateGame(finishScore1, finishScore2)[5][0];
                        parziale2 = parziale2 + GUtils.evaluateGame(finishScore1, finishScore2)[5][1];

                        // The match ends only when one team is strictly ahead and at or past
                        // winScore. With winScore 11, a score of 12 to 10 ends it, while 12 to 12
                        // plays another hand.
                        if ((parziale1 > parziale2 && parziale1 >= winScore) || (parziale2 > parziale1 && parziale2 >= winScore))
                        {
                            // Applause plays when team 1, the human's team, wins.
                            if (parziale1 > parziale2)
                                AudioManager.instance.PlaySingle(AudioManager.instance.applause);
                            else
                                AudioManager.instance.PlaySingle(AudioManager.instance.sad_trombone);
                            matchFinished = true;
                        }


                        // onContinueButtonClick branches on matchFinished the same way, starting a
                        // new match or the next hand.
                        if (matchFinished)
                        {
                            continueButton.GetComponentInChildren<Text>().text = "Nuova Partita";
                        }
                        else
                        {
                            continueButton.GetComponentInChildren<Text>().text = "Continua";
                        }

                        isFinished = true;
                    }
                }
                break;

        }
        //-------------------------

        //---------------------
        if (Input.GetKeyUp(KeyCode.Escape) && !pause)
        {
            // Escape asks for confirmation only when no sub menu is open.
            popup.showPopup("Sei sicuro di voler abbandonare la partita?", 
                            "NO", 
                            "SI", 
                            Popup.onNoClick, 
                            Popup.onYesClick);
        }
        //---------------------
        if (gameState == GameState.turn)
        {
            FindObjectOfType<PlayerIndicator>().turn = turn;
        }
        else
        {
            FindObjectOfType<PlayerIndicator>().turn = -1; //non si vedrà perchè non esiste un -1
        }
    }
    /// <summary>
    /// Scans every Card in the scene on each call and returns true while any is flipping, moving or
    /// rotating. The state machine uses it as a gate before each step.
    /// </summary>
    bool isAnimating()
    {
        Card[] cards = FindObjectsOfType<Card>();

        foreach (Card c in cards)
        {
            if (c.isFlipping || c.isMoving || c.isRotating)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Decides what a throw captures. With no combination the turn passes, and with one combination
    /// it is taken. With several, the human chooses through selectTrick and an AI seat takes
    /// maximumScoreComb, from the two-card tricks when more than one exists. When no card is left
    /// in any hand, the whole table goes to lastTrick instead.
    /// </summary>
    void submitTrick(Combination combination, int player)
    {
        //Vengono contate solo le "coppie"
        Combination filteredCombination = new Combination();
        // Keeps only tricks whose array holds exactly two cards. setMaximumScoreComb then picks
        // the best among them.
        filteredCombination.comb = new List<Card[]>();
        foreach (Card[] trick in combination.comb)
            if (trick.Length == 2)
                filteredCombination.comb.Add(trick);
        filteredCombination.setMaximumScoreComb();

        if (combination.comb.Count == 0)
        {
            // The four hands sum to zero only after the last throw of the hand.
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
            // Recorded before the end-of-hand check so that, on the last throw, the table sweep
            // goes to this seat.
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
                    if (turn == 0)
                    {
                        // Set before the choice is shown so evaluating does not call submitTrick
                        // again while the player decides. trickSelected starts the capture later.
                        scoreSubmitted = true;
                        selectTrick.showSelectTrick(filteredCombination);
                    }
                    else
                    {
                        StartCoroutine(co_submitTrick(filteredCombination.maximumScoreComb, score[player], scoreSubmittedInterval));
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
                    if (turn == 0)
                    {
                        scoreSubmitted = true;
                        selectTrick.showSelectTrick(combination);
                    }
                    else
                    {
                        StartCoroutine(co_submitTrick(combination.maximumScoreComb, score[player], scoreSubmittedInterval));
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
    /// Captures the trick the human picked into the pile of the current turn, so turn must still
    /// point at that seat.
    /// </summary>
    public void trickSelected(Card[] cardSelected)
    {
        StartCoroutine(co_submitTrick(cardSelected, score[turn], scoreSubmittedInterval));
    }

    //aggiungi le carte alla presa e controlla se c'è scopa
    IEnumerator co_submitTrick(Card[] cardsTrick, Deck score, float interval)
    {
        // Scopa counts unless GameMode.mode is 1 and the trick's last card has value 0. NextState
        // applies the same rule.
        bool scopaPossible = false;

        if (cardsTrick.Last().value != 0 || GameMode.mode != 1)
            scopaPossible = true;

        // Set here because only the selection branches of submitTrick set it before this coroutine
        // starts.
        scoreSubmitted = true;

        float startTime = Time.time;

        foreach (Card card in cardsTrick)
        {
            card.transform.GetComponent<SpriteRenderer>().sortingOrder = 41;
        }

        // With interval 2, the cards pause for 0.5 s, scale up for 0.5 s, then hold for 1 s before
        // going to the pile.
        while (Time.time - startTime < (interval / 4))
        {
            yield return null;
        }

        for (int i = 0; i < cardsTrick.Length; i++)
        {
            // Under submittedScore the cards are skipped by MainCameraSingle2vs2's per-frame
            // rescale, so the scaling below is kept.
            cardsTrick[i].transform.parent = submittedScore.transform;
        }

        startTime = Time.time;

        // All cards start from the first card's scale, which MainCameraSingle2vs2 keeps at
        // cardScale for cards outside submittedScore.
        Vector3 initialScale = cardsTrick[0].transform.localScale;

        while (Time.time - startTime < (interval / 4))
        {
            foreach (Card card in cardsTrick)
            {
                card.transform.localScale = Vector3.Lerp(initialScale, Vector3.one * scaleCardScored, (Time.time - startTime) / (interval / 4));
            }
            yield return null;
        }

        // A scopa needs an empty table and cards still in some hand, so the sweep after the last
        // throw never counts.
        if (table.cards.Count == 0 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0) && scopaPossible)
        {
            score.scopa++;
            EZCameraShake.CameraShaker.Instance.ShakeOnce(2f, 10f, 0.0f, 2f);
            AudioManager.instance.PlaySingle(AudioManager.instance.explosion);
        }

        startTime = Time.time;

        while (Time.time - startTime < (interval / 4 * 2))
        {
            yield return null;
        }

        for (int i = 0; i < cardsTrick.Length; i++)
        {
            // The Settebello announcement is likewise skipped on the final sweep.
            if (cardsTrick[i].value == 6 && cardsTrick[i].suit == 3 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0))
            {
                FindObjectOfType<UI>().startTextAnim("Settebello!!!");
                AudioManager.instance.PlaySingle(AudioManager.instance.slap);
            }

            // Back under the seat's pile, the cards return to cardScale on the next frame.
            cardsTrick[i].transform.parent = score.transform;
        }

        // The pickup sound plays only when no other effect, such as the scopa explosion, is still
        // playing.
        if (!AudioManager.instance.efxSource.isPlaying)
            AudioManager.instance.PlaySingle(AudioManager.instance.cardTrick);

        if (table.cards.Count == 0 && (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0) && scopaPossible)
        {
            FindObjectOfType<UI>().startTextAnim("Scopa!!!");
        }

        if (hand[0].cards.Count + hand[1].cards.Count + hand[2].cards.Count + hand[3].cards.Count > 0)
        {
            turn = GUtils.increaseIndex(turn, 1);
            gameState = GameState.turn;
        }
        else
        {
            // Waits until all 4 × 10 = 40 cards are counted in the seat piles, so the final sweep
            // has landed before the merge.
            while (this.score[0].cards.Count + this.score[1].cards.Count + this.score[2].cards.Count + this.score[3].cards.Count < 4 * cardsByPlayer)
            { 
                yield return null;
            }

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

            // Team scopa counts are summed before the seat counts are reset for the next hand.
            finishScore1.scopa = this.score[0].scopa + this.score[2].scopa;
            finishScore2.scopa = this.score[1].scopa + this.score[3].scopa;

            foreach (Deck playerScore in this.score)
            {
                playerScore.scopa = 0;
            }

            gameState = GameState.finish;
        }
    }

    /// <summary>
    /// Called on every turn frame for an AI seat. The first call starts activatingAI, and later
    /// calls do nothing until its delay ends. Then the card is thrown and both flags are cleared.
    /// </summary>
    void aiMove()
    {
        if (!aiActivated)
        {
            if (!aiActivating)
                StartCoroutine(activatingAI());
        }
        else
        {
            AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);

            // updateAiProbs calls throwCardUnknownInformation itself, and the card actually thrown
            // comes from a second call.
            updateAiProbs();
            ai.throwCardUnknownInformation(hand[turn]).transform.SetParent(table.transform);
            cardThrown = true;
            aiActivating = false;
            aiActivated = false;
        }
    }

    public void updateAiProbs()
    {
        // Looks for cards in other hands that would take the whole table. If any exist and the
        // AI's choice is not one of them, all are added to zeroProbCards[turn - 1].
        Card thrownCard = ai.throwCardUnknownInformation(hand[turn]);

        List<Card> notOwned = new List<Card>();

        foreach (Hand h in hand)
        {
            // Every hand except the one at GUtils.increaseIndex(turn, -1) is searched.
            if (h != hand[GUtils.increaseIndex(turn, -1)])
                notOwned.AddRange(h.cards);
        }

        List<Card> cardsPossibleOwned = new List<Card>();

        foreach (Card card in notOwned)
        {
            Combination evalCombination = GUtils.evaluateTrick(table.cards, card);

            if (evalCombination.maximumScoreComb != null)
            {
                // A maximum combination one card longer than the table takes every table card.
                if (evalCombination.maximumScoreComb.Length - 1 == table.cards.Count)
                    cardsPossibleOwned.Add(card);
            }
        }

        // aiMove only runs when turn is not 0, so turn - 1 is never -1.
        if (cardsPossibleOwned.Count > 0)
        {
            if (!cardsPossibleOwned.Contains(thrownCard))
                ai.zeroProbCards[turn - 1].AddRange(cardsPossibleOwned);
        }

    }

    /// <summary>
    /// A held mouse button over a card throws it, one card a frame.
    /// </summary>
    void pickMove()
    {
        foreach (Card card in hand[turn].cards)
        {
            if (Input.GetMouseButton(0))
            {
                // Casting the world point to Vector2 sets its z to 0, so the hit test checks the
                // collider on that plane.
                if (card.GetComponent<BoxCollider2D>().bounds.Contains((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                {
                    AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);

                    card.transform.parent = table.transform;
                    cardThrown = true;
                    break;
                }
            }
        }
    }

    IEnumerator activatingAI()
    {
        // Runs once per AI turn. It rebuilds the search tree two levels below the root from the
        // live hands and table, then waits a random time between aiWaitingMin and aiWaitingMax.
        aiActivating = true;

        ai.tree.updateTree(hand, table, turn, 2);

        float startTime = Time.time;
        float waitingTime = Random.Range(aiWaitingMin, aiWaitingMax);

        while (Time.time - startTime < waitingTime)
        {
            yield return null;

        }
        aiActivated = true;
    }

    IEnumerator distributeCards(float waitTime)
    {
        // Gives each seat cardsByPlayer consecutive cards, with seats ordered by
        // GUtils.increaseIndex(i, starter). One card moves every waitTime seconds, so 40 cards at
        // 0.05 s take 2 s.
        for (int i = 0; i < hand.Length; i++)
        {
            for (int j = 0; j < cardsByPlayer; j++)
            {
                // Always takes deck.cards[0], so each move must remove the card from the deck's
                // list before the next one can be reached.
                deck.cards[0].transform.parent = hand[GUtils.increaseIndex(i, starter)].transform;
                yield return new WaitForSeconds(waitTime);
            }
        }
    }

    void onContinueButtonClick()
    {
        // After a finished match, the totals and hand number return to zero, so the next setup
        // picks a random starter. Otherwise manoNumber grows and the starter moves on one seat.
        if (matchFinished)
        {
            isFinished = false;
            cardsDistributed = false;
            matchFinished = false;
            //toglie tutte le carte del team 1 (finishScore1)
            finishScore1.destroyCards();
            //toglie tutte le carte del team 2 (finishScore2)
            finishScore2.destroyCards();
            parziale1 = 0;
            parziale2 = 0;
            manoNumber = 0;
            StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));
            gameState = GameState.gameSetup;
        }
        else
        {
            isFinished = false;
            cardsDistributed = false;
            //toglie tutte le carte del team 1 (finishScore1)
            finishScore1.destroyCards();
            //toglie tutte le carte del team 2 (finishScore2
            finishScore2.destroyCards();
            manoNumber++;
            StartCoroutine(UIanimation.fadeGameObject(FindObjectOfType<FinishCanvas>().gameObject, scoreSubmittedInterval));
            gameState = GameState.gameSetup;
        }

        //setting the prob of show an interstitial ad
        if (UnityEngine.Random.Range(0f, 1f) < 0.7f)
        {
            // Random.Range(0f, 1f) below 0.7 shows the interstitial on about 70% of clicks.
            GoogleADSManager.instance.showInterstitial();
        }
    }

    void onMenuButtonClick()
    {
        // Once the match is over, scene 0 loads at once. During play, leaving is confirmed first.
        if (matchFinished)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            popup.showPopup("Sei sicuro di voler abbandonare la partita?",
                            "NO",
                            "SI",
                            Popup.onNoClick,
                            Popup.onYesClick);
        }
    }

    public void loadNames()
    {
        nameList = namesFile.text.Split('\n').ToList<string>();

        // Cuts the carriage return that ends each line but the last.
        for(int i =0; i < nameList.Count; i++)
            nameList[i] = nameList[i].TrimEnd('\r');
    }

    /// <summary>
    /// Sorts values and cards together with Array.Sort. The cards are then detached and reattached
    /// in that order so the child order matches the new hand[0].cards. Cards of equal value may end
    /// up in either order.
    /// </summary>
    void sortCards()
    {
        // A hand of more than cardsByPlayer cards would overflow cardsValueToSort.
        Card[] cardsToSort = hand[0].cards.ToArray();
        int[] cardsValueToSort = new int[cardsByPlayer];
        int i = 0;
        foreach (Card c in cardsToSort)
        {
            cardsValueToSort[i] = c.value;
            i++;
        }

        foreach (Card c in cardsToSort)
        {
            c.transform.SetParent(null);
        }
        Debug.Log(cardsValueToSort);
        System.Array.Sort(cardsValueToSort, cardsToSort);

        hand[0].cards = cardsToSort.ToList<Card>();
        Debug.Log(cardsValueToSort);

        foreach (Card c in cardsToSort)
        {
            c.transform.SetParent(hand[0].transform);
        }
    }
}
