using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>Plays a downloaded kit from the start to a won level, pressing each pad's column key when it is due.</summary>
public class GameplayTests : GameTest, IClassFixture<ServerFixture>
{
    // The keys the scene gives the columns (Unity key codes are the ASCII letters).
    static readonly KeyCode[] ColumnKeys = "dfjk".Select(c => (KeyCode)c).ToArray();

    [Fact]
    public void AKitIsPlayedToAWinWithEveryPadHitAndTheScoreIsKept()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen, 20), "the catalogue was not fetched");
        var kit = KitsManager.Instance.Kits.First(k => k.Id == 1);
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit));
        MainManager.Instance.CurrentKit = kit;

        // The start's loading screen leaves first; then the kit is entered as its play button does.
        Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<LoadSceneCanvas>().Length == 0, 5), "the loading screen stayed");
        // The start's Main scene is a bare menu (its canvas lacks the bookmark); only the level's own errors count here.
        lock (Player.Exceptions) Player.Exceptions.Clear();
        Player.RegisterScene("Game", BuildGame);
        TransitionsManager.Instance.TilesTransition("Game");
        Assert.True(Player.RunUntil(() => LevelController.Instance != null && !LevelController.Instance.IsInputLocked, 20), "the level did not start");

        const float dt = 1f / 60f;
        for (int frame = 0; frame < 60 * 600 && !LevelController.Instance.IsGameOver; frame++)
        {
            // A key pressed now is read by its TrackColumn in the next frame, when the pad is on the hit line.
            foreach (Pad pad in PadsManager.Instance.pool.GetActives<Pad>())
                if (!pad.IsPressed && pad.TimeToPerfect <= dt / 2 && pad.TimeToPerfect > -0.1f)
                {
                    Player.SetKey(ColumnKeys[pad.column], true);
                    Player.SetKey(ColumnKeys[pad.column], false);
                }
            Player.Tick(dt);
        }

        var level = LevelController.Instance;
        int points = PointsCounterUI.Instance.GetPoints();
        Assert.True(level.IsGameOver && level.IsGameOverSuccess, "the level was not won");
        Assert.True(level.MaxHitCount > 0 && level.HitCount == level.MaxHitCount, $"{level.HitCount} of {level.MaxHitCount} pads hit");
        Assert.Equal(5, level.ScoreStars);
        Assert.True(points > 0);
        Assert.True(level.IsHighestScore);
        Assert.Equal(points, kit.HighestScore);

        Player.Run(2);
        Assert.Equal(points.ToString(), level.gameOverWin.scoreLabel.text);
        Assert.Equal(points.ToString(), PointsCounterUI.Instance.pointsUI.scoreText.text);
        Assert.Empty(Player.Exceptions);
    }

    static GameObject Go(Component parent, string name) => Ui<RectTransform>(parent, name).gameObject;
    static T With<T>(T component, System.Action<T> set) { set(component); return component; }

    // The Game scene as the editor would hold it (woken together once built), with the persistent managers it reads.
    static void BuildGame()
    {
        var powerUps = Persistent<PowerUpsManager>();
        Set(powerUps, "activePowerUps", new PowerUpActive[0]);
        Set(powerUps, "passivePowerUps", new PowerUpPassive[0]);
        var ads = With(Persistent<AdsManager>(), a => a.androidConfig = new AdsConfig());
        foreach (Component m in new Component[] { Persistent<InAppPurchaseManager>(), Persistent<StoreManager>(), ads, powerUps }) m.gameObject.SetActive(true);

        var root = new GameObject("Game", typeof(RectTransform)).transform;
        root.gameObject.SetActive(false);
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
        var cam = With(Ui<Camera>(root, "Main Camera"), c => { c.orthographic = true; c.gameObject.tag = "MainCamera"; });
        cam.gameObject.AddComponent<CameraController>();
        var levelCtl = Ui<LevelController>(root, "LevelController");
        levelCtl.pauseMenu = Go(root, "PauseMenu");
        levelCtl.pauseMenu.SetActive(false);

        var pad = Prefab("Pad", typeof(SpriteRenderer), typeof(Pad)).GetComponent<Pad>();
        pad.spriteRenderer = pad.GetComponent<SpriteRenderer>();
        pad.styleSprites = new[] { sprite, sprite, sprite, sprite };
        pad.coinSprite = sprite;
        pad.highlight = Go(pad, "Highlight");
        var pads = Ui<PadsManager>(root, "PadsManager");
        pads.pool = Pool(pads, pad.gameObject);
        var columns = With(Ui<GameColumns2D>(pads, "Columns"), c => c.centerChild = true);
        pads.columns = Enumerable.Range(0, 4).Select(i => Go(columns, "Column" + i).transform).ToArray();
        pads.hitLine = With(Ui<RectTransform>(pads, "HitLine"), h => h.localPosition = new Vector3(0, -3f, 0));
        pads.precisions = new[] { Precision("perfect", 1f, 0.05f, 10), Precision("good", 0.5f, 0.1f, 5), Precision("bad", 0f, 0.15f, 1) };
        var touch = Canvas<CanvasScaler>(Go(root, "TrackCanvas"));
        pads.trackColumns = Enumerable.Range(0, 4).Select(i => With(Ui<TrackColumn>(touch, "Track" + i), c =>
        {
            c.gameObject.AddComponent<Image>().color = Color.white.WithAlpha(0f);
            c.index = i;
            c.keyCode = ColumnKeys[i];
        })).ToArray();

        Ui<BonusManager>(root, "BonusManager");
        var text = Prefab("PrecisionText", typeof(RectTransform), typeof(PrecisionText)).GetComponent<PrecisionText>();
        text.precisionText = Ui<TextMeshPro>(text, "Precision");
        text.scoreText = Ui<TextMeshPro>(text, "Score");
        With(Ui<FeedbackManager>(root, "FeedbackManager"), f => { f.textPool = Pool(f, text.gameObject); f.columnsContainer = columns.transform; });

        var hud = Canvas<CanvasScaler>(Go(root, "HudCanvas"));
        var special = Ui<SpecialManager>(root, "SpecialManager");
        special.button = With(Ui<SpecialButton>(hud, "SpecialButton"), b => { b.particles = Go(b, "Particles"); b.image = Ui<Image>(b, "Image"); });
        special.background = Background(root, "SpecialBackground");
        special.powerUpBackground = Background(root, "PowerUpBackground");
        special.progressBar = Ui<SpecialProgress>(hud, "SpecialProgress");
        special.progressBar.foreground = Ui<RectTransform>(special.progressBar, "Foreground");
        special.progressBar.particles = Ui<ParticleSystem>(special.progressBar, "Particles");
        Ui<SpecialShadow>(root, "SpecialShadow").shadow = Ui<SpriteRenderer>(root, "Shadow");
        var combo = Ui<PerfectComboText>(root, "PerfectComboText");
        combo.multiplier = Ui<TextMeshPro>(combo, "Multiplier").gameObject.AddComponent<ComboMultiplier>();
        var perfects = Ui<PerfectCanvasController>(hud, "PerfectCanvas");
        perfects.ComboAnimator = perfects.gameObject.AddComponent<Animator>();
        perfects.NewValue = Ui<TextMeshProUGUI>(perfects, "New");
        perfects.OldValue = Ui<TextMeshProUGUI>(perfects, "Old");

        Ui<GamePowerUpsController>(root, "GamePowerUpsController");
        var slots = Ui<GamePowerUpsManager>(hud, "PowerUps");
        slots.leftSlot = Slot(slots, PowerUpsManager.SlotPosition.Left);
        slots.rightSlot = Slot(slots, PowerUpsManager.SlotPosition.Right);
        var counter = Ui<PointsCounterUI>(hud, "PointsCounter");
        counter.pointsUI = With(Ui<PointsUI>(counter, "Points"), p => p.scoreText = Ui<TextMeshProUGUI>(p, "Text"));
        Ui<TransactionController>(hud, "Transactions").coinPrefab = Prefab("Coin", typeof(RectTransform), typeof(Image));

        var win = levelCtl.gameOverWin = GameOver<GameOverWin>(root, "GameOverWin");
        win.multiplyCoinsText = With(Ui<TextMeshProUGUI>(win, "MultiplyCoins").gameObject.AddComponent<TranslateText>(),
            t => { t.TranslationKey = "app_game_over_multiply_coins"; t.arguments = new string[1]; });
        win.doubleCoins = Go(win, "DoubleCoins");
        win.filledStar = win.emptyStar = sprite;
        win.stars = Enumerable.Range(0, 5).Select(i => Ui<Image>(win, "Star" + i)).ToArray();
        var wallet = win.walletController = Ui<AnimatedButton>(win, "Wallet").gameObject.AddComponent<WalletController>();
        wallet.coinsContainer = Go(wallet, "Coins");
        wallet.gemsContainer = Go(wallet, "Gems");
        wallet.separatorContainer = Go(wallet, "Separator");
        wallet.coinsLabel = Ui<TextMeshProUGUI>(wallet.coinsContainer.transform, "Label");
        wallet.gemsLabel = Ui<TextMeshProUGUI>(wallet.gemsContainer.transform, "Label");
        wallet.startsHidden = true;
        win.bestLabel = Ui<TextMeshProUGUI>(win, "Best");
        win.coinsIcon = Ui<RectTransform>(win, "CoinsIcon");
        var lose = levelCtl.gameOverLose = GameOver<GameOverLose>(root, "GameOverLose");
        lose.foregroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(lose, "Front" + i)).ToArray();
        lose.loseLabel = Ui<TextMeshProUGUI>(lose, "Lose");
        lose.continueContainer = Go(lose, "Continue");

        root.gameObject.SetActive(true);
    }

    static T Persistent<T>() where T : Component => With(new GameObject(typeof(T).Name), g => g.SetActive(false)).AddComponent<T>();

    static Pool Pool(Component parent, GameObject prefab) =>
        With(Ui<Pool>(parent, prefab.name + "Pool"), p => { p.prefab = prefab; p.autoIncreaseSize = true; });

    static PadHitPrecision Precision(string id, float satisfaction, float threshold, int score) =>
        new PadHitPrecision { id = id, satisfaction = satisfaction, threshold = threshold, score = score };

    static SpecialBackground Background(Component parent, string name) =>
        With(Ui<SpecialBackground>(parent, name), b => { b.top = Ui<SpriteRenderer>(b, "Top"); b.bottom = Ui<SpriteRenderer>(b, "Bottom"); });

    static GamePowerUpSlot Slot(Component parent, PowerUpsManager.SlotPosition position) => With(Ui<GamePowerUpSlot>(parent, position + "Slot"), s =>
    {
        s.position = position;
        s.image = Ui<Image>(s, "Image");
        s.countTag = Ui<RectTransform>(s, "CountTag");
        s.countLabel = Ui<TextMeshProUGUI>(s.countTag, "Count");
        s.overlay = Ui<Image>(s, "Overlay");
    });

    static T GameOver<T>(Component parent, string name) where T : GameOverUI => With(Canvas<T>(Go(parent, name)), s =>
    {
        s.backgroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(s, "Tile" + i)).ToArray();
        foreach (var label in new[] { "hitsLabel", "coinsLabel", "scoreLabel", "kitNameLabel", "progressLabel" }) Set(s, label, Ui<TextMeshProUGUI>(s, label));
        s.backButton = Ui<RectTransform>(s, "Back");
        s.buttons = new[] { Ui<AnimatedButton>(s, "Restart"), Ui<AnimatedButton>(s, "Menu") };
        s.table = Ui<GameOverTable>(s, "Table");
        Ui<GameOverTableRow>(s.table, "Row");
        s.coinsRow = Go(s.table, "CoinsRow");
    });
}
