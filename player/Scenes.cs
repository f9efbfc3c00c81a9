// The host's part: builds scenes 0 (menu), 1 (match against the computer) and 2 (online match)
// in code, as the Unity editor would have saved them: objects, components, field values, tags
// and button wiring.
using EZCameraShake;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each scene is built entirely by these builders: they create objects, add components, set fields
/// and wire button listeners. The components' own Start code runs later, on the frames Host runs,
/// and Shell.start runs two frames after loading the menu so that its Start has run.
/// </summary>
public static class Scenes
{
    // The camera sees 19.2 x 10.8 world units (orthographicSize 5.4 on 16:9); cards are
    // 1.4 x 2.2 at cardScale 1.
    const float cardScale = 1f;
    /// <summary>
    /// This is the one fade time given to Matchmaking, LoginRegistration, PasswordRestore and
    /// FinishCanvas, so all their panels fade at the same speed.
    /// </summary>
    const float fade = 0.3f;

    /// <summary>
    /// The builders are passed as delegates, so a scene is built only when it is loaded. Scenes 1
    /// and 2 share one builder and differ only in the online flag, which picks the dealer and its
    /// fields.
    /// </summary>
    public static void register()
    {
        Host.registerScene(0, menu);
        Host.registerScene(1, () => match(false));
        Host.registerScene(2, () => match(true));
    }

    // ---- helpers ----

    static GameObject obj(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // With no parent the object sits at the scene root. Objects such as the panels made with a
        // null parent rely on this to stay out of another object's hierarchy.
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject placed(string name, GameObject parent, float x, float y, float rotZ)
    {
        GameObject go = obj(name, parent);
        // This sets the world position and rotation after parenting, so the x, y and rotation
        // passed in are screen-space world units, whatever the parent's transform is.
        go.transform.position = new Vector3(x, y, 0);
        go.transform.rotation = Quaternion.Euler(0, 0, rotZ);
        return go;
    }

    static Text text(string name, GameObject parent, string value = "")
    {
        Text t = obj(name, parent).AddComponent<Text>();
        // The default empty text keeps the object out of Shell.show, which skips empty texts,
        // until a component fills it in.
        t.text = value;
        return t;
    }

    static TextMeshProUGUI tmp(string name, GameObject parent, string value = "")
    {
        TextMeshProUGUI t = obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = value;
        return t;
    }

    // A button with its label in a child Text, as Unity's UI button.
    static Button button(string name, GameObject parent, string label, UnityAction onClick = null)
    {
        GameObject go = obj(name, parent);
        Button b = go.AddComponent<Button>();
        // The label child is always named Text. Shell.show prints a button with the text of the
        // Text component it finds in the button or its children, and does not print that child
        // again as its own line.
        text("Text", go, label);
        // A button built without a listener does nothing until a component wires it; the ranking,
        // Continua, Menu and popup buttons are left this way and stored in fields.
        if (onClick != null)
            b.onClick.AddListener(onClick);
        return b;
    }

    static InputField input(string name, GameObject parent)
    {
        return obj(name, parent).AddComponent<InputField>();
    }

    static GameObject panel(string name, GameObject parent, string tag = null)
    {
        GameObject go = obj(name, parent);
        // The CanvasGroup is what faders read and write; FinishCanvas, for example, sets its alpha
        // to 0 before fading the panel in.
        go.AddComponent<CanvasGroup>();
        if (tag != null)
            go.tag = tag;
        return go;
    }

    static AudioClip clip(string name, float length)
    {
        // The clip is silent and mono at 44100 samples a second and is not streamed; its length in
        // seconds becomes samples, so 0.3 s gives 13230 samples and 4 s gives 176400.
        return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
    }

    // ---- persistent managers (scene 0; they keep themselves across scenes) ----

    // Builds them unless they are still alive from an earlier visit of the menu. Scenes 1 and 2
    // call it too, so tests can start a match directly.
    static void managers()
    {
        // A live Settings stands for the whole set, so these managers must always be built
        // together. If one were built elsewhere alone, the others would never be built.
        if (Object.FindObjectOfType<Settings>() != null)
            return;

        // Editor values match the defaults Settings saves on a first run.
        Settings settings = obj("Settings").AddComponent<Settings>();
        settings.musicOnOff = true;
        settings.effectsOnOff = true;
        settings.background = 1;

        CardsSource cards = obj("CardsSource").AddComponent<CardsSource>();
        cards.rows = 4;
        cards.columns = 10;

        GameObject background = obj("BackgroundSource");
        background.AddComponent<Image>();
        background.AddComponent<BackgroundSource>();

        // The AudioManager object carries two AudioSource components.
        GameObject audio = obj("AudioManager");
        AudioManager am = audio.AddComponent<AudioManager>();
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioSource>();
        am.cardSlide = clip("cardSlide", 0.3f);
        am.cardTrick = clip("cardTrick", 0.5f);
        am.slap = clip("slap", 0.6f);
        am.applause = clip("applause", 4f);
        am.sad_trombone = clip("sad_trombone", 3f);
        am.explosion = clip("explosion", 1.5f);
        am.distributeCards = clip("distributeCards", 2f);
        am.pageTurn = clip("pageTurn", 0.4f);

        GameObject gs = obj("GameSparksManager");
        GameSparksManager gsm = gs.AddComponent<GameSparksManager>();
        gs.AddComponent<GameSparksUnity>();
        gsm.idLength = 6;
        gsm.loginAttemptTime = 1f;
        gsm.limitLoginAttempts = 5;
        gsm.loadSceneDelay = 3f;
        // Unity serializes public strings as empty, never null.
        gsm.ownDisplayName = "";
        gsm.ownUserID = "";
        // The matchmaking panel is parented under the GameSparksManager object, so it shares that
        // object's lifetime across scenes.
        matchmaking(gs);

        obj("GoogleADSManager").AddComponent<GoogleADSManager>();

        // The rating panel is a root object, not a child of the menu, and is tagged SubMenu2.
        GameObject rate = panel("RateMyApp", null, "SubMenu2");
        RateMyApp rma = rate.AddComponent<RateMyApp>();
        // GameMode.Start compares the counter with Random.Range(3, 6). On integers the upper bound
        // is exclusive, so the threshold is 3, 4 or 5.
        rma.minRandomTimes = 3;
        rma.maxRandomTimes = 6;
        text("RateMyAppTesto", rate, "Ti piace il gioco? Lascia un voto!");
        // These lambdas read RateMyApp.instance when they are clicked rather than capturing rma,
        // so they act on whichever instance is current at that time.
        button("Vota", rate, "Vota", () => RateMyApp.instance.openPlayStore());
        button("Dopo", rate, "Più tardi", () => RateMyApp.instance.eraseCounter());
        button("Mai", rate, "No, grazie", () => RateMyApp.instance.cancelPopup());
    }

    // The matchmaking panel lives under the persistent GameSparksManager (Matchmaking hides it
    // outside the menu), so there is always exactly one.
    static void matchmaking(GameObject parent)
    {
        GameObject go = panel("Matchmaking", parent, "SubMenu2");
        Matchmaking m = go.AddComponent<Matchmaking>();
        m.fadeInterval = fade;
        m.title = text("MatchmakingTitolo", go);
        m.player1name = tmp("Giocatore1", go);
        m.player2name = tmp("Giocatore2", go);
        m.player3name = tmp("Giocatore3", go);
        m.player4name = tmp("Giocatore4", go);
        m.playersCount = text("GiocatoriMancanti", go);
        // GameSparksManager.instance is also looked up at click time, not when the scene is built.
        button("Annulla", go, "Annulla", () => GameSparksManager.instance.matchmakingCancel());
    }

    static void camera(bool match, GameObject submittedScore)
    {
        GameObject go = obj("MainCamera");
        // Camera.main finds the camera by this tag. Shell.click uses Camera.main to turn a card's
        // world position into the screen point it presses, so card clicks depend on this tag.
        go.tag = "MainCamera";
        // At z = -10 the camera looks toward +z, so everything placed at z = 0 is in front of it.
        go.transform.position = new Vector3(0, 0, -10);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5.4f;
        go.AddComponent<MainCameraRatio>();
        go.AddComponent<CameraShaker>();
        // Only match scenes get the camera component that is given the card scale and the
        // submitted-score hand object. The menu camera only keeps the ratio and shake components.
        if (match)
        {
            MainCameraSingle2vs2 m = go.AddComponent<MainCameraSingle2vs2>();
            m.cardScale = cardScale;
            m.submittedScore = submittedScore;
        }
    }

    // The settings panel, tagged SubMenu1; it hides itself at Start.
    static SettingsMenu settings()
    {
        GameObject go = panel("SettingsMenu", null, "SubMenu1");
        SettingsMenu s = go.AddComponent<SettingsMenu>();
        s.cardsName = text("MazzoNome", go);
        // The arrows and switches are bound as method groups of s, so each settings panel drives
        // its own SettingsMenu instance.
        button("MazzoPrec", go, "<", s.previousCards);
        button("MazzoSucc", go, ">", s.nextCards);
        s.backgroundName = text("SfondoNome", go);
        button("SfondoPrec", go, "<", s.previousBackground);
        button("SfondoSucc", go, ">", s.nextBackground);
        s.musicText = text("MusicaTesto", go);
        button("Musica", go, "Musica", s.switchMusic);
        s.effectsText = text("EffettiTesto", go);
        button("Effetti", go, "Effetti", s.switchEffects);
        button("ChiudiImpostazioni", go, "Chiudi", s.close);
        return s;
    }

    // ---- scene 0: the menu ----

    static void menu()
    {
        camera(false, null);
        managers();

        GameObject menu = obj("Menu");
        UImenu ui = menu.AddComponent<UImenu>();
        GameMode mode = menu.AddComponent<GameMode>();
        ui.userText = tmp("Utente", menu);
        ui.waitingAnim = obj("Attesa", menu);
        // The waiting animation object has a single child text, "...". The object shows in
        // Shell.show whenever UImenu leaves it active.
        text("AttesaTesto", ui.waitingAnim, "...");

        // Panels that block the menu are not its children: UImenu sets the interactable state
        // of every button under it.
        GameObject multi = panel("MultiplayerPanel", null, "SubMenu1");
        // The login component sits on its own root object, and its loginCanvas is built as a child
        // of it further down.
        LoginRegistration login = obj("LoginRegistration").AddComponent<LoginRegistration>();
        // The restore component sits on its canvas, so that closing the canvas runs its OnDisable.
        GameObject pr = panel("passwordRestoreCanvas", null, "SubMenu1");
        PasswordRestore restore = pr.AddComponent<PasswordRestore>();
        SettingsMenu set = settings();

        // The menu's Accedi and the login canvas's ChiudiLogin both call showLogin, so one method
        // serves to open and to close the login.
        ui.loginButton = button("Login", menu, "Accedi", login.showLogin);
        ui.rankingButton = button("Classifica", menu, "Classifica");
        ui.multiplayerButton = button("Multiplayer", menu, "Multiplayer", () => multi.SetActive(true));
        button("Impostazioni", menu, "Impostazioni", set.open);
        // Both rule buttons only write the static GameMode.mode. It persists into the match scene
        // because it is static, not because any object survives.
        button("Classica", menu, "Classica", () => mode.setMode(0));
        button("AssoPigliaTutto", menu, "Asso piglia tutto", () => mode.setMode(1));
        // playSingle sets the static winScore, raises the RateMyApp counter and loads scene 1.
        // Online play instead goes through the multiplayer panel.
        button("Gioca11", menu, "Gioca a 11", () => mode.playSingle(11));
        button("Gioca21", menu, "Gioca a 21", () => mode.playSingle(21));

        // Multiplayer: pick the target, then the matchmaking panel shows.
        button("Online11", multi, "Online a 11", () => { multi.SetActive(false); GameSparksManager.instance.matchmakingRequest("match11"); });
        button("Online21", multi, "Online a 21", () => { multi.SetActive(false); GameSparksManager.instance.matchmakingRequest("match21"); });
        button("ChiudiMultiplayer", multi, "Chiudi", () => multi.SetActive(false));
        // The panel is built active so its children exist, then deactivated. Shell.show and click
        // only see objects active in the hierarchy, so its buttons are hidden until Multiplayer
        // reactivates it.
        multi.SetActive(false);

        login.minPassLength = 6;
        login.fadeInterval = fade;
        login.loginCanvas = panel("loginCanvas", login.gameObject, "SubMenu1");
        login.username = input("Username", login.loginCanvas);
        login.password = input("Password", login.loginCanvas);
        login.infoText = text("LoginInfo", login.loginCanvas);
        button("Accedi", login.loginCanvas, "Accedi", login.login);
        button("PasswordDimenticata", login.loginCanvas, "Password dimenticata?", restore.showPasswordRestore);
        button("ChiudiLogin", login.loginCanvas, "Chiudi", login.showLogin);

        restore.fadeInterval = fade;
        restore.darkGreen = new Color(0f, 0.5f, 0f, 1f);
        restore.passwordRestoreCanvas = pr;
        restore.email = input("Email", pr);
        button("InviaEmail", pr, "Invia token", restore.sendEmail);
        restore.token = input("Token", pr);
        restore.password = input("NuovaPassword", pr);
        restore.confirmPassword = input("ConfermaPassword", pr);
        button("Reimposta", pr, "Reimposta", restore.resetPassword);
        restore.infoText = text("PasswordInfo", pr);
        button("ChiudiPassword", pr, "Chiudi", restore.showPasswordRestore);
    }

    // ---- scenes 1 and 2: a match ----

    // Hand fields as the editor held them (the dealers change handType and, online, the layout).
    static Hand hand(string name, GameObject parent, float x, float y, float rotZ, bool flip, int handType,
                     int columns, float deltaWidth, float width, float deltaRot, float deltaHeigth)
    {
        // Every hand gets the same height, pivot and animation time. Only placement, type and
        // spacing vary between seats.
        Hand h = placed(name, parent, x, y, rotZ).AddComponent<Hand>();
        h.flip = flip;
        h.handType = handType;
        // Here handType 2 yields row 1 and any other type yields row 2. In this scene Hand0, Table
        // and SubmittedScore are type 2, and the three other seats are type 1.
        h.row = handType == 2 ? 1 : 2;
        h.columns = columns;
        h.deltaWidth = deltaWidth;
        h.width = width;
        h.deltaRot = deltaRot;
        h.deltaHeigth = deltaHeigth;
        // Two rows (more cards than columns) are 2.4 apart: heigth/2 per row, centred by pivot.
        h.heigth = 4.8f;
        h.pivot = new Vector2(0.5f, 0.5f);
        h.animationTime = 0.25f;
        // The sorting layer name is the object's own name, so each hand draws on a layer named
        // after it.
        h.sortingLayerName = name;
        return h;
    }

    static Deck deck(string name, GameObject parent, float x, float y, float rotZ, GameObject cardPrefab = null)
    {
        GameObject go = placed(name, parent, x, y, rotZ);
        go.AddComponent<SpriteRenderer>();
        Deck d = go.AddComponent<Deck>();
        d.animationTime = 0.25f;
        // Only the main deck gets the card prefab. The score and finish piles are built with null
        // and only receive cards.
        d.card_prefab = cardPrefab;
        return d;
    }

    static GameObject cardPrefab()
    {
        GameObject card = Host.makePrefab("Card");
        card.AddComponent<SpriteRenderer>();
        // The collider matches the 1.4 x 2.2 card size at cardScale 1.
        card.AddComponent<BoxCollider2D>().size = new Vector2(1.4f, 2.2f);
        // Cards start face down. Shell.cards counts any isFlipped card as coperte and lists only
        // face-up cards by name.
        card.AddComponent<Card>().isFlipped = true;
        return card;
    }

    static void match(bool online)
    {
        managers();
        GameObject prefab = cardPrefab();

        // The dealer comes before the camera, so it reads the mouse in a frame before the camera
        // shake moves the camera.
        GameObject dealerObject = obj("Dealer");
        // Exactly one of these two stays null, and the online branch at the end assigns fields
        // only to the one that was created.
        DealerSingle2vs2 single = null;
        DealerMulti2vs2 multi = null;
        if (online)
            multi = dealerObject.AddComponent<DealerMulti2vs2>();
        else
        {
            single = dealerObject.AddComponent<DealerSingle2vs2>();
            // The AI object exists only in the offline match.
            obj("AI").AddComponent<AIsingle2vs2>();
        }

        // The deck sits in the top-left corner, inside the 9.6 x 5.4 half-extents of the view.
        Deck theDeck = deck("Deck", null, -8.5f, 4.2f, 0, prefab);

        // Seats in turn order: the player at the bottom, then right, top, left.
        GameObject hands = obj("Hands");
        // For each row hand, width equals columns times deltaWidth. For example, Hand0 has 10 x
        // 1.45 = 14.5, Table 7 x 1.6 = 11.2 and SubmittedScore 10 x 1.6 = 16.
        hand("Hand0", hands, 0, -4.2f, 0, false, 2, 10, 1.45f, 14.5f, 0, 0);
        // Each side seat is turned 90, 180 or 270 degrees to face the table, and its rotation
        // matches its turn marker and score pile.
        hand("Hand1", hands, 8.3f, 0, 90, true, 1, 10, 4f, 3f, -5, 0.05f);
        hand("Hand2", hands, 0, 4.2f, 180, true, 1, 10, 4f, 3f, 5, 0.05f);
        hand("Hand3", hands, -8.3f, 0, 270, true, 1, 10, 4f, 3f, -5, 0.05f);
        // Table is a root object rather than a child of Hands, so Hands holds only the four seats.
        Hand table = hand("Table", null, 0, 0.3f, 0, false, 2, 7, 1.6f, 11.2f, 0, 0);

        GameObject scores = obj("Scores");
        // The score piles keep seat order and seat rotations, so Score i belongs to Hand i.
        deck("Score0", scores, 8.5f, -4.2f, 0);
        deck("Score1", scores, 8.5f, 4.2f, 90);
        deck("Score2", scores, 4f, 4.2f, 180);
        deck("Score3", scores, -8.5f, -4.2f, 270);
        // Team piles for the count at the end of a hand, off screen.
        Deck finish1 = deck("FinishScore1", null, -11.5f, 0, 0);
        Deck finish2 = deck("FinishScore2", null, 11.5f, 0, 0);
        Hand submitted = hand("SubmittedScore", null, 0, 0.3f, 0, false, 2, 10, 1.6f, 16f, 0, 0);

        // UI
        GameObject info = obj("PlayersInfo");
        PlayersInfo pi = info.AddComponent<PlayersInfo>();
        // Both arrays are indexed by seat, so names[i] and scopas[i] describe Hand i.
        pi.names = new Text[4];
        pi.scopas = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            pi.names[i] = text("Nome" + i, info);
            pi.scopas[i] = text("Scope" + i, info);
        }
        pi.team1Name = text("Squadra1", info);
        pi.team1Score = text("Punti1", info);
        pi.team2Name = text("Squadra2", info);
        pi.team2Score = text("Punti2", info);

        GameObject indicator = obj("PlayerIndicator");
        indicator.AddComponent<PlayerIndicator>();
        // One marker per seat, in seat order, between the seat and the table.
        float[,] marks = { { 0, -2.6f, 0 }, { 6.6f, 0, 90 }, { 0, 2.6f, 180 }, { -6.6f, 0, 270 } };
        for (int i = 0; i < 4; i++)
            placed("Turno" + i, indicator, marks[i, 0], marks[i, 1], marks[i, 2]).AddComponent<Text>().text = "turno";

        GameObject uiObject = obj("UI");
        UI ui = uiObject.AddComponent<UI>();
        ui.animText = text("Annuncio", uiObject);
        ui.animTime = 1.5f;

        GameObject trick = obj("SelectTrick");
        SelectTrick st = trick.AddComponent<SelectTrick>();
        st.panel = obj("SelectTrickPanel", trick);
        st.buttonPrefab = Host.makePrefab("Presa");
        // The trick-button prefab gets a child Text, so it has the same shape as button() and
        // Shell.show can read its label.
        st.buttonPrefab.AddComponent<Button>();
        GameObject label = Host.makePrefab("Text");
        label.AddComponent<Text>();
        label.transform.SetParent(st.buttonPrefab.transform);

        GameObject finish = panel("FinishCanvas", null);
        FinishCanvas fc = finish.AddComponent<FinishCanvas>();
        fc.fadeInterval = fade;
        // This order must match what FinishCanvas.showFinishCanvas reads: it takes result[5] as
        // the hand total, so Totale must stay sixth.
        string[] rows = { "Scope", "Carte", "Primiera", "Settebello", "Denari", "Totale" };
        fc.team1 = new Text[rows.Length];
        fc.team2 = new Text[rows.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            fc.team1[i] = text(rows[i] + "Tu", finish);
            fc.team2[i] = text(rows[i] + "Avversario", finish);
        }
        fc.total1 = text("PartitaTu", finish);
        fc.total2 = text("PartitaAvversario", finish);
        fc.manoText = text("Mano", finish);
        fc.winScoreText = text("Obiettivo", finish);
        Button continueButton = button("Continua", finish, "Continua");
        // Continua and Menu have no listeners here; they are handed to the dealer, which wires
        // them.
        Button menuButton = button("Menu", finish, "Menu");

        GameObject popupObject = obj("Popup");
        Popup popup = popupObject.AddComponent<Popup>();
        popup.panel = panel("PopupPanel", popupObject, "SubMenu2");
        popup.text = text("PopupTesto", popup.panel);
        popup.noButton = button("PopupNo", popup.panel, "NO");
        popup.yesButton = button("PopupSi", popup.panel, "SI");

        // Each match scene builds its own settings panel and Impostazioni button, separate from
        // the menu's.
        SettingsMenu set = settings();
        button("Impostazioni", null, "Impostazioni", set.open);

        // The online status text is a child of the finish panel and exists only online. Offline
        // the field stays unset because only the online dealer receives it.
        TextMeshProUGUI status = online ? tmp("StatoOnline", finish) : null;

        camera(true, submitted.gameObject);

        if (online)
        {
            multi.deck = theDeck;
            multi.hands = hands;
            multi.scores = scores;
            multi.finishScore1 = finish1;
            multi.finishScore2 = finish2;
            multi.submittedScore = submitted;
            multi.table = table;
            multi.cardDistributionWaitTime = 0.05f;
            multi.scoreSubmittedInterval = 1f;
            // The scale of scored cards is tied to cardScale: 1.3 x 1 = 1.3.
            multi.scaleCardScored = 1.3f * cardScale;
            multi.finishCanvas = fc;
            multi.continueButton = continueButton;
            multi.menuButton = menuButton;
            multi.settingsMenu = set;
            multi.popup = popup;
            multi.playersInfo = pi;
            multi.ui = ui;
            multi.intervalSendMessage = 0.5f;
            multi.cardPrefab = prefab;
            multi.onlineStatusMessage = status;
            multi.turnoPositions = indicator;
        }
        else
        {
            single.deck = theDeck;
            single.hands = hands;
            single.scores = scores;
            single.finishScore1 = finish1;
            single.finishScore2 = finish2;
            single.submittedScore = submitted;
            single.table = table;
            single.cardDistributionWaitTime = 0.05f;
            // Only the offline dealer gets an AI wait range, here 0.5 to 1.2 seconds.
            single.aiWaitingMin = 0.5f;
            single.aiWaitingMax = 1.2f;
            single.scoreSubmittedInterval = 1f;
            single.scaleCardScored = 1.3f * cardScale;
            single.finishCanvas = fc;
            single.continueButton = continueButton;
            single.menuButton = menuButton;
            single.settingsMenu = set;
            single.popup = popup;
            single.playersInfo = pi;
            single.ui = ui;
            // The names asset is loaded from Resources by the name names.
            single.namesFile = Resources.Load<TextAsset>("names");
        }
    }
}
