// The host's part for playing a level: the Game scene as the editor would hold it.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    // The keys the scene gives the columns (Unity key codes are the ASCII letters).
    public static readonly KeyCode[] ColumnKeys = "dfjk".Select(c => (KeyCode)c).ToArray();

    // The Game scene as the editor would hold it, woken together once built.
    public static void BuildGame()
    {
        SceneAlerts();
        var root = new GameObject("Game", typeof(RectTransform)).transform;
        // The root stays inactive until the last line, so components added below it do not run
        // Awake or OnEnable before their fields are set.
        root.gameObject.SetActive(false);
        // This one sprite fills all four pad style slots and the empty star; the filled star gets
        // its own Blank call.
        var sprite = Blank();
        // The MainCamera tag is what Camera.main looks up.
        With(Ui<Camera>(root, "Main Camera"), c => { c.orthographic = true; c.gameObject.tag = "MainCamera"; c.gameObject.AddComponent<CameraController>(); });
        var levelCtl = Ui<LevelController>(root, "LevelController");
        // The pause menu starts hidden; its Resume, Restart and Menu buttons call the level
        // controller directly.
        levelCtl.pauseMenu = With(Go(root, "PauseMenu"), g => g.SetActive(false));
        ButtonTo(levelCtl.pauseMenu, "Resume", levelCtl.Resume);
        ButtonTo(levelCtl.pauseMenu, "Restart", levelCtl.Restart);
        ButtonTo(levelCtl.pauseMenu, "Menu", levelCtl.BackToKitsMenu);

        // The first array element is the assignment p.coinSprite = sprite, which sets coinSprite
        // and also yields sprite. This gives four style sprites, all the shared placeholder.
        var pad = Once("Pad", () => With(Prefab("Pad", typeof(SpriteRenderer), typeof(Pad)).GetComponent<Pad>(), p =>
            { p.spriteRenderer = p.GetComponent<SpriteRenderer>(); p.highlight = Go(p, "Highlight"); p.styleSprites = new[] { p.coinSprite = sprite, sprite, sprite, sprite }; }).gameObject);
        var pads = Ui<PadsManager>(root, "PadsManager");
        pads.pool = Pool(pads, pad);
        var columns = With(Ui<GameColumns2D>(pads, "Columns"), c => c.centerChild = true);
        // There are four column transforms, Column0 to Column3, matching the four keys in
        // ColumnKeys and the four tracks built below.
        pads.columns = Enumerable.Range(0, 4).Select(i => Go(columns, "Column" + i).transform).ToArray();
        pads.hitLine = With(Ui<RectTransform>(pads, "HitLine"), h => h.localPosition = new Vector3(0, -3f, 0));
        // Three hit tiers, from the tightest threshold to the loosest: 0.05 scores 10, 0.1 scores
        // 5 and 0.15 scores 1, with satisfaction falling from 1 to 0.
        pads.precisions = new[] { Precision("perfect", 1f, 0.05f, 10), Precision("good", 0.5f, 0.1f, 5), Precision("bad", 0f, 0.15f, 1) };
        // The touch tracks live on their own canvas, apart from the sprite columns under the pads
        // manager.
        var touch = Ui<GameColumnsLayout>(Canvas<CanvasScaler>(Go(root, "TrackCanvas")), "Columns");
        pads.trackColumns = Enumerable.Range(0, 4).Select(i => With(Ui<TrackColumn>(touch, "Track" + i), c =>
            { c.gameObject.AddComponent<Image>().color = Color.white.WithAlpha(0f); c.index = i; c.keyCode = ColumnKeys[i]; })).ToArray();

        Ui<BonusManager>(root, "BonusManager");
        var text = Once("PrecisionText", () => With(Prefab("PrecisionText", typeof(RectTransform), typeof(PrecisionText)).GetComponent<PrecisionText>(),
            t => { t.precisionText = Ui<TextMeshPro>(t, "Precision"); t.scoreText = Ui<TextMeshPro>(t, "Score"); }).gameObject);
        // The feedback texts come from a pool of the PrecisionText template and are placed against
        // the same GameColumns2D transform the pads use.
        With(Ui<FeedbackManager>(root, "FeedbackManager"), f => { f.textPool = Pool(f, text); f.columnsContainer = columns.transform; });

        var hud = Canvas<CanvasScaler>(Go(root, "HudCanvas"));
        var special = Ui<SpecialManager>(root, "SpecialManager");
        special.button = With(Ui<SpecialButton>(hud, "SpecialButton"), b => { b.particles = Go(b, "Particles"); b.image = Ui<Image>(b, "Image"); });
        // The AnimatedButton is added here rather than through Ui, and its click calls Activate on
        // the special manager.
        special.button.gameObject.AddComponent<AnimatedButton>().onClick.AddListener(() => special.Activate());
        ButtonTo(hud, "Pause", levelCtl.Pause);
        special.background = Background(root, "SpecialBackground");
        special.powerUpBackground = Background(root, "PowerUpBackground");
        special.progressBar = With(Ui<SpecialProgress>(hud, "SpecialProgress"), b => { b.foreground = Ui<RectTransform>(b, "Foreground"); b.particles = Ui<ParticleSystem>(b, "Particles"); });
        // The shadow renderer is created as a sibling under the root, not as a child of the
        // SpecialShadow object.
        Ui<SpecialShadow>(root, "SpecialShadow").shadow = Ui<SpriteRenderer>(root, "Shadow");
        With(Ui<PerfectComboText>(root, "PerfectComboText"), c => c.multiplier = Ui<TextMeshPro>(c, "Multiplier").gameObject.AddComponent<ComboMultiplier>());
        With(Ui<PerfectCanvasController>(hud, "PerfectCanvas"), p =>
            { p.ComboAnimator = p.gameObject.AddComponent<Animator>(); p.NewValue = Ui<TextMeshProUGUI>(p, "New"); p.OldValue = Ui<TextMeshProUGUI>(p, "Old"); });

        Ui<GamePowerUpsController>(root, "GamePowerUpsController");
        With(Ui<PowerUpBackgroundController>(root, "PowerUpBackground"), b => b.background = Ui<SpriteRenderer>(b, "Background"));
        // Two slots are made, named after their position: for example, Left gives "LeftSlot".
        With(Ui<GamePowerUpsManager>(hud, "PowerUps"), m => { m.leftSlot = Slot(m, PowerUpsManager.SlotPosition.Left); m.rightSlot = Slot(m, PowerUpsManager.SlotPosition.Right); });
        With(Ui<PointsCounterUI>(hud, "PointsCounter"), c => c.pointsUI = With(Ui<PointsUI>(c, "Points"), p => p.scoreText = Ui<TextMeshProUGUI>(p, "Text")));
        Ui<TransactionController>(hud, "Transactions").coinPrefab = Once("Coin", () => Prefab("Coin", typeof(RectTransform), typeof(Image)));

        // The chained assignment stores the same component in the level controller and in win, so
        // the wiring below reaches the controller's reference.
        var win = levelCtl.gameOverWin = GameOver<GameOverWin>(root, "GameOverWin");
        win.multiplyCoinsText = Label(win, "MultiplyCoins", "app_game_over_multiply_coins", 1);
        win.doubleCoins = ButtonTo(win, "DoubleCoins", win.WatchToDoubleCoins).gameObject;
        win.emptyStar = sprite;
        win.filledStar = Blank();
        // Creates five star images, Star0 to Star4, which the stars field holds.
        win.stars = Enumerable.Range(0, 5).Select(i => Ui<Image>(win, "Star" + i)).ToArray();
        win.walletController = With(Wallet(win), w => w.startsHidden = true);
        win.bestLabel = Ui<TextMeshProUGUI>(win, "Best");
        win.coinsIcon = Ui<RectTransform>(win, "CoinsIcon");
        var lose = levelCtl.gameOverLose = GameOver<GameOverLose>(root, "GameOverLose");
        lose.foregroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(lose, "Front" + i)).ToArray();
        lose.loseLabel = Ui<TextMeshProUGUI>(lose, "Lose");
        lose.continueContainer = Go(lose, "Continue");
        ButtonTo(lose.continueContainer, "WatchAd", lose.WatchAdToContinue);
        With(Ui<CalibrationSlider>(hud, "CalibrationSlider"), c =>
        {
            c.slider = Ui<Slider>(c, "Delay");
            c.sugestionSlider = Ui<Slider>(c, "Suggestion");
            // Only the Decrease button sets increase, to false; the Increase button keeps the
            // value the component starts with.
            Ui<CalibrationSliderButton>(c, "Decrease").increase = false;
            Ui<CalibrationSliderButton>(c, "Increase");
        });

        // The multiplayer parts are added while the root is still inactive, so they wake together
        // with the rest.
        MultiplayerGameParts(root, hud);
        root.gameObject.SetActive(true);
    }

    /// <summary>The Main scene's prepare-for-level sheet (PrepareForLevelCanvas and its controller), called by its builder.</summary>
    static void PrepareForLevelParts(Transform mainRoot)
    {
        var canvas = Canvas<PrepareForLevelCanvas>(Go(mainRoot, "PrepareForLevelCanvas"));
        // An empty array, so the canvas has no items to animate.
        canvas.itemsToAnimate = new RectTransform[0];
        canvas.sheet = Ui<RectTransform>(canvas, "Sheet");
        canvas.windowContainer = Ui<RectTransform>(canvas, "Window");
        Back(canvas);
        // The same inventory component is stored on the canvas, and its gameObject is handed to
        // the controller.
        var inventory = canvas.inventory = OwnedPowerUps(canvas.windowContainer);
        var controller = canvas.gameObject.AddComponent<PrepareForLevelController>();
        controller.inventory = inventory.gameObject;
        ButtonTo(canvas.sheet, "Play", controller.StartLevel);
        ButtonTo(canvas.sheet, "ManagePowerUps", controller.ManagePowerUps);
    }

    // The Calibration scene: its intro, whose button starts the calibration level.
    public static void BuildCalibration()
    {
        SceneAlerts();
        var canvas = Canvas<CanvasScaler>(new GameObject("CalibrationCanvas"));
        ButtonTo(canvas, "Start", canvas.gameObject.AddComponent<CalibrationIntroController>().StartCalibrating);
    }

    // The Tutorial scene: the pulsing finger over the button that goes on to the level.
    public static void BuildTutorial()
    {
        SceneAlerts();
        var canvas = Canvas<CanvasScaler>(new GameObject("TutorialCanvas"));
        Ui<TutorialFinger>(canvas, "Finger");
        // The Play button calls GameAction on a MenuManager added to this canvas.
        ButtonTo(canvas, "Play", canvas.gameObject.AddComponent<MenuManager>().GameAction);
    }

    /// <summary>A button child whose click calls the action, as a scene's wired onClick does.</summary>
    public static AnimatedButton ButtonTo(Component parent, string name, UnityEngine.Events.UnityAction action) =>
        With(Ui<AnimatedButton>(parent, name), b => b.onClick.AddListener(action));

    /// <summary>
    /// Forwards to the Component overload through the transform, so callers holding a GameObject,
    /// such as pauseMenu or continueContainer, can use ButtonTo too.
    /// </summary>
    static AnimatedButton ButtonTo(GameObject parent, string name, UnityEngine.Events.UnityAction action) => ButtonTo(parent.transform, name, action);

    /// <summary>
    /// The pool child is named after the template: a template named Pad gives "PadPool". It is set
    /// to grow when it runs out.
    /// </summary>
    static Pool Pool(Component parent, GameObject prefab) => With(Ui<Pool>(parent, prefab.name + "Pool"), p => { p.prefab = prefab; p.autoIncreaseSize = true; });

    static PadHitPrecision Precision(string id, float satisfaction, float threshold, int score) => new PadHitPrecision { id = id, satisfaction = satisfaction, threshold = threshold, score = score };

    static SpecialBackground Background(Component parent, string name) =>
        With(Ui<SpecialBackground>(parent, name), b => { b.top = Ui<SpriteRenderer>(b, "Top"); b.bottom = Ui<SpriteRenderer>(b, "Bottom"); });

    /// <summary>
    /// GetComponent expects an AnimatedButton already on the slot's object; if there is none it
    /// returns null, and AddListener then throws NullReferenceException.
    /// </summary>
    static GamePowerUpSlot Slot(Component parent, PowerUpsManager.SlotPosition position) => With(Ui<GamePowerUpSlot>(parent, position + "Slot"), s =>
    {
        s.GetComponent<AnimatedButton>().onClick.AddListener(s.Use);
        s.position = position;
        // The count tag is assigned inline, and the count label is created under it rather than
        // under the slot.
        s.countLabel = Ui<TextMeshProUGUI>(s.countTag = Ui<RectTransform>(s, "CountTag"), "Count");
        s.image = Ui<Image>(s, "Image");
        s.overlay = Ui<Image>(s, "Overlay");
    });

    /// <summary>
    /// Builds the layout shared by the win and lose screens: four background tiles, five labels,
    /// the back area, Restart and Menu buttons, and the table with its coins row.
    /// </summary>
    static T GameOver<T>(Component parent, string name) where T : GameOverUI => With(Canvas<T>(Go(parent, name)), s =>
    {
        s.backgroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(s, "Tile" + i)).ToArray();
        // Each label child is named exactly like the field it fills, and it is set by that name
        // through Set.
        foreach (var label in new[] { "hitsLabel", "coinsLabel", "scoreLabel", "kitNameLabel", "progressLabel" }) Set(s, label, Ui<TextMeshProUGUI>(s, label));
        s.backButton = Ui<RectTransform>(s, "Back");
        s.buttons = new[] { ButtonTo(s, "Restart", s.RestartGame), ButtonTo(s, "Menu", s.BackToMenu) };
        s.table = Ui<GameOverTable>(s, "Table");
        // The coins row is a child of the table and is stored as a GameObject, not as its row
        // component.
        s.coinsRow = Ui<GameOverTableRow>(s.table, "CoinsRow").gameObject;
    });
}
