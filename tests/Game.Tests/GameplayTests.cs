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
                if (!pad.IsPressed && pad.TimeToPerfect <= dt / 2 && pad.TimeToPerfect > -0.1f) { Player.SetKey(ColumnKeys[pad.column], true); Player.SetKey(ColumnKeys[pad.column], false); }
            Player.Tick(dt);
        }

        var level = LevelController.Instance;
        int points = PointsCounterUI.Instance.GetPoints();
        Assert.True(level.IsGameOver && level.IsGameOverSuccess, "the level was not won");
        Assert.True(level.MaxHitCount > 0 && level.HitCount == level.MaxHitCount, $"{level.HitCount} of {level.MaxHitCount} pads hit");
        Assert.Equal(5, level.ScoreStars);
        Assert.True(points > 0 && level.IsHighestScore, $"{points} points is not the new best");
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
        With(Ui<Camera>(root, "Main Camera"), c => { c.orthographic = true; c.gameObject.tag = "MainCamera"; c.gameObject.AddComponent<CameraController>(); });
        var levelCtl = Ui<LevelController>(root, "LevelController");
        levelCtl.pauseMenu = With(Go(root, "PauseMenu"), g => g.SetActive(false));

        var pad = With(Prefab("Pad", typeof(SpriteRenderer), typeof(Pad)).GetComponent<Pad>(), p => { p.spriteRenderer = p.GetComponent<SpriteRenderer>(); p.highlight = Go(p, "Highlight"); });
        pad.styleSprites = new[] { pad.coinSprite = sprite, sprite, sprite, sprite };
        var pads = Ui<PadsManager>(root, "PadsManager");
        pads.pool = Pool(pads, pad.gameObject);
        var columns = With(Ui<GameColumns2D>(pads, "Columns"), c => c.centerChild = true);
        pads.columns = Enumerable.Range(0, 4).Select(i => Go(columns, "Column" + i).transform).ToArray();
        pads.hitLine = With(Ui<RectTransform>(pads, "HitLine"), h => h.localPosition = new Vector3(0, -3f, 0));
        pads.precisions = new[] { Precision("perfect", 1f, 0.05f, 10), Precision("good", 0.5f, 0.1f, 5), Precision("bad", 0f, 0.15f, 1) };
        var touch = Canvas<CanvasScaler>(Go(root, "TrackCanvas"));
        pads.trackColumns = Enumerable.Range(0, 4).Select(i => With(Ui<TrackColumn>(touch, "Track" + i), c =>
            { c.gameObject.AddComponent<Image>().color = Color.white.WithAlpha(0f); c.index = i; c.keyCode = ColumnKeys[i]; })).ToArray();

        Ui<BonusManager>(root, "BonusManager");
        var text = With(Prefab("PrecisionText", typeof(RectTransform), typeof(PrecisionText)).GetComponent<PrecisionText>(),
            t => { t.precisionText = Ui<TextMeshPro>(t, "Precision"); t.scoreText = Ui<TextMeshPro>(t, "Score"); });
        With(Ui<FeedbackManager>(root, "FeedbackManager"), f => { f.textPool = Pool(f, text.gameObject); f.columnsContainer = columns.transform; });

        var hud = Canvas<CanvasScaler>(Go(root, "HudCanvas"));
        var special = Ui<SpecialManager>(root, "SpecialManager");
        special.button = With(Ui<SpecialButton>(hud, "SpecialButton"), b => { b.particles = Go(b, "Particles"); b.image = Ui<Image>(b, "Image"); });
        special.background = Background(root, "SpecialBackground");
        special.powerUpBackground = Background(root, "PowerUpBackground");
        special.progressBar = With(Ui<SpecialProgress>(hud, "SpecialProgress"), b => { b.foreground = Ui<RectTransform>(b, "Foreground"); b.particles = Ui<ParticleSystem>(b, "Particles"); });
        Ui<SpecialShadow>(root, "SpecialShadow").shadow = Ui<SpriteRenderer>(root, "Shadow");
        With(Ui<PerfectComboText>(root, "PerfectComboText"), c => c.multiplier = Ui<TextMeshPro>(c, "Multiplier").gameObject.AddComponent<ComboMultiplier>());
        With(Ui<PerfectCanvasController>(hud, "PerfectCanvas"), p =>
            { p.ComboAnimator = p.gameObject.AddComponent<Animator>(); p.NewValue = Ui<TextMeshProUGUI>(p, "New"); p.OldValue = Ui<TextMeshProUGUI>(p, "Old"); });

        Ui<GamePowerUpsController>(root, "GamePowerUpsController");
        With(Ui<GamePowerUpsManager>(hud, "PowerUps"), m => { m.leftSlot = Slot(m, PowerUpsManager.SlotPosition.Left); m.rightSlot = Slot(m, PowerUpsManager.SlotPosition.Right); });
        With(Ui<PointsCounterUI>(hud, "PointsCounter"), c => c.pointsUI = With(Ui<PointsUI>(c, "Points"), p => p.scoreText = Ui<TextMeshProUGUI>(p, "Text")));
        Ui<TransactionController>(hud, "Transactions").coinPrefab = Prefab("Coin", typeof(RectTransform), typeof(Image));

        var win = levelCtl.gameOverWin = GameOver<GameOverWin>(root, "GameOverWin");
        win.multiplyCoinsText = With(Ui<TextMeshProUGUI>(win, "MultiplyCoins").gameObject.AddComponent<TranslateText>(),
            t => { t.TranslationKey = "app_game_over_multiply_coins"; t.arguments = new string[1]; });
        win.doubleCoins = Go(win, "DoubleCoins");
        win.filledStar = win.emptyStar = sprite;
        win.stars = Enumerable.Range(0, 5).Select(i => Ui<Image>(win, "Star" + i)).ToArray();
        var wallet = win.walletController = With(Ui<AnimatedButton>(win, "Wallet").gameObject.AddComponent<WalletController>(), w => w.startsHidden = true);
        wallet.coinsLabel = Ui<TextMeshProUGUI>((wallet.coinsContainer = Go(wallet, "Coins")).transform, "Label");
        wallet.gemsLabel = Ui<TextMeshProUGUI>((wallet.gemsContainer = Go(wallet, "Gems")).transform, "Label");
        wallet.separatorContainer = Go(wallet, "Separator");
        win.bestLabel = Ui<TextMeshProUGUI>(win, "Best");
        win.coinsIcon = Ui<RectTransform>(win, "CoinsIcon");
        var lose = levelCtl.gameOverLose = GameOver<GameOverLose>(root, "GameOverLose");
        lose.foregroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(lose, "Front" + i)).ToArray();
        lose.loseLabel = Ui<TextMeshProUGUI>(lose, "Lose");
        lose.continueContainer = Go(lose, "Continue");

        root.gameObject.SetActive(true);
    }

    static T Persistent<T>() where T : Component => With(new GameObject(typeof(T).Name), g => g.SetActive(false)).AddComponent<T>();

    static Pool Pool(Component parent, GameObject prefab) => With(Ui<Pool>(parent, prefab.name + "Pool"), p => { p.prefab = prefab; p.autoIncreaseSize = true; });

    static PadHitPrecision Precision(string id, float satisfaction, float threshold, int score) => new PadHitPrecision { id = id, satisfaction = satisfaction, threshold = threshold, score = score };

    static SpecialBackground Background(Component parent, string name) =>
        With(Ui<SpecialBackground>(parent, name), b => { b.top = Ui<SpriteRenderer>(b, "Top"); b.bottom = Ui<SpriteRenderer>(b, "Bottom"); });

    static GamePowerUpSlot Slot(Component parent, PowerUpsManager.SlotPosition position) => With(Ui<GamePowerUpSlot>(parent, position + "Slot"), s =>
    {
        s.position = position;
        s.countLabel = Ui<TextMeshProUGUI>(s.countTag = Ui<RectTransform>(s, "CountTag"), "Count");
        s.image = Ui<Image>(s, "Image");
        s.overlay = Ui<Image>(s, "Overlay");
    });

    static T GameOver<T>(Component parent, string name) where T : GameOverUI => With(Canvas<T>(Go(parent, name)), s =>
    {
        s.backgroundTiles = Enumerable.Range(0, 4).Select(i => Ui<RectTransform>(s, "Tile" + i)).ToArray();
        foreach (var label in new[] { "hitsLabel", "coinsLabel", "scoreLabel", "kitNameLabel", "progressLabel" }) Set(s, label, Ui<TextMeshProUGUI>(s, label));
        s.backButton = Ui<RectTransform>(s, "Back");
        s.buttons = new[] { Ui<AnimatedButton>(s, "Restart"), Ui<AnimatedButton>(s, "Menu") };
        s.table = Ui<GameOverTable>(s, "Table");
        s.coinsRow = Ui<GameOverTableRow>(s.table, "CoinsRow").gameObject;
    });
}
