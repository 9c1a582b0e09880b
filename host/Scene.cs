// Builds the scene the Unity editor would have saved (camera, canvas and panels, the game
// object and what it references) with the inspector fields and the button and toggle wiring, and
// registers the prefabs the scripts load. Art is placeholder sprites named for what they show.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static references to the built objects, assigned by Build and read by Commands.
/// </summary>
public static class Scene
{
    public static Camera Camera;
    public static Canvas Canvas;
    public static MayanTreasureTutorial Game;
    public static PanelMap Map;
    public static PanelMarket Market;
    public static PanelTop Top;
    public static PanelAlert Alert;
    public static PanelHelp Help;
    public static Labels Labels;
    public static ClockClass Clock;
    public static ManaClass Mana;
    public static FreezerClass Freezer;
    public static TortoiseClass Tortoise;
    public static FacebookConnect Facebook;
    public static AndroidBuy Store;
    public static MainEventManager Events;
    public static string ConnectionUrl;

    // Top-level objects by their scene name, and toggles that sit in a toggle group.
    public static readonly Dictionary<string, GameObject> Roots = new Dictionary<string, GameObject>();
    /// <summary>
    /// Roots is filled by Make for each parentless object, a later object of the same name
    /// replacing an earlier one, and Commands.Find reads it. Grouped is read by Commands.Tap, so
    /// tapping a language toggle that is already on leaves it on.
    /// </summary>
    public static readonly HashSet<Toggle> Grouped = new HashSet<Toggle>();

    /// <summary>
    /// One label sprite per TypesLabel name, in the order Enum.GetNames returns the names.
    /// </summary>
    static readonly string[] LabelNames = Enum.GetNames(typeof(Labels.TypesLabel));
    /// <summary>
    /// This order of suffixes, EN then ES then PT, is the order of every LangSprites array.
    /// </summary>
    static readonly string[] Languages = { "EN", "ES", "PT" };
    /// <summary>
    /// Each code becomes a button in PanelMoreGames named "Button" plus the code; ButtonMSK calls
    /// GoURL("MSK").
    /// </summary>
    static readonly string[] GameCodes = { "MSK", "PIXIES", "SLAPPY", "ICE", "ZOMBIE", "TOYSTORE1", "BABYTAP",
        "TOYSTORE2", "GUESSWHO", "PARENTPANIC", "FLYSMACKER", "SUDOKU", "PARKRANGER" };

    /// <summary>
    /// Both tables are cleared first, so a second Build starts empty. Everything is made between
    /// Engine.BeginLoad and Engine.EndLoad, prefabs first. Objects exist before the fields that
    /// point at them are set, so the Game object, the last root made, is handed all of its
    /// references at once.
    /// </summary>
    public static void Build()
    {
        Roots.Clear();
        Grouped.Clear();
        Engine.BeginLoad();
        RegisterPrefabs();

        GameObject cam = Make(null, "Main Camera");
        cam.transform.position = new Vector3(0f, 0f, -1000f);
        Camera = cam.AddComponent<Camera>();
        Camera.orthographicSize = 640f;

        GoogleAnalyticsV3 ga = Make<GoogleAnalyticsV3>(null, "GoogleAnalytics");
        AdsController ads = Make<AdsController>(null, "Ads");

        // Canvas children in drawing order: later ones cover earlier ones.
        Canvas = Make<Canvas>(null, "Canvas");
        Transform c = Canvas.transform;
        // Of the canvas children, only PanelMarket and Hud are created active.
        Map = Make<PanelMap>(c, "PanelMap", false);
        PanelSettings settings = Make<PanelSettings>(c, "PanelSettings", false);
        PanelCredits credits = Make<PanelCredits>(c, "PanelCredits", false);
        PanelMoreGames moreGames = Make<PanelMoreGames>(c, "PanelMoreGames", false);
        Market = Make<PanelMarket>(c, "PanelMarket");
        Top = Make<PanelTop>(c, "PanelTop", false);
        // Hud holds the three progress counters and the freezer hand, tortoise hand and tortoise
        // progress images, reached by Canvas/Hud/... paths.
        Transform hud = Make(c, "Hud").transform;
        PanelProgressPopUP progress = Make<PanelProgressPopUP>(c, "PanelProgressPopUP", false);
        PanelMayan mayan = Make<PanelMayan>(c, "PanelMayan", false);
        PanelPause pause = Make<PanelPause>(c, "PanelPause", false);
        PanelTimeIsUp timeIsUp = Make<PanelTimeIsUp>(c, "PanelTimeIsUp", false);
        PanelGameOver gameOver = Make<PanelGameOver>(c, "PanelGameOver", false);
        PanelFloorComplete floor = Make<PanelFloorComplete>(c, "PanelFloorComplete", false);
        PanelWin win = Make<PanelWin>(c, "PanelWin", false);
        Help = Make<PanelHelp>(c, "PanelHelp", false);
        Alert = Make<PanelAlert>(c, "PanelAlert", false);

        // The heads-up counters beside the board (the game switches each on and off).
        ProgressViewer clockProgress = Progress(hud, "ClockProgress");
        ProgressViewer manaProgress = Progress(hud, "ManaProgress");
        ProgressViewer freezeProgress = Progress(hud, "FreezeProgress");

        FX fx = Make<FX>(null, "FX");
        fx.rays = Make(fx.transform, "Rays").transform;
        // Twelve inactive children, Ray1 to Ray12, are placed under Rays, each with the FX/Ray
        // sprite.
        for (int i = 1; i <= 12; i++)
        {
            Make(fx.rays, "Ray" + i, false).AddComponent<SpriteRenderer>().sprite = new Sprite("FX/Ray");
        }
        fx.fxMana = Make(fx.transform, "FxMana", false);
        fx.fxManaEmpty = Make(fx.transform, "FxManaEmpty", false);
        fx.fxTimeFreeze = Make(fx.transform, "FxTimeFreeze", false);

        Mana = Make<ManaClass>(null, "Mana");
        Mana.transform.position = new Vector3(280f, 480f, -30f);
        Mana.fxManager = fx;
        // Sprites numbers names from 1: "Mana/Content50_" with 10 gives Mana/Content50_1 through
        // Mana/Content50_10.
        Mana.contentSpriteM50 = Sprites("Mana/Content50_", 10);
        Mana.contentSpriteM150 = Sprites("Mana/Content150_", 10);
        Mana.contentSpriteM250 = Sprites("Mana/Content250_", 10);
        Mana.glowSprite = Sprites("Mana/Glow", 3);
        Mana.glowEmptySprite = Sprites("Mana/GlowEmpty", 3);
        Mana.bottleSprite = Sprites("Mana/Bottle", 3);
        Mana.content = Make<SpriteRenderer>(Mana.transform, "Content");
        Mana.glow = Make<SpriteRenderer>(Mana.transform, "Glow", false);
        Mana.glowEmpty = Make<SpriteRenderer>(Mana.transform, "GlowEmpty", false);
        // Both glows get a clip that ends by calling OnFlashEnd, which hides them.
        Flash(Mana.glow.gameObject);
        Flash(Mana.glowEmpty.gameObject);
        Mana.bottle = Make<SpriteRenderer>(Mana.transform, "Bottle");
        Mana.manaProgress = manaProgress;
        // Flash returns the object it was given, so each bubble is built and assigned in one line.
        Mana.bubbleLabel = Flash(Make(Mana.transform, "Bubble", false));

        Freezer = Make<FreezerClass>(null, "Freezer");
        Freezer.transform.position = new Vector3(250f, -480f, -30f);
        Freezer.freezeProgress = freezeProgress;
        Freezer.freezeGlow = Make(Freezer.transform, "Glow", false);
        Freezer.handUI = Img(hud, "FreezerHand", "Hand", false);
        Freezer.bubbleLabel = Flash(Make(Freezer.transform, "Bubble", false));
        // The freezer is tapped through its BoxCollider. "tap Freezer" takes Commands.Tap's mouse
        // branch, and the OnEnd listener calls OnClickFreezer.
        Tappable(Freezer.gameObject, Freezer.OnClickFreezer);

        // The tortoise starts inactive, unlike the freezer, so Commands.Tap refuses it while it
        // stays inactive.
        Tortoise = Make<TortoiseClass>(null, "Tortoise", false);
        Tortoise.transform.position = new Vector3(-250f, -480f, -30f);
        Tortoise.glow = Make(Tortoise.transform, "Glow", false);
        // Index 0 holds the stone sprite and index 1 the gold one.
        Tortoise.allTurtles = new[] { new Sprite("Turtle/Stone"), new Sprite("Turtle/Gold") };
        Tortoise.handUI = Img(hud, "TortoiseHand", "Hand", false);
        Tortoise.theTurtle = Make<SpriteRenderer>(Tortoise.transform, "Turtle");
        Tortoise.theTurtleProgress = Img(hud, "TortoiseProgress", "Turtle/Progress");
        Tortoise.turtleGlowRotation = Make(Tortoise.transform, "GlowRotation", false).transform;
        Make(Tortoise.turtleGlowRotation, "GlowEffect");
        Tortoise.turtleGlowStatic = Make(Tortoise.transform, "GlowStatic", false).transform;
        Tortoise.bubbleLabel = Flash(Make(Tortoise.transform, "Bubble", false));
        Tappable(Tortoise.gameObject, Tortoise.OnClickTortoise);

        Clock = Make<ClockClass>(null, "Clock");
        Clock.clockProgress = clockProgress;
        Clock.frozenEffect = Make(Clock.transform, "Frozen", false);

        Labels = Make<Labels>(null, "Labels");
        Labels.backgroundLight = Make<SpriteRenderer>(Labels.transform, "Light", false);
        // While this renderer is active and has a sprite, Commands.Show prints the sprite's name
        // as the label line.
        Labels.labelText = Make<SpriteRenderer>(Labels.transform, "Text", false);
        Labels.allLabels_EN = LabelSprites("EN");
        Labels.allLabels_ES = LabelSprites("ES");
        Labels.allLabels_PT = LabelSprites("PT");
        // allLabels starts as the English set.
        Labels.allLabels = Labels.allLabels_EN;
        Labels.animator = Labels.gameObject.AddComponent<Animator>();
        // Each clip calls Continue on the Labels object when it ends. OnPlay is given length 1.2
        // and OnStageComplete length 2.
        Labels.animator.AddClip("OnPlay", 1.2f, "Continue");
        Labels.animator.AddClip("OnStageComplete", 2f, "Continue");

        HelpController helpController = Make<HelpController>(null, "HelpController");
        helpController.panelHelp = Help;
        // The help tips are Help/Tip1 to Help/Tip7.
        helpController.images = Sprites("Help/Tip", 7);

        Store = Make<AndroidBuy>(null, "Store");
        Facebook = Make<FacebookConnect>(null, "Facebook");
        Facebook.isShowHeader = false;
        Facebook.isShowFooter = false;
        Facebook.googleAnalytics = ga;
        Facebook.panelMap = Map;
        Facebook.gameObject.AddComponent<Connection>().url = ConnectionUrl ?? "file://" + typeof(Scene).Assembly.Location;

        GameThriveController thrive = Make<GameThriveController>(null, "GameThrive");
        thrive.alert = Alert;
        thrive.panelMap = Map;
        thrive.googleAnalytics = ga;

        Events = Make<MainEventManager>(null, "EventManager");
        // MainEventManager raycasts through this camera, which is how the colliders on the
        // freezer, the tortoise and the gems receive presses.
        Events.CameraAttached = Camera;

        Game = Make<MayanTreasureTutorial>(null, "Game");
        MayanTreasureTutorial g = Game;
        g.fbConnect = Facebook;
        g.adsController = ads;
        g.googleAnalytics = ga;
        g.fxManager = fx;
        g.helpController = helpController;
        g.canvasGui = Canvas;
        g.panelTop = Top;
        g.panelMarket = Market;
        g.panelMap = Map;
        g.panelProgressPopUP = progress;
        g.panelPause = pause;
        g.panelFloorComplete = floor;
        g.panelGameOver = gameOver;
        g.panelTimeIsUp = timeIsUp;
        g.panelAlert = Alert;
        g.panelMayan = mayan;
        g.panelWin = win;
        g.labelText = Labels;
        g.snake = Make(g.transform, "Snake", false);
        g.clock = Clock;
        g.mana = Mana;
        g.tortoise = Tortoise;
        g.freezer = Freezer;
        // The treasure list is set up here, before it is read below. spGems and spTreasures are
        // built from the same names in the same order, but they hold separate Sprite objects.
        Treasure.SetTreasuresByGems();
        List<string> names = new List<string>();
        foreach (var treasure in Treasure.GetTreasuresList())
        {
            names.Add(treasure.name);
        }
        g.spGems = names.ConvertAll(n => new Sprite(n)).ToArray();
        g.spTreasures = names.ConvertAll(n => new Sprite(n)).ToArray();
        g.none = new Sprite("None");
        g.empty = new Sprite("Empty");

        BuildMap(ga, settings, credits, moreGames);
        BuildSettings(settings, ga);
        // The close buttons of the credits and more-games panels each call Show(false) on their
        // own panel.
        Btn(credits.transform, "ButtonClose", () => credits.Show(false));
        Txt(credits.transform, "Title", "Credits", "Créditos", "Créditos");
        foreach (string code in GameCodes)
        {
            string game = code;
            Btn(moreGames.transform, "Button" + code, () => moreGames.GoURL(game));
        }
        Btn(moreGames.transform, "ButtonClose", () => moreGames.Show(false));
        BuildMarket(ga, ads);

        Transform t = Top.transform;
        Top.pointsCounter_txt = Txt(t, "Points");
        Top.gemsCounter_txt = Txt(t, "Gems");
        Top.gem_img = Img(t, "Gem");
        Top.gemAnim1_img = Img(t, "GemAnim1", null, false);
        Top.gemAnim1_img.gameObject.AddComponent<Animator>();
        Top.gemAnim2_img = Img(t, "GemAnim2", null, false);
        Top.gemAnim2_img.gameObject.AddComponent<Animator>();
        Top.gemGlow = Make(t, "GemGlow", false);
        Top.gemProgress = Img(t, "GemProgress");
        // The pause button lives on PanelTop, so "tap Canvas/PanelTop/ButtonPause" calls the
        // game's pause handler.
        Btn(t, "ButtonPause", g.OnPanelPause_Pause);

        t = progress.transform;
        progress.title = Txt(t, "Title");
        progress.message = Txt(t, "Message");
        progress.counter = Txt(t, "Counter");
        progress.label_1 = Txt(t, "Label1");
        progress.label_2 = Txt(t, "Label2");
        progress.label_3 = Txt(t, "Label3");
        // TreasureImg returns the GameObject, so these fields hold objects; the map stages call
        // GetComponent<Image>() on the same result.
        progress.gem_1 = TreasureImg(t, "Gem1");
        progress.gem_2 = TreasureImg(t, "Gem2");
        progress.gem_3 = TreasureImg(t, "Gem3");
        progress.glow_1 = Make(t, "Glow1", false);
        progress.glow_2 = Make(t, "Glow2", false);
        progress.glow_3 = Make(t, "Glow3", false);
        progress.coinsEarned = Make(t, "CoinsEarned", false);
        progress.coinsEarned_txt = Txt(progress.coinsEarned.transform, "Text");
        Btn(t, "ButtonContinue", progress.OnButtonContinue);
        Btn(t, "ButtonBack", progress.OnButtonBack);

        t = mayan.transform;
        mayan.title = Txt(t, "Title");
        mayan.message = Txt(t, "Message");
        mayan.counter = Txt(t, "Counter");
        mayan.gem = Img(t, "Gem");
        Btn(t, "ButtonContinue", mayan.OnButtonContinue);
        Btn(t, "ButtonBack", mayan.OnButtonBack);

        t = pause.transform;
        Txt(t, "Title", "Pause", "Pausa", "Pausa");
        pause.googleAnalytics = ga;
        // Each Tgl starts on, and calls its handler only on later changes.
        pause.effects = Tgl(t, "ToggleEffects", g.OnPanelPause_Effect);
        pause.music = Tgl(t, "ToggleMusic", g.OnPanelPause_Music);
        pause.hints = Tgl(t, "ToggleHints", g.OnPanelPause_Hints);
        pause.mayan = Tgl(t, "ToggleMayan", g.OnPanelPause_Mayan);
        pause.resume = Btn(t, "ButtonResume", g.OnPanelPause_Resume);
        pause.restart = Btn(t, "ButtonRestart", g.OnPanelPause_Restart);

        t = timeIsUp.transform;
        Txt(t, "Title", "Time is up!", "¡Se acabó el tiempo!", "O tempo acabou!");
        timeIsUp.stage = Txt(t, "Stage");
        timeIsUp.counter = Txt(t, "Counter");
        timeIsUp.button10 = Btn(t, "Button10", g.OnPanelTimeIsUp_10Seconds);
        // The coin labels are children of the buttons, at paths such as "Button10/Coins".
        timeIsUp.labelCoins10 = Txt(timeIsUp.button10.transform, "Coins");
        timeIsUp.button30 = Btn(t, "Button30", g.OnPanelTimeIsUp_30Seconds);
        timeIsUp.labelCoins30 = Txt(timeIsUp.button30.transform, "Coins");

        t = gameOver.transform;
        gameOver.message = Txt(t, "Message");
        gameOver.label_1 = Txt(t, "Label1");
        gameOver.label_2 = Txt(t, "Label2");
        gameOver.label_3 = Txt(t, "Label3");
        gameOver.gem_1 = TreasureImg(t, "Gem1");
        gameOver.gem_2 = TreasureImg(t, "Gem2");
        gameOver.gem_3 = TreasureImg(t, "Gem3");
        Btn(t, "ButtonMap", gameOver.OnButtonMAP);

        t = floor.transform;
        floor.title = Txt(t, "Title");
        floor.message = Txt(t, "Message");
        floor.label_1 = Txt(t, "Label1");
        floor.label_2 = Txt(t, "Label2");
        floor.label_3 = Txt(t, "Label3");
        floor.gem_1 = TreasureImg(t, "Gem1");
        floor.gem_2 = TreasureImg(t, "Gem2");
        floor.gem_3 = TreasureImg(t, "Gem3");
        // The floor panel keeps its two buttons as GameObjects rather than Buttons.
        floor.buttonOK = Btn(t, "ButtonMap", floor.OnButtonMAP).gameObject;
        floor.buttonShare = Btn(t, "ButtonShare", floor.OnButtonFacebook).gameObject;

        Txt(win.transform, "Title", "You win!", "¡Ganaste!", "Você ganhou!");
        Btn(win.transform, "ButtonOK", win.OnClickOK);

        t = Help.transform;
        Help.title = Txt(t, "Title");
        Help.message = Txt(t, "Message");
        Help.image = Img(t, "Image");
        Help.buttonOK = Btn(t, "ButtonOK", Help.OnClickOK);
        Help.buttonACCEPT = Btn(t, "ButtonAccept", Help.OnClickACCEPT);
        Help.buttonCANCEL = Btn(t, "ButtonCancel", Help.OnClickCANCEL);

        t = Alert.transform;
        Alert.title = Txt(t, "Title");
        Alert.message = Txt(t, "Message");
        Alert.people = Img(t, "People", "Alert/Girl");
        // girl is the same Sprite object the People image starts with; guy is a separate sprite.
        Alert.girl = Alert.people.sprite;
        Alert.guy = new Sprite("Alert/Guy");
        Alert.loading = Make(t, "Loading", false);
        Alert.buttonOK = Btn(t, "ButtonOK", Alert.OnClickOK);
        Alert.buttonACCEPT = Btn(t, "ButtonAccept", Alert.OnClickACCEPT);
        Alert.buttonCANCEL = Btn(t, "ButtonCancel", Alert.OnClickCANCEL);

        Engine.EndLoad();
    }

    /// <summary>
    /// Builds eleven stages, Stage0 to Stage10, each with level equal to its index. Stage 0 gets
    /// MapStageMayan and torches but no door and no treasure images, leaving door, doorDestroyed
    /// and gem_1 to gem_3 null, which Commands.Stages checks. Every stage gets an inactive Guy, a
    /// Shadow, and a Play button with three images.
    /// </summary>
    static void BuildMap(GoogleAnalyticsV3 ga, PanelSettings settings, PanelCredits credits, PanelMoreGames moreGames)
    {
        Transform t = Map.transform;
        Map.googleAnalytics = ga;
        Map.panelAlert = Alert;
        Map.panelSettings = settings;
        Map.panelCredits = credits;
        Map.panelMoreGames = moreGames;
        Map.scroll = Map.gameObject.AddComponent<ScrollRect>();
        Map.coins = Txt(t, "Coins");
        Map.playAloneSprite = new Sprite("Map/PlayAlone");
        Map.playSprite = new Sprite("Map/Play");
        Img(t, "Logo").gameObject.AddComponent<LangImage>().spritesLang = LangSprites("Map/Logo");
        Map.stages = new MapStage[11];
        for (int i = 0; i <= 10; i++)
        {
            // All iterations of a for loop share its variable, so each lambda captures its own
            // copy. Without the copy, every Play button would call OnClickPlay(11), the value i
            // holds after the loop.
            int level = i;
            MapStage m = Make<MapStage>(t, "Stage" + i);
            Transform st = m.transform;
            m.level = i;
            if (i == 0)
            {
                m.gameObject.AddComponent<MapStageMayan>();
                Make(st, "torch");
                Make<OnTorchAnim>(st, "GuyTorchMayan", false);
            }
            else
            {
                // The door's "lock" child is what Commands.Stages reads to print "door locked".
                m.door = Make(st, "Door");
                Make(m.door.transform, "lock");
                Make(m.door.transform, "torch");
                m.doorDestroyed = Make(st, "DoorDestroyed", false);
                Make<OnTorchAnim>(st, "GuyTorch", false);
                m.gem_1 = TreasureImg(st, "Gem1").GetComponent<Image>();
                m.gem_2 = TreasureImg(st, "Gem2").GetComponent<Image>();
                m.gem_3 = TreasureImg(st, "Gem3").GetComponent<Image>();
            }
            m.guy = Make(st, "Guy", false);
            m.shadow = Img(st, "Shadow", "Map/Shadow").gameObject;
            // "tap Canvas/PanelMap/Stage3/Play" calls Map.OnClickPlay(3).
            m.play = Btn(st, "Play", () => Map.OnClickPlay(level));
            Img(m.play.transform, "playImage", "Map/Play");
            // Commands.Stages reads whether this playGlow child is active to print "(glowing)".
            Img(m.play.transform, "playGlow", "Map/PlayGlow");
            Img(m.play.transform, "playAlone", "Map/PlayAlone");
            Map.stages[i] = m;
        }
        // Label adds a translated "Label" text under each of these buttons.
        Label(Btn(t, "ButtonSettings", Map.OpenSettingPanel), "Settings", "Ajustes", "Configurações");
        Label(Btn(t, "ButtonCredits", Map.OpenCreditsPanel), "Credits", "Créditos", "Créditos");
        Label(Btn(t, "ButtonMarket", () => Game.OnPanelMapMarket()), "Market", "Mercado", "Mercado");
        Map.buttonMoreGames = Btn(t, "ButtonMoreGames", Map.OnButtonMoreGames).gameObject;
        Button help = Btn(t, "ButtonHelp", () => Game.OnForceTutorial());
        Map.helpAnimator = help.gameObject.AddComponent<Animator>();
        Label(Btn(t, "ButtonShare", () => Facebook.ExecFBInit()), "Share", "Compartir", "Compartilhar");
        Label(Btn(t, "ButtonInvite", () => Facebook.ExecFBFriend()), "Invite friends", "Invitar amigos", "Convidar amigos");
    }

    /// <summary>
    /// The effects, music, hints, mayan and help toggles start on; of the language toggles, only EN
    /// starts on. Group runs after Tgl so that it wraps the handlers Tgl added.
    /// </summary>
    static void BuildSettings(PanelSettings s, GoogleAnalyticsV3 ga)
    {
        Transform t = s.transform;
        s.googleAnalytics = ga;
        Txt(t, "Title", "Settings", "Ajustes", "Configurações");
        Img(t, "Banner").gameObject.AddComponent<LangImage>().spritesLang = LangSprites("Settings/Banner");
        s.effects = Tgl(t, "ToggleEffects", s.OnPanelSettings_Effect);
        s.music = Tgl(t, "ToggleMusic", s.OnPanelSettings_Music);
        s.hints = Tgl(t, "ToggleHints", s.OnPanelSettings_Hints);
        s.mayan = Tgl(t, "ToggleMayan", s.OnPanelSettings_Mayan);
        s.help = Tgl(t, "ToggleHelp", s.OnPanelSettings_Help);
        s.langEN = Tgl(t, "ToggleEN", s.OnPanelSettings_EN);
        s.langES = Tgl(t, "ToggleES", s.OnPanelSettings_ES, false);
        s.langPT = Tgl(t, "TogglePT", s.OnPanelSettings_PT, false);
        Group(s.langEN, s.langES, s.langPT);
        s.close = Btn(t, "ButtonClose", () => s.Show(false));
    }

    /// <summary>
    /// Items given 5 upgrades get five Level children. The stone tortoise has no click handler, and
    /// its buy button is hidden and its ready icon shown from the start.
    /// </summary>
    static void BuildMarket(GoogleAnalyticsV3 ga, AdsController ads)
    {
        PanelMarket m = Market;
        Transform t = m.transform;
        m.googleAnalytics = ga;
        m.adsController = ads;
        m.androidBuy = Store;
        m.panelAlert = Alert;
        Txt(t, "Title", "Market", "Mercado", "Mercado");
        m.coinsLabel = Txt(t, "Coins");
        m.marketStarterPack = Item("StarterPack", m.OnStarterPackClicked, 0, "Starter pack", "Paquete inicial", "Pacote inicial");
        m.marketTurtleGolden = Item("TurtleGolden", m.OnTurtleGoldenClicked, 0, "Golden tortoise", "Tortuga dorada", "Tartaruga dourada");
        m.marketTurtleStone = Item("TurtleStone", null, 0, "Stone tortoise", "Tortuga de piedra", "Tartaruga de pedra");
        m.marketTurtleStone.button.gameObject.SetActive(false);
        m.marketTurtleStone.readyIcon.SetActive(true);
        m.marketManaBottle = Item("ManaBottle", m.OnMarketManaBottle, 5, "Mana bottle", "Botella de maná", "Garrafa de mana");
        m.marketStageTime = Item("StageTime", m.OnMarketStageTime, 5, "Stage time", "Tiempo de nivel", "Tempo de nível");
        m.marketTimeFreeze = Item("TimeFreeze", m.OnMarketTimeFreeze, 5, "Time freeze", "Congelar tiempo", "Congelar tempo");
        m.marketCoinPack1 = Item("CoinPack1", m.OnMarketCoinPack1, 0, "Coin pack", "Paquete de monedas", "Pacote de moedas");
        m.marketCoinPack2 = Item("CoinPack2", m.OnMarketCoinPack2, 0, "Coin bag", "Bolsa de monedas", "Bolsa de moedas");
        m.marketCoinPack3 = Item("CoinPack3", m.OnMarketCoinPack3, 0, "Golden coin pack", "Paquete dorado", "Pacote dourado");
        m.marketUnityAds = Btn(t, "ButtonAds", m.OnUnityAds).gameObject;
        m.glow24Hs = Make(t, "Glow24Hs", false);
        m.restoreButton = Btn(t, "ButtonRestore", m.OnRestoreTransactions).gameObject;
        Btn(t, "ButtonBack", m.OnBack);
    }

    /// <summary>
    /// The item's clickEvent becomes the button's onClick, so a listener added to either sits on
    /// the same event; with a null click it has no listener. With upgrades set to 5, Level1 to
    /// Level5 are made, each with an inactive Icon and a Text reading "1" to "5".
    /// </summary>
    static MarketItem Item(string name, Action click, int upgrades, string en, string es, string pt)
    {
        MarketItem item = Make<MarketItem>(Market.transform, name);
        Transform t = item.transform;
        item.descriptionList = new List<string>();
        item.priceList = new List<float>();
        item.valueList = new List<int>();
        item.readyIcon = Make(t, "Ready", false);
        item.titleLabel = Txt(t, "Title", en, es, pt);
        item.descriptionLabel = Txt(t, "Description");
        item.iconPrices = Make(t, "Prices");
        item.priceLabel = Txt(item.iconPrices.transform, "Price");
        item.messageConnection = Txt(t, "Message");
        item.connectionLabel = Make(t, "Connection", false);
        Btn(item.connectionLabel.transform, "ButtonRetry", Market.OnReconnect);
        item.clickEvent = new Button.ButtonClickedEvent();
        if (click != null)
        {
            item.clickEvent.AddListener(click);
        }
        // Null is passed so Btn adds no listener, since onClick is replaced on the next line.
        item.button = Btn(t, "Button", null);
        item.button.onClick = item.clickEvent;
        item.buttonLabel = Txt(item.button.transform, "Label", "Buy", "Comprar", "Comprar");
        item.upgradeLevels = new GameObject[upgrades];
        for (int i = 0; i < upgrades; i++)
        {
            item.upgradeLevels[i] = Make(t, "Level" + (i + 1));
            Make(item.upgradeLevels[i].transform, "Icon", false);
            Txt(item.upgradeLevels[i].transform, "Text").text = (i + 1).ToString();
        }
        return item;
    }

    /// <summary>
    /// Prefabs are made with new GameObject instead of Make, so they stay out of Roots; each is
    /// registered with Resources under a key. The gem prefab has a BoxCollider on its root and an
    /// inner "Gem" child carrying Animation, GemAnim, and Front and Back renderers.
    /// </summary>
    static void RegisterPrefabs()
    {
        GameObject gem = new GameObject("Gem");
        gem.AddComponent<GemClass>();
        gem.AddComponent<BoxCollider>().size = new Vector3(77f, 86f, 10f);
        Transform inner = Make(gem.transform, "Gem").transform;
        inner.gameObject.AddComponent<Animation>();
        inner.gameObject.AddComponent<GemAnim>();
        Make<Renderer>(inner, "Front");
        Make<Renderer>(inner, "Back");
        Transform treasure = Make<SpriteRenderer>(inner, "Treasure", false).transform;
        Make(treasure, "GlowTreasure", false);
        Make(gem.transform, "GlowGem", false);
        Resources.Register(Types.TypeSelected, gem);

        GameObject hint = new GameObject("Hint");
        hint.AddComponent<SpriteRenderer>().sprite = new Sprite("Hint/Arrow");
        hint.AddComponent<Animator>();
        Resources.Register(Types.Hint, hint);

        GameObject hand = new GameObject("Hand");
        hand.AddComponent<SpriteRenderer>().sprite = new Sprite("Hand");
        Resources.Register(Types.Hand, hand);

        GameObject ice = new GameObject("IceFX");
        ice.AddComponent<SpriteRenderer>().sprite = new Sprite("FX/Ice");
        Resources.Register(Types.IceFX, ice);

        // The four animation prefabs are registered under their path strings, and each one's clip
        // calls OnCompleteExplotion when it ends.
        foreach (string path in new[] { "Anim/Explotion", "Anim/ExplotionMayan", "Anim/Rock", "Anim/RockGreen" })
        {
            GameObject boom = new GameObject(path);
            boom.AddComponent<SpriteRenderer>().sprite = new Sprite(path);
            boom.AddComponent<OnExplotionAnim>();
            boom.AddComponent<Animator>().AddClip("", 0.5f, "OnCompleteExplotion");
            Resources.Register(path, boom);
        }
    }

    // ---- helpers: one object with the components the scripts use ----

    static GameObject Make(Transform parent, string name, bool active = true)
    {
        // A parentless object is recorded in Roots under its name, while a child has its local
        // position reset to zero. Deactivation comes after parenting.
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            Roots[name] = go;
        }
        else
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
        }
        if (!active)
        {
            go.SetActive(false);
        }
        return go;
    }

    static T Make<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Make(parent, name, active).AddComponent<T>();
    }

    static Text Txt(Transform parent, string name, string en = null, string es = null, string pt = null)
    {
        // When an English text is given, the Text starts in English and a Translator holds all
        // three languages; otherwise the Text stays empty and is not translated.
        Text text = Make<Text>(parent, name);
        if (en != null)
        {
            text.text = en;
            Translator tr = text.gameObject.AddComponent<Translator>();
            tr.EN = en;
            tr.ES = es;
            tr.PT = pt;
        }
        return text;
    }

    static Image Img(Transform parent, string name, string sprite = null, bool active = true)
    {
        Image image = Make<Image>(parent, name, active);
        if (sprite != null)
        {
            image.sprite = new Sprite(sprite);
        }
        return image;
    }

    // A treasure image in a panel, with its glow animation.
    static GameObject TreasureImg(Transform parent, string name)
    {
        Image image = Img(parent, name);
        image.gameObject.AddComponent<Animator>();
        image.gameObject.AddComponent<OnGemGlowEffectPanelAnim>();
        return image.gameObject;
    }

    static Button Btn(Transform parent, string name, Action click)
    {
        // Every button also carries an Image, and a null click adds no listener.
        Button button = Make<Button>(parent, name);
        button.gameObject.AddComponent<Image>();
        if (click != null)
        {
            button.onClick.AddListener(click);
        }
        return button;
    }

    static void Label(Button button, string en, string es, string pt)
    {
        Txt(button.transform, "Label", en, es, pt);
    }

    // A toggle with its "Off" look, calling its handler when it changes.
    static Toggle Tgl(Transform parent, string name, Action changed, bool on = true)
    {
        // isOn is set before the listener is added, so the starting value never calls the handler.
        // The "Off" child is active exactly when the toggle starts off, and the handler ignores
        // the new value.
        Toggle toggle = Make<Toggle>(parent, name);
        toggle.isOn = on;
        Make(toggle.transform, "Off", !on);
        toggle.onValueChanged.AddListener(on => changed());
        return toggle;
    }

    // As a ToggleGroup: turning one on turns the others off first.
    static void Group(params Toggle[] toggles)
    {
        // Each toggle's onValueChanged is replaced by a new event. When the toggle turns on, that
        // event first sets every other toggle in the group off, then invokes the old event.
        // Turning ES on sets EN and PT off before ES's own handler runs.
        foreach (Toggle toggle in toggles)
        {
            Grouped.Add(toggle);
            Toggle self = toggle;
            // The old event is kept in own before it is replaced, so the handler Tgl added still
            // runs after the group step.
            Toggle.ToggleEvent own = self.onValueChanged;
            self.onValueChanged = new Toggle.ToggleEvent();
            self.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    foreach (Toggle other in toggles)
                    {
                        if (other != self)
                        {
                            other.isOn = false;
                        }
                    }
                }
                own.Invoke(on);
            });
        }
    }

    // A bubble or flash whose clip ends by hiding it, as its animation does in the editor.
    static GameObject Flash(GameObject go)
    {
        // The clip's end event, OnFlashEnd, is answered by the FlashEnd component added next,
        // which hides the object.
        go.AddComponent<Animator>().AddClip("", 1.5f, "OnFlashEnd");
        go.AddComponent<FlashEnd>();
        return go;
    }

    static ProgressViewer Progress(Transform parent, string name)
    {
        // A counter starts inactive, with a Value text, a Fill image and an inactive Ready object.
        ProgressViewer p = Make<ProgressViewer>(parent, name, false);
        p.label = Txt(p.transform, "Value");
        p.fill = Img(p.transform, "Fill");
        p.ready = Make(p.transform, "Ready", false);
        return p;
    }

    // Pressed and released through MainEventManager's raycast, as the tortoise and freezer are.
    static void Tappable(GameObject go, Action click)
    {
        // The collider lets the mouse press sent by Commands.Tap hit the object; the click runs
        // when ButtonEventManager's OnEnd fires, and the button argument is ignored.
        go.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 10f);
        ButtonEventManager.AddListenersTo(go).OnEnd += btn => click();
    }

    static Sprite[] Sprites(string prefix, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            // Numbering starts at 1: prefix "Help/Tip" with count 7 gives Help/Tip1 to Help/Tip7.
            sprites[i] = new Sprite(prefix + (i + 1));
        }
        return sprites;
    }

    static Sprite[] LangSprites(string prefix)
    {
        // "Map/Logo" gives Map/Logo_EN, Map/Logo_ES and Map/Logo_PT, in the Languages order.
        return Array.ConvertAll(Languages, l => new Sprite(prefix + "_" + l));
    }

    static Sprite[] LabelSprites(string language)
    {
        // For "EN", the names are "Labels/EN/" followed by each TypesLabel name.
        return Array.ConvertAll(LabelNames, n => new Sprite("Labels/" + language + "/" + n));
    }
}

// The end of a bubble's or flash's clip: it hides the object.
public class FlashEnd : MonoBehaviour
{
    /// <summary>
    /// Called by name as the event at the end of the clip that Flash adds.
    /// </summary>
    void OnFlashEnd()
    {
        gameObject.SetActive(false);
    }
}
