using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>A level of kit 1 played by keys, and once by touches: scoring, the special, pause, the win and lose screens.</summary>
public class GameplayRulesTests : GameTest, IClassFixture<ServerFixture>
{
    /// <summary>
    /// One 60 fps frame: Play advances the clock by exactly this much each step.
    /// </summary>
    const float Dt = 1f / 60f;
    /// <summary>
    /// These are the tiles already pressed or let through in this level. After a restart the set
    /// has to be cleared, or the new level's pads would be skipped.
    /// </summary>
    readonly HashSet<TileData> decided = new HashSet<TileData>();
    static LevelController Level => LevelController.Instance;
    static BonusManager Bonus => BonusManager.Instance;
    static int Points => PointsCounterUI.Instance.GetPoints();

    /// <summary>From the start to the menu with the kit downloaded and current, the loading screen gone.</summary>
    internal static Kit InMain(int kitId = 1)
    {
        StartReady();
        var kit = KitsManager.Instance.Kits.First(k => k.Id == kitId);
        // The kit is downloaded before it is made current, so a level entered from here finds its
        // data.
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit));
        MainManager.Instance.CurrentKit = kit;
        return kit;
    }

    /// <summary>From the start to a running level of the kit, entered as its play button does.</summary>
    internal static Kit EnterLevel(int kitId = 1, Action before = null)
    {
        var kit = InMain(kitId);
        before?.Invoke();
        // This enters the level the same way the kit's play button does. The level counts as
        // started once its input is unlocked.
        TransitionsManager.Instance.TilesTransition("Game");
        Assert.True(Player.RunUntil(() => Level != null && !Level.IsInputLocked, 20), "the level did not start");
        return kit;
    }

    /// <summary>
    /// Key down and key up are both set before the next tick.
    /// </summary>
    internal static void Press(int column) { Player.SetKey(ColumnKeys[column], true); Player.SetKey(ColumnKeys[column], false); }

    /// <summary>A finger on the middle of the column's rect, where the player sees it on the screen.</summary>
    static Touch Finger(int column)
    {
        var rt = (RectTransform)PadsManager.Instance.trackColumns[column].transform;
        // The column's rect centre is taken into its canvas's local space, whose origin is at the
        // canvas centre. Adding half the screen size then moves it to touch coordinates, which
        // start at the bottom-left corner. For example, on a 1080×1920 screen the canvas point (0,
        // 0) becomes the touch position (540, 960).
        var at = rt.GetComponentInParent<Canvas>().transform.InverseTransformPoint(rt.TransformPoint(rt.rect.center));
        return new Touch { fingerId = column, phase = TouchPhase.Began, position = (Vector2)at + new Vector2(Screen.width, Screen.height) / 2 };
    }

    /// <summary>Runs frames until done; each pad reaching the hit line is pressed, by its key or a touch, when hit says so.</summary>
    internal static void Play(Func<bool> done, Func<Pad, bool> hit, HashSet<TileData> decided, float seconds = 60, float early = 0, bool touch = false)
    {
        // The loop stops when done holds or after seconds of simulated frames, whichever comes
        // first.
        for (float t = 0; t < seconds && !done(); t += Dt)
        {
            var fingers = new List<Touch>();
            foreach (Pad pad in PadsManager.Instance.pool.GetActives<Pad>())
                if (pad.TimeToPerfect <= Dt / 2 + early && pad.TimeToPerfect > -0.1f && decided.Add(pad.tileData) && hit(pad))
                    if (touch) fingers.Add(Finger(pad.column)); else Press(pad.column);
            // All the fingers due in this frame are set together, before the tick that reads them.
            if (touch) Player.SetTouches(fingers.ToArray());
            Player.Tick(Dt);
        }
        // This fails when the time ran out before done held.
        Assert.True(done(), "the condition was not met while playing");
    }

    void Play(Func<bool> done, Func<Pad, bool> hit, float seconds = 60) => Play(done, hit, decided, seconds);

    /// <summary>
    /// The end is set half a frame early, so that rounding in the summed frame times cannot add one
    /// extra frame. For example, from 2.0 s with 0.5 s to play, the end is 2.4917, which 30 frames
    /// pass.
    /// </summary>
    void PlayFor(float seconds) { float end = Time.time + seconds - Dt / 2; Play(() => Time.time >= end, _ => true); }

    static IEnumerable<PrecisionText> Feedback => FeedbackManager.Instance.textPool.GetActives<PrecisionText>();

    [Fact]
    public void PerfectsRaiseTheMultiplierToFourWhileWrongTapsAndMissesCostTenAndResetIt()
    {
        EnterLevel();
        int coins = 0;
        // Every due pad is pressed, and coin pads are counted so the total can be checked against
        // PadsManager's own count.
        Func<Pad, bool> all = p => { if (p.tileData.isCoin) coins++; return true; };

        // Four perfects at 1x, the fifth at 2x.
        Play(() => Bonus.PerfectScore == 5, all);
        Assert.Equal(2, Bonus.Multiplier);
        // Four perfects at 10 points each make 40, and the fifth at 2x adds 20, for 60.
        Assert.Equal(4 * 10 + 20, Points);
        Assert.Equal("2X", PerfectComboText.Instance.multiplier.Label.text);
        Assert.Contains(Feedback, f => f.precisionText.text == "PERFECT" && f.scoreText.text == "+20");

        // A column with no pad near the line.
        int empty = Enumerable.Range(0, 4).First(c => !PadsManager.Instance.pool.GetActives<Pad>().Any(p => p.column == c && p.TimeToPerfect < 0.5f));
        Press(empty);
        Player.Tick(Dt);
        // 60 minus the 10-point penalty.
        Assert.Equal(50, Points);
        Assert.Equal(1, Bonus.Multiplier);
        Assert.Contains(Feedback, f => f.precisionText.text == "WRONG" && f.scoreText.text == "-10");

        // 4x10 + 5x20 + 5x30 + 2x40: the multiplier stops at 4.
        Play(() => Bonus.PerfectScore == 16, all);
        Assert.Equal(4, Bonus.Multiplier);
        Assert.True(Bonus.IsMultiplierMax);
        // After the reset, 11 perfects are played: 4 at 1x, 5 at 2x, 5 at 3x, and 2 more at 4x.
        // That adds 420 points in all.
        Assert.Equal(50 + 40 + 100 + 150 + 80, Points);

        // The next pad is let through.
        Play(() => Points == 410, p => p.tileData.isCoin && all(p));
        Assert.Equal(1, Bonus.Multiplier);
        Assert.Contains(Feedback, f => f.precisionText.text == "MISS" && f.scoreText.text == "-10");
        Assert.True(coins > 0 && PadsManager.Instance.CoinsHit == coins, $"{PadsManager.Instance.CoinsHit} of {coins} coins counted");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheSpecialChargesByPerfectsFiresByItsButtonDoublesThePointsPausesWithTheLevelAndEndsByItself()
    {
        EnterLevel();
        var special = SpecialManager.Instance;
        var music = Level.GetComponents<AudioSource>();
        // The special's bar is filled by perfects alone; this one took 9 of them.
        Play(() => special.progressBar.isCompleted, _ => true);
        Assert.True(special.button.gameObject.activeSelf && special.button.particles.activeSelf, "the special button did not show");
        Assert.Equal(9, Bonus.PerfectScore);

        special.button.GetComponent<AnimatedButton>().Click();
        float fired = Time.time;
        Assert.True(special.isSpecialActivated);
        // At nine perfects the combo is 2x, and the special doubles it to 4.
        Assert.Equal(4, Bonus.Multiplier);
        Assert.True(AudioManager.Instance.IsPlaying(AudioManager.SPECIAL));
        int points = Points;
        Play(() => Bonus.PerfectScore == 10, _ => true);
        // The tenth perfect scores 10 × 3 × 2 = 60 points.
        Assert.Equal(points + 10 * 3 * 2, Points); // the tenth perfect raises 2x to 3x, doubled
        Player.Tick(0.5f);
        // Half a second after firing, the special's background is fully shown and the shadow is
        // gone.
        Assert.Equal(1f, special.background.top.color.a);
        Assert.Equal(0f, SpecialShadow.Instance.shadow.color.a);

        // Pause and resume by the HUD's buttons: the music, the clock and the special's burn stand still.
        Tap("Pause");
        Assert.True(Level.IsPaused && Level.pauseMenu.activeSelf);
        Assert.DoesNotContain(music, m => m.isPlaying);
        // The clock, the bar's burn and the points are noted here, to show that nothing moves
        // while the game is paused.
        float time = Level.MusicTime, burn = special.progressBar.Progress;
        points = Points;
        // Presses made while paused must score nothing.
        Press(0); Press(1); Press(2); Press(3);
        Player.Run(2);
        Assert.Equal(time, Level.MusicTime);
        Assert.Equal(burn, special.progressBar.Progress);
        Assert.Equal(points, Points);
        // The first button under the pause menu resumes the game.
        Level.pauseMenu.GetComponentInChildren<AnimatedButton>().Click();
        Assert.False(Level.IsPaused || Level.pauseMenu.activeSelf);
        Assert.All(music, m => Assert.True(m.isPlaying));

        // It burns out on its own (7 s in all) and the multiplier and background go back.
        Play(() => !special.isSpecialActivated, _ => true, 10);
        // The 2 s spent paused are taken off the measured time, leaving the special's own 7 s.
        Assert.InRange(Time.time - fired - 2f, 6.9f, 7.4f); // the last charge tween may hold the bar full a few frames
        Assert.Equal(1, Bonus.SpecialMultiplier);
        Player.Tick(0.5f);
        Assert.Equal(0f, special.background.top.color.a);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AWonLevelShowsItsStarsAndBestBadgePaysItsCoinsOffersFiveTimesThemForAnAdAndSendsTheScore()
    {
        var kit = EnterLevel(1, () =>
        {
            // The login runs before the level starts, so the token is set when the score is sent
            // at the end.
            EmailLoginResult login = null;
            ServerFixture.Run(API.LoginWithEmail("test.user@example.com", "YOUR_PASSWORD", r => login = r));
            APIBase.UserToken = login.id;
        });
        int wallet = WalletManager.Instance.Coins;
        Play(() => SpecialManager.Instance.progressBar.isCompleted, _ => true);
        Player.SetKey(KeyCode.Space, true); Player.SetKey(KeyCode.Space, false); // the Jump key fires the special too
        Player.Tick(Dt);
        Assert.True(SpecialManager.Instance.isSpecialActivated);
        // Every pad is pressed until the level ends, so the level is won with all its pads hit.
        Play(() => Level.IsGameOver, _ => true);

        int points = Points, coins = PadsManager.Instance.CoinsHit;
        var win = Level.gameOverWin;
        Assert.True(Level.IsGameOverSuccess && Level.IsHighestScore && coins > 0);
        Assert.True(Level.MaxHitCount > 0 && Level.HitCount == Level.MaxHitCount, $"{Level.HitCount} of {Level.MaxHitCount} pads hit");
        Assert.Equal(points, kit.HighestScore);
        // This lets the win screen's score, stars and coins play out before they are read.
        Player.Run(6);
        Assert.Equal(points.ToString(), win.scoreLabel.text);
        Assert.Equal(5, win.stars.Count(s => s.sprite == win.filledStar));
        Assert.True(win.bestLabel.gameObject.activeSelf && win.bestLabel.alpha == 1f, "no best-score badge");
        Assert.Equal(wallet + coins, WalletManager.Instance.Coins);

        RankingData ranking = null;
        ServerFixture.Run(API.GetGlobalRanking(kit.Id, (int)MainManager.Instance.Difficulty, r => ranking = r));
        Assert.Equal(points, ranking.userScore.score.score);

        Assert.True(win.doubleCoins.activeSelf, "no x5 offer");
        win.doubleCoins.GetComponent<AnimatedButton>().Click();
        Player.Run(6);
        // The x5 offer leaves the wallet five times the level's coins above where it started; with
        // 3 coins, that is wallet + 15.
        Assert.Equal(wallet + 5 * coins, WalletManager.Instance.Coins);
        Assert.Equal((5 * coins).ToString(), win.coinsLabel.text);
        Assert.False(win.doubleCoins.activeSelf);
        Assert.Equal(0, win.coinsIcon.childCount); // the flown coins are gone, not left faded out

        // Hidden again (as its context menu does), the back button and the action buttons leave.
        win.Hide();
        Player.Run(1);
        Assert.Equal(1f, win.backButton.pivot.y);
        Assert.All(win.buttons, b => Assert.Equal(Vector3.zero, b.transform.localScale));

        // Back goes to the kit's preview, with no interstitial once the ad was watched.
        int calls = MoPubManager.StandInCalls.Count;
        win.buttons[1].Click();
        Assert.True(MainMenuController.WantsMusicPreview);
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<MusicPreviewCanvas>(), 5), "the kit's preview was not presented");
        Assert.DoesNotContain(MoPubManager.StandInCalls.Skip(calls), c => c.StartsWith("show-interstitial"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ALevelIsWonByTouchesAtTheColumnsOnTheScreen()
    {
        EnterLevel();
        Play(() => Level.IsGameOver, _ => true, decided, touch: true);
        Assert.True(Level.IsGameOverSuccess && Level.HitCount == Level.MaxHitCount, $"{Level.HitCount} of {Level.MaxHitCount} pads hit");
        Assert.True(Player.RunUntil(() => Level.gameOverWin.GetComponent<Canvas>().enabled, 6), "the win screen did not show");
        NoNewExceptions();
    }

    [Fact]
    public void ALostLevelContinuesOnceForAnAdThenRestartsAfterAnInterstitialAndGoesBackToTheKits()
    {
        EnterLevel();
        Assert.True(Player.RunUntil(() => AdsManager.Instance.IsRewardedReady, 5));
        // No pad is pressed, so the level is lost.
        Play(() => Level.IsGameOver, _ => false);
        var lose = Level.gameOverLose;
        Assert.False(Level.IsGameOverSuccess);
        Assert.True(lose.continueContainer.activeSelf, "no continue offer");
        var row = (RectTransform)lose.coinsRow.transform;
        Player.Run(3);
        // The coins row's position is noted once its 3 s of animation have settled.
        float rowY = row.anchoredPosition.y;

        lose.continueContainer.GetComponentInChildren<AnimatedButton>().Click();
        Assert.True(Player.RunUntil(() => !Level.IsGameOver, 5), "the level did not go on");
        Assert.True(Level.IsContinuing && !Level.CanContinue);
        // Lost a second time, the level offers no further continue.
        Play(() => Level.IsGameOver, _ => false);
        Assert.False(lose.continueContainer.activeSelf);
        Player.Run(3);
        Assert.Equal(rowY, row.anchoredPosition.y); // shown again, the coins row rests where it did

        // With a zero interval, an interstitial may show right away.
        AdsManager.Instance.minInterstitialInterval = 0;
        Assert.True(Player.RunUntil(() => AdsManager.Instance.IsInterstitialReady, 5));
        int calls = MoPubManager.StandInCalls.Count;
        var first = Level;
        lose.buttons[0].Click();
        Assert.Contains(MoPubManager.StandInCalls.Skip(calls), c => c.StartsWith("show-interstitial"));
        Assert.True(Player.RunUntil(() => Level != null && Level != first && !Level.IsInputLocked, 20), "the level did not restart");

        // The restarted level's tiles have to be decided afresh.
        decided.Clear();
        Play(() => Level.IsGameOver, _ => false);
        Level.gameOverLose.buttons[1].Click(); // after the interstitial, if one is ready
        Assert.True(Player.RunUntil(() => MainMenuController.WantsKitsList, 5));
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<KitCardsCanvas>(), 5), "the kit list was not presented");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ActivePowerUpsFromTheSlotsHoldTheirEffectForTheirDurationAndPassiveOnesChangeTheSpecial()
    {
        PowerUpActive slow = null, always = null;
        EnterLevel(1, () =>
        {
            // The start's power-ups, owned as a purchase leaves them: uses or a time left, then validated.
            (slow, always) = (PowerUpsManager.Instance.GetActive("slow_pads"), PowerUpsManager.Instance.GetActive("always_perfect"));
            // The two passive power-ups get 600 s left below, so they are in force for the whole
            // level.
            var passives = new[] { PowerUpsManager.Instance.GetPassive("freeze_special"), PowerUpsManager.Instance.GetPassive("special_faster_recharge") };
            (slow.UseCount, always.UseCount, passives[0].SecondsToExpire, passives[1].SecondsToExpire) = (2, 1, 600, 600);
            (slow.activeDuration, always.activeDuration) = (3, 4); // not the server's 15 s: both fit in the short level
            // Each power-up is validated with its new counts, the way a purchase leaves it.
            foreach (PowerUp p in passives.Prepend<PowerUp>(always).Prepend(slow)) PowerUpsManager.Instance.ValidatePowerUp(p, true);
        });
        // With the two passives in force, the special's 7 s becomes 10.5 s and its charge per
        // perfect goes from 0.12 to 0.18.
        Assert.Equal(7f * 1.5f, SpecialManager.Instance.SpecialDuration);
        Assert.Equal(0.12f * 1.5f, Bonus.SpecialIncrease, 4);

        var slots = GamePowerUpsManager.Instance;
        var music = Level.GetComponent<AudioSource>();
        PlayFor(0.5f);
        // The slot's label shows the two uses left.
        Assert.Equal("2X", slots.leftSlot.countLabel.text);
        slots.leftSlot.GetComponent<AnimatedButton>().Click();
        Assert.Equal(1, slow.UseCount);
        float time = Level.MusicTime;
        PlayFor(1);
        // At pitch 0.5, one second of play moves the music on by half a second.
        Assert.Equal(time + 0.5f, Level.MusicTime, 1);
        Assert.Equal(0.5f, music.pitch);
        Assert.False(slots.rightSlot.gameObject.activeSelf && slots.rightSlot.transform.localScale.x > 0.5f, "the other slot stayed");
        // Together with the second before it, 3.6 s of play outlasts the 3 s slow-down.
        PlayFor(2.6f);
        Assert.Equal(1f, music.pitch);
        Assert.True(slots.rightSlot.transform.localScale.x == 1f && slots.leftSlot.transform.localScale.x == 0f);

        // Always perfect: presses 0.12 s early (a bad hit otherwise) count as perfects, in its colours.
        slots.rightSlot.GetComponent<AnimatedButton>().Click();
        Assert.Equal(0, always.UseCount);
        int perfects = Bonus.PerfectScore;
        // The presses are 0.12 s early, and the always-perfect effect still counts them as
        // perfects. Three of them are played here.
        Play(() => Bonus.PerfectScore == perfects + 3, _ => true, decided, 3, 0.12f);
        Assert.Contains(PadsManager.Instance.trackColumns, c => c.GetComponent<UnityEngine.UI.Image>().color.WithAlpha(1) == "00f9d0".FromHex().WithAlpha(1));
        // Four seconds outlast the 4 s effect, and with no uses left the right slot is emptied.
        PlayFor(4);
        Assert.Null(PowerUpsManager.Instance.GetPowerUpAt(PowerUpsManager.SlotPosition.Right));
        // Once an early press is no longer perfect, the perfect count falls back to 0.
        Play(() => Bonus.PerfectScore == 0, _ => true, decided, 5, 0.12f); // early again: no longer perfect
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheSuperSpecialRunsInItsColoursGivesTheFullBarBackAndIsNotFiredFromTheLoseScreen()
    {
        PowerUpActive super = null;
        EnterLevel(1, () =>
        {
            super = PowerUpsManager.Instance.GetActive("super_special");
            (super.UseCount, super.activeDuration) = (2, 3);
            PowerUpsManager.Instance.ValidatePowerUp(super, true);
        });
        var special = SpecialManager.Instance;
        Play(() => special.progressBar.isCompleted, _ => true);
        GamePowerUpsManager.Instance.leftSlot.GetComponent<AnimatedButton>().Click();
        Player.SetKey(KeyCode.Space, true); Player.SetKey(KeyCode.Space, false); // Jump during it changes nothing
        PlayFor(0.5f);
        var background = special.powerUpBackground;
        Assert.True(background.top.color == super.CustomSpecialBackgroundTop && background.bottom.color == super.CustomSpecialBackgroundBottom, "not its colours");
        // When the super special ends, the bar is left full rather than empty.
        Play(() => !special.isSpecialActivated, _ => true, 4);
        Assert.Equal(1f, special.progressBar.Progress);

        // Tapped while the lose screen shows, the super special does not run; the next special burns out on its own.
        Tap("Pause");
        var first = Level;
        Tap(Level.pauseMenu.transform, "Restart");
        Assert.True(Player.RunUntil(() => Level != null && Level != first && !Level.IsInputLocked && AdsManager.Instance.IsRewardedReady, 20), "the level did not restart");
        Play(() => Level.IsGameOver, _ => false);
        // The slot is tapped while the lose screen shows; the super special must not run then.
        GamePowerUpsManager.Instance.leftSlot.GetComponent<AnimatedButton>().Click();
        Level.gameOverLose.continueContainer.GetComponentInChildren<AnimatedButton>().Click();
        Assert.True(Player.RunUntil(() => !Level.IsGameOver, 5), "the level did not go on");
        special = SpecialManager.Instance;
        Play(() => special.progressBar.isCompleted, _ => true);
        special.button.GetComponent<AnimatedButton>().Click();
        // The ordinary special fired after the continue has to burn out within 9 s.
        Play(() => !special.isSpecialActivated, _ => true, 9);
        Assert.Empty(Player.Exceptions);
    }
}
