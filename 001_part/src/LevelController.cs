using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs a level of the current kit (or, while calibrating, the calibration kit): loads its tiles
/// and music, keeps the music time with the calibration delay, pauses, slows down, ends in a win
/// or a lose, continues after a lose and leaves the scene.
/// </summary>
public class LevelController : MonoBehaviour
{
    public static LevelController Instance;

    public GameOverWin gameOverWin;
    public GameOverLose gameOverLose;
    public GameObject pauseMenu;

    /// <summary>
    /// Seconds of falling pads before the music starts, also given back on a continue.
    /// </summary>
    [SerializeField] float startDelay = 2f;
    /// <summary>
    /// Pads missed in a row that lose the level.
    /// </summary>
    [SerializeField] int missesToLose = 5;
    [SerializeField] float defaultMusicDelay = 0.285f;
    /// <summary>
    /// The kit in StreamingAssets played while calibrating.
    /// </summary>
    [SerializeField] string calibrationKitName = "Calibration";

    public Action onGameStart;
    public Action onPause;
    public Action onResume;
    public Action<bool> onGameOver;

    /// <summary>
    /// Set once the player has watched the ad for five times the coins; restart and back then
    /// skip the interstitial.
    /// </summary>
    [NonSerialized]
    public bool multiplyCoins;

    private Kit kit;
    private AudioSource backSource;
    private AudioSource frontSource;
    private float musicTime;
    private float musicDelay;
    private float speedMultiplier = 1f;
    private float levelDuration;
    private int hitCount;
    private int perfectCount;
    private int maxHitCount;
    private int missesInARow;
    private int coinsOnStart;
    private int recordedPoints;
    private bool isStarted;
    private bool isPaused;
    private bool isGameOver;
    private bool isGameOverSuccess;
    private bool isHighestScore;
    private bool isContinuing;
    private bool isQuitting;
    private PerformanceData performance = new PerformanceData();

    #region Properties

    public bool IsInputLocked
    {
        get { return !isStarted || isPaused || isGameOver || isQuitting; }
    }

    public bool IsCalibrating
    {
        get { return MainManager.Instance.NeedsCalibration; }
    }

    public bool IsMultiplayer
    {
        get { return MainManager.Instance.isMultiplayer; }
    }

    public bool IsPaused
    {
        get { return isPaused; }
    }

    public bool IsGameOver
    {
        get { return isGameOver; }
    }

    public bool IsGameOverSuccess
    {
        get { return isGameOverSuccess; }
    }

    public bool IsHighestScore
    {
        get { return isHighestScore; }
    }

    public bool IsContinuing
    {
        get { return isContinuing; }
    }

    /// <summary>
    /// A lost level may be continued once.
    /// </summary>
    public bool CanContinue
    {
        get { return !isContinuing; }
    }

    public int HitCount
    {
        get { return hitCount; }
    }

    /// <summary>
    /// The level's pads, coins left out.
    /// </summary>
    public int MaxHitCount
    {
        get { return maxHitCount; }
    }

    /// <summary>
    /// How far the music has come towards the last pad, 0 to 1.
    /// </summary>
    public float Progress
    {
        get { return Mathf.Clamp01(MusicTime / levelDuration); }
    }

    /// <summary>
    /// Perfect hits over the level's pads; sent as the score's hits and kept as the kit's best.
    /// </summary>
    float PerfectRatio
    {
        get { return maxHitCount == 0 ? 0 : (float)perfectCount / maxHitCount; }
    }

    /// <summary>
    /// 0 to 5, from the perfect ratio as Kit.Stars does.
    /// </summary>
    public int ScoreStars
    {
        get { return Mathf.RoundToInt(Mathf.Lerp(0f, 5f, PerfectRatio)); }
    }

    public int CoinsOnStart
    {
        get { return coinsOnStart; }
    }

    /// <summary>
    /// Seconds of music the player hears now, on the clock of TileData.time: the music's position
    /// less the output delay found by calibration. Negative before the music starts.
    /// </summary>
    public float MusicTime
    {
        get { return musicTime - musicDelay; }
    }

    #endregion

    void Awake()
    {
        Instance = this;

        backSource = gameObject.AddComponent<AudioSource>();
        frontSource = gameObject.AddComponent<AudioSource>();

        musicTime = -startDelay;
        RecalculateMusicDelay();
    }

    IEnumerator Start()
    {
        kit = IsCalibrating ? Kit.LoadFromStreamingAssets(calibrationKitName) : MainManager.Instance.CurrentKit;

        // Filters the tiles by difficulty and sets the kit's speed; no coins while calibrating.
        LevelData level = kit.LoadLevelData(!IsCalibrating);
        levelDuration = level.tiles.Last().time;
        maxHitCount = level.tiles.Count(x => !x.isCoin);

        PadsManager.Instance.onPadFinish += OnPadFinish;
        PadsManager.Instance.onAllPadsFinish += OnAllPadsFinish;
        PadsManager.Instance.Load(level.tiles, kit.Speed);

        SpecialManager.Instance.onSpecialStart += RecordSpecial;
        GamePowerUpsManager.Instance.onPowerUpStart.AddListener(RecordPowerUp);

        yield return kit.LoadMusicAsync(Kit.MusicLayer.Back, clip => backSource.clip = clip);
        yield return kit.LoadMusicAsync(Kit.MusicLayer.Front, clip => frontSource.clip = clip);

        coinsOnStart = WalletManager.Instance.Coins;

        if (!IsCalibrating)
        {
            MainManager.Instance.KitStartCount++;
            NotificationsManager.Instance.AskForNotificationsIfNeeded();
            Analytics.KitStart(kit);
        }

        if (IsMultiplayer)
            MPHeader.Instance.Show();

        isStarted = true;

        if (onGameStart != null)
            onGameStart();
    }

    void Update()
    {
        if (IsInputLocked)
            return;

        // The music is the clock while it plays; before it starts and after it ends the clock runs
        // on the frame time.
        if (backSource.isPlaying)
        {
            musicTime = backSource.time;
        }
        else
        {
            float previous = musicTime;
            musicTime += Time.deltaTime * speedMultiplier;

            if (previous < 0 && musicTime >= 0)
                PlayMusic();
        }

        RecordPoints();
    }

    /// <summary>
    /// Starts both layers at the clock's position, if it is within the music.
    /// </summary>
    void PlayMusic()
    {
        if (musicTime < 0 || musicTime >= backSource.clip.length)
            return;

        foreach (AudioSource source in new[] { backSource, frontSource })
        {
            source.pitch = speedMultiplier;
            source.time = musicTime;
            source.Play();
        }
    }

    void PauseMusic()
    {
        backSource.Pause();
        frontSource.Pause();
    }

    public void RecalculateMusicDelay()
    {
        musicDelay = UserPreferences.GetFloat("calibration", defaultMusicDelay);
    }

    #region Pause

    public void Pause()
    {
        if (IsInputLocked)
            return;

        SilentPause();
        pauseMenu.SetActive(true);
    }

    /// <summary>
    /// Pauses the level without showing the pause menu.
    /// </summary>
    public void SilentPause()
    {
        isPaused = true;
        PauseMusic();

        if (onPause != null)
            onPause();
    }

    public void Resume()
    {
        if (!isPaused)
            return;

        pauseMenu.SetActive(false);
        isPaused = false;
        PlayMusic();

        if (onResume != null)
            onResume();
    }

    #endregion

    #region Slow down

    /// <summary>
    /// Slows the music and so the pads with it, which keep falling on the beats.
    /// </summary>
    public void ActivateSlowDown(float speedMultiplier)
    {
        this.speedMultiplier = speedMultiplier;
        backSource.pitch = speedMultiplier;
        frontSource.pitch = speedMultiplier;
    }

    public void DeactivateSlowDown()
    {
        ActivateSlowDown(1f);
    }

    #endregion

    #region Pads

    void OnPadFinish(Pad pad)
    {
        if (pad.tileData.isCoin)
            return;

        if (pad.IsPressed)
        {
            hitCount++;
            if (pad.Precision.IsPerfect)
                perfectCount++;
        }

        missesInARow = pad.IsPressed ? 0 : missesInARow + 1;

        // A calibration cannot be lost.
        if (missesInARow >= missesToLose && !isGameOver && !IsCalibrating)
            GameOver(false);
    }

    void OnAllPadsFinish()
    {
        if (IsCalibrating)
            FinishCalibration();
        else
            GameOver(true);
    }

    #endregion

    #region Game over

    void GameOver(bool success)
    {
        isGameOver = true;
        isGameOverSuccess = success;

        if (!success)
        {
            PauseMusic();
            AudioManager.Instance.PlayEffect(AudioManager.BOOING);
        }

        if (onGameOver != null)
            onGameOver(success);

        if (success)
            SaveScore();

        if (IsMultiplayer)
            MPGameController.Instance.OnGameOver();
        else if (success)
            gameOverWin.Show();
        else
            gameOverLose.Show(CanContinue);
    }

    void SaveScore()
    {
        RecordPoints();
        int points = PointsCounterUI.Instance.GetPoints();

        isHighestScore = points > kit.HighestScore;
        if (isHighestScore)
            kit.HighestScore = points;

        kit.BestPerfectRatio = Mathf.Max(kit.BestPerfectRatio, PerfectRatio);

        // Scores belong to an account. Run on the persistent requests controller so leaving the
        // scene does not drop it; it is queued when the server cannot be reached.
        if (!string.IsNullOrEmpty(APIBase.UserToken))
            APIRequestsController.Instance.StartCoroutine(API.SendScore(kit.Id, points, PerfectRatio, (int)MainManager.Instance.Difficulty, performance));
    }

    /// <summary>
    /// After a lose: the lose screen leaves, then play goes on from startDelay seconds back.
    /// </summary>
    public void Continue()
    {
        isContinuing = true;

        gameOverLose.Hide(() => {
            isGameOver = false;
            missesInARow = 0;
            musicTime -= startDelay;
            PlayMusic();
        });
    }

    void FinishCalibration()
    {
        CalibrationController.HasCalibratedBefore = true;
        TutorialController.WantsTutorial = false;
        MainManager.Instance.NeedsCalibration = false;
        Analytics.GameCalibrate();

        WillQuitScene();

        // From a kit's start the kit is played now; from the settings the player goes back there.
        if (MainManager.Instance.CurrentKit != null)
            TransitionsManager.Instance.TilesTransition("Game");
        else
            SceneNavigation.Pop();
    }

    #endregion

    #region Performance

    void RecordPoints()
    {
        int points = PointsCounterUI.Instance.GetPoints();
        if (points == recordedPoints)
            return;

        recordedPoints = points;
        performance.scores.Add(new PerformanceScore { time = MusicTime, score = points });
    }

    void RecordSpecial()
    {
        // A power-up's special is recorded as its power-up.
        if (!SpecialManager.Instance.ActivatedFromPowerUp)
            performance.specials.Add(new PerformanceSpecial { time = MusicTime, duration = SpecialManager.Instance.SpecialDuration });
    }

    void RecordPowerUp(PowerUpActive powerUp)
    {
        performance.powerUps.Add(new PerformancePowerUp { time = MusicTime, id = powerUp.Id });
    }

    #endregion

    #region Leaving

    /// <summary>
    /// Stops the level before the scene is left.
    /// </summary>
    public void WillQuitScene()
    {
        isQuitting = true;

        backSource.Stop();
        frontSource.Stop();
        kit.UnloadAssetBundle();
    }

    public void Restart()
    {
        LeaveTo("Game");
    }

    public void BackToMusicPreview()
    {
        MainMenuController.WantsMusicPreview = true;
        LeaveTo("Main");
    }

    public void BackToKitsMenu()
    {
        MainMenuController.WantsKitsList = true;
        LeaveTo("Main");
    }

    void LeaveTo(string scene)
    {
        if (!isGameOver)
            Analytics.KitCancel(kit);

        WillQuitScene();
        TransitionsManager.Instance.TilesTransition(scene);
    }

    #endregion

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
