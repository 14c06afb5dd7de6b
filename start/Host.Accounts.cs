// The host's part for accounts, the season ranking and multiplayer: their managers and canvases.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    // LoginManager subscribes to FacebookManager in its Awake, so Facebook wakes first.
    static IEnumerable<GameObject> AccountManagers()
    {
        yield return Prefab("FacebookManager", typeof(FacebookManager));
        yield return Prefab("LoginManager", typeof(LoginManager));
        yield return Prefab("BackupManager", typeof(BackupManager));
        // Unlike the three managers above, this component is added here rather than passed to
        // Prefab, so its transitionPrefab can be set in the same step; the value is the overlay
        // that TransitionOverlay builds.
        var mp = Prefab("MultiplayerManager");
        mp.AddComponent<MultiplayerManager>().transitionPrefab = TransitionOverlay().gameObject;
        yield return mp;
    }

    /// <summary>
    /// Builds the MPTransition screen and wires its fields: a panel for the local player with a
    /// picture and details, the versus image, and two opponent panels from Panel. The controller is
    /// returned, and only its gameObject is kept by the caller.
    /// </summary>
    static MPTransitionController TransitionOverlay()
    {
        var t = Screen<MPTransitionController>("MPTransition");
        t.background = Ui<Image>(t, "Background");
        t.mePanel = Ui<RectTransform>(t, "MePanel");
        // The picture is looked up under mePanel, not under the screen, so it sits inside the
        // local player's panel.
        t.meImage = Ui<WebImage>(t.mePanel, "Picture");
        // Details is called here and once in each Panel call, so three separate detail blocks
        // exist: one for the local player and one per opponent.
        t.meDetails = Details(t.mePanel);
        t.versusImage = Ui<Image>(t, "Versus");
        t.player1Panel = Panel(t, "Player1");
        t.player2Panel = Panel(t, "Player2");
        return t;
    }

    /// <summary>
    /// The coins badge's label is looked up under the badge rather than under the details, so it
    /// sits one level deeper than the name label.
    /// </summary>
    static MPTransitionUserDetails Details(Component parent) => With(Ui<MPTransitionUserDetails>(parent, "Details"), d =>
    {
        d.label = Ui<TextMeshProUGUI>(d, "Name");
        d.coinsBadge = Ui<MPTransitionCoinsBadge>(d, "Coins");
        d.coinsBadge.label = Ui<TextMeshProUGUI>(d.coinsBadge, "Label");
    });

    /// <summary>
    /// Each opponent panel gets a roulette sized 100 by 100 with a default sprite, a list of two
    /// placeholder sprites and its own details block.
    /// </summary>
    static MPTransitionPanel Panel(Component parent, string name) => With(Ui<MPTransitionPanel>(parent, name), p =>
    {
        p.randomizationController = With(Ui<MPRandomizationController>(p, "Roulette"), r =>
        {
            ((RectTransform)r.transform).sizeDelta = new Vector2(100, 100);
            r.defaultSprite = Blank();
            r.sprites = new[] { Blank(), Blank() };
        });
        p.details = Details(p);
    });

    /// <summary>
    /// Returns a pair of siblings under the same parent. For example, Field(x, "Email") gives an
    /// InputField named "Email" and an AnimatedButton named "EmailButton".
    /// </summary>
    static (InputField, AnimatedButton) Field(Component parent, string name) => (Ui<InputField>(parent, name), Ui<AnimatedButton>(parent, name + "Button"));

    /// <summary>
    /// This is an iterator, so nothing is built until the caller enumerates it, and each
    /// enumeration builds every canvas again. The ids come out in the order login, register,
    /// reset_password, season_ranking.
    /// </summary>
    static IEnumerable<(string id, GameObject prefab)> AccountCanvases()
    {
        var login = Screen<LoginCanvas>("LoginCanvas");
        login.loginController = With(Ui<LoginController>(login, "Form"), c =>
        {
            c.emailInput = Ui<InputField>(c, "Email");
            c.passwordInput = Ui<InputField>(c, "Password");
            // The back button targets the canvas itself with "Dismiss", while the other four
            // buttons target the form controller c.
            c.backButton = Button(c, "Back", login, "Dismiss");
            c.loginButton = Button(c, "Login", c, "LoginWithEmail");
            c.facebookButton = Button(c, "Facebook", c, "LoginWithFacebook");
            c.forgotButton = Button(c, "Forgot", c, "ResetPassword");
            c.registerButton = Button(c, "Register", c, "Register");
        });
        // The pair is yielded only after every field of the form has been set, so the caller never
        // receives a half-wired screen.
        yield return ("login", login.gameObject);

        var register = Screen<RegisterCanvas>("RegisterCanvas");
        register.nameInput = Ui<InputField>(register, "Name");
        register.emailInput = Ui<InputField>(register, "Email");
        register.passwordInput = Ui<InputField>(register, "Password");
        register.pictureImage = Ui<Image>(register, "Picture");
        register.registerButton = Button(register, "Register", register, "Register");
        register.pictureButton = Button(register, "PickPicture", register, "PickPicture");
        // The register and reset screens get their back button through Back, unlike the login
        // form, which wires its own button to the canvas.
        Back(register);
        yield return ("register", register.gameObject);

        var reset = Screen<ResetPasswordCanvas>("ResetPasswordCanvas");
        reset.emailInput = Ui<InputField>(reset, "Email");
        reset.sendButton = Button(reset, "Send", reset, "Send");
        Back(reset);
        yield return ("reset_password", reset.gameObject);

        yield return ("season_ranking", SeasonRanking().gameObject);
    }

    /// <summary>
    /// Builds the season ranking screen: a rank controller whose content is a season controller,
    /// with a loading view, a retry button, a row template, the season plate and the page dots with
    /// previous and next buttons.
    /// </summary>
    static SeasonRankCanvas SeasonRanking()
    {
        var canvas = Screen<SeasonRankCanvas>("SeasonRankCanvas");
        Back(canvas);
        var rank = canvas.rank = Ui<RankController>(canvas, "Rank");
        var season = Ui<SeasonRankController>(rank, "Season");
        // The two controllers point at each other: the rank holds the season as its content, and
        // the season holds the rank back.
        rank.content = season;
        season.rankController = rank;
        // An Animator is added to the loading view at runtime; no controller is assigned to it
        // here.
        rank.loading = With(Ui<RankLoadingController>(rank, "Loading"), l =>
            { l.background = Ui<Image>(l, "Background"); l.indicator = Ui<RectTransform>(l, "Indicator"); l.animator = l.gameObject.AddComponent<Animator>(); });
        rank.retryButton = Ui<AnimatedButton>(rank, "Retry");
        rank.retryButton.gameObject.AddComponent<RankRetryButton>();
        rank.rowsContainer = Ui<RectTransform>(rank, "Rows");
        // The row template is wired field by field, and only its gameObject is stored in
        // rank.rowPrefab at the end.
        var row = Prefab("RankRow", typeof(RectTransform)).AddComponent<RankRow>();
        row.positionLabel = Ui<TextMeshProUGUI>(row, "Position");
        row.nameLabel = Ui<TextMeshProUGUI>(row, "Name");
        row.scoreLabel = Ui<TextMeshProUGUI>(row, "Score");
        row.picture = Ui<WebImage>(row, "Picture");
        row.separator = Ui<RankRowEndSeparator>(row, "Separator");
        // The separator's two fields are set through Set, by name as a string rather than by
        // direct assignment, so the strings must match the field names defaultSeparator and
        // playerSeparator.
        Set(row.separator, "defaultSeparator", Go(row.separator, "Default"));
        Set(row.separator, "playerSeparator", Go(row.separator, "Player"));
        rank.rowPrefab = row.gameObject;

        season.plate = With(Ui<SeasonRankPlate>(season, "Plate"), p =>
            { p.dateRangeLabel = Ui<TextMeshProUGUI>(p, "Dates"); p.countDownLabel = Ui<TextMeshProUGUI>(p, "CountDown").gameObject.AddComponent<CountDownDateLabel>(); });
        season.seasonLabel = Label(season, "SeasonLabel", "app_season_name", 1);
        season.currentSeasonCount = Label(season, "Count", "app_season_count", 2);
        season.pagesContainer = Ui<RectTransform>(season, "Pages");
        // The page template carries the indicator component; the Dot image below is added to the
        // template itself, so every page made from it has one.
        season.pagePrefab = Prefab("Page", typeof(RectTransform), typeof(SeasonRankPageIndicator));
        Ui<Image>(season.pagePrefab.transform, "Dot");
        season.previousButton = Button(season, "Previous", season, "PreviousSeason");
        season.nextButton = Button(season, "Next", season, "NextSeason");
        // The Rewards button is not stored anywhere; only its click wiring to ShowRewards matters.
        Button(season, "Rewards", season, "ShowRewards");
        return canvas;
    }

    /// <summary>The settings canvas's account panel, called by its builder: it shows and hides with the canvas.</summary>
    static void SettingsAccountPanel(CanvasToggler canvas, Transform settingsContent)
    {
        var panel = Ui<RectTransform>(settingsContent, "AccountPanel");
        panel.gameObject.SetActive(false); // woken once wired
        // The info block shows either the success container with the user's picture and name, or
        // the error container, which starts inactive.
        var info = Ui<SettingsLoginInfo>(panel, "Info");
        info.picture = Ui<WebImage>(info, "Picture");
        info.userNameLabel = Ui<Text>(info, "Name");
        info.successContainer = Go(info, "Success");
        info.errorContainer = With(Go(info, "Error"), g => g.SetActive(false));
        // The popup reuses info.picture instead of making its own picture, so both point at the
        // same WebImage. The Logout button is wired but not stored.
        info.popup = With(Ui<LoginOptionsPopup>(panel, "Options"), p =>
            { p.content = Ui<RectTransform>(p, "Content"); p.background = Ui<Image>(p, "Background"); p.picture = info.picture; p.changePictureOption = Button(p.content, "ChangePicture", p, "ChangePicture"); Button(p.content, "Logout", p, "Logout"); });
        // The Options button sits inside the success container, so it is only reachable while that
        // container is shown, and its click toggles the popup.
        Button(info.successContainer.transform, "Options", info.popup, "ToggleVisibility");
        var login = panel.gameObject.AddComponent<SettingsLoginController>();
        login.loggedInContainer = Go(panel, "LoggedIn");
        login.loggedOutContainer = Go(panel, "LoggedOut");
        // Both authentication buttons live under the logged-out container and call the controller
        // that is added to the panel just above.
        login.authenticationButtons = new[] { Button(login.loggedOutContainer.transform, "Email", login, "RequestEmailLogin"), Button(login.loggedOutContainer.transform, "Facebook", login, "RequestFacebookLogin") };
        // The inner OnEvent hooks onShow to Show. Its result is then the first argument of the
        // outer call, which hooks onHide to Hide.
        OnEvent(OnEvent(canvas, login, "Show", "onShow", "true"), login, "Hide", "onHide", "true");
        panel.gameObject.SetActive(true);
    }

    /// <summary>The Game scene's multiplayer parts (header, positions, results), called by its builder.</summary>
    static void MultiplayerGameParts(Transform gameRoot, Component hud)
    {
        var canvas = Canvas<MPMainCanvas>(Go(gameRoot, "MPMainCanvas"));
        var header = Ui<MPHeader>(canvas, "Header");
        var mp = Ui<MPGameController>(gameRoot, "MPGameController");
        header.quitButton = Button(header, "Quit", mp, "AskForQuit");
        var positions = Ui<MPPositionsController>(header, "Positions");
        // The badge template is built inside the lambda handed to Once under the key "Badge", with
        // main set to false. The header's own MainBadge below gets true.
        positions.badgePrefab = Once("Badge", () => Badge(Prefab("Badge", typeof(RectTransform), typeof(PlayerPerformanceBadge)).GetComponent<PlayerPerformanceBadge>(), false).gameObject);
        Badge(Ui<PlayerPerformanceBadge>(positions, "MainBadge"), true);

        var over = Canvas<MPGameOver>(Go(gameRoot, "MPGameOver"));
        over.background = Ui<Image>(over, "Background");
        over.gradient = Ui<Image>(over, "Gradient");
        over.titleContainer = Ui<RectTransform>(over, "Title");
        over.titleLabel = Ui<TextMeshProUGUI>(over.titleContainer, "Label");
        over.coinsLabel = Ui<TextMeshProUGUI>(over.titleContainer, "Coins");
        // There is a single particle system, wrapped in a one-element array.
        over.winParticles = new[] { Ui<ParticleSystem>(over, "Particles") };
        over.restartButton = Button(over, "Restart", over, "StartNewMatch");
        over.backButton = Button(over, "Back", over, "BackToMenu");
        // The price label for a new match is a child of the restart button, not of the game-over
        // canvas.
        over.restartCoinsLabel = Ui<TextMeshProUGUI>(over.restartButton, "Coins");
        over.walletController = With(Wallet(over), w => w.startsHidden = true);
        var podium = Ui<MPPodium>(over, "Podium");
        podium.gameObject.AddComponent<ScaleAccordingToCanvas>();
        // Builds Column0 to Column2. Index 0 is the local player at position 1, and for example
        // index 2 gives Column2 at position 3. ToArray makes all three columns at once, instead of
        // on each enumeration.
        podium.columns = Enumerable.Range(0, 3).Select(i => With(Ui<MPPodiumColumn>(podium, "Column" + i), c =>
        {
            c.isMe = i == 0;
            c.position = i + 1;
            c.image = Ui<WebImage>(c, "Picture");
            c.nameLabel = Ui<TextMeshProUGUI>(c, "Name");
            c.coinsLabel = Ui<TextMeshProUGUI>(c, "Coins");
            c.scoreLabel = Ui<TextMeshProUGUI>(c, "Score");
        })).ToArray();
    }

    /// <summary>
    /// Sets isMainPlayer by name through Set, wires the picture, score, special indicator and
    /// power-up icon, and returns the same badge so the caller can take its gameObject.
    /// </summary>
    static PlayerPerformanceBadge Badge(PlayerPerformanceBadge badge, bool main) => With(badge, b =>
    {
        Set(b, "isMainPlayer", main);
        b.picture = Ui<WebImage>(b, "Picture");
        b.scoreLabel = Ui<TextMeshProUGUI>(b, "Score");
        b.specialIndicator = Go(b, "Special");
        b.powerUpIcon = Ui<Image>(b, "PowerUp");
    });

    /// <summary>
    /// Scene alerts are set up first. The canvas object stays inactive while its season labels,
    /// duration label and three price labels are wired, and wakes at the end.
    /// </summary>
    public static void BuildSeasonRewards()
    {
        SceneAlerts();
        var go = new GameObject("SeasonRewardsCanvas");
        go.SetActive(false); // woken once wired
        var canvas = Canvas<CanvasScaler>(go);
        var rewards = Ui<SeasonRewardsController>(canvas, "Rewards");
        Button(rewards, "Back", rewards, "PopScene");
        rewards.seasonLabel = Label(rewards, "Season", "app_season_name", 1);
        rewards.seasonDurationLabel = Label(rewards, "Duration", "app_season_from_to", 2);
        // Creates the labels Price0, Price1 and Price2 now, because ToArray forces the lazy
        // Select.
        rewards.prices = Enumerable.Range(0, 3).Select(i => Ui<TextMeshProUGUI>(rewards, "Price" + i)).ToArray();
        go.SetActive(true);
    }
}
