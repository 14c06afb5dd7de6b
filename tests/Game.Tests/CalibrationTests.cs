using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The prepare-for-level sheet's power-up slots and ways into a level, and the calibration level.</summary>
public class CalibrationTests : GameTest, IClassFixture<ServerFixture>
{
    static LevelController Level => LevelController.Instance;
    static IEnumerable<string> Feedback => FeedbackManager.Instance.textPool.GetActives<PrecisionText>().Select(t => t.precisionText.text);

    [Fact]
    public void TheSheetSlotsAnOwnedSuperSpecialAndStartsTheLevelThroughTheTilesOnceCalibrated()
    {
        GameplayRulesTests.InMain();
        CalibrationController.HasCalibratedBefore = true;
        PrepareForLevelCanvas.Instance.Present();
        Player.Run(1);
        Tap("ManagePowerUps"); // none owned: a message says so
        Assert.Equal("No power-ups", AlertManager.Instance.OpenedAlerts.Single().Data.title);
        Tap("OK");

        // One super special owned: the management alert shows it in the left slot; a tap takes it out, another puts it back.
        var super = PowerUpsManager.Instance.GetActive("super_special");
        super.UseCount = 1;
        PowerUpsManager.Instance.ValidatePowerUp(super);
        Player.Run(1);
        Tap("ManagePowerUps");
        var manage = Assert.IsType<AlertPowerUpsManagement>(AlertManager.Instance.OpenedAlerts.Last());
        Player.Run(1);
        var item = manage.GetComponentInChildren<AlertPowerUpsManagementItem>();
        Assert.Same(super, item.PowerUp);
        item.GetComponent<AnimatedButton>().Click();
        Assert.Null(PowerUpsManager.Instance.LeftPowerUp);
        item.GetComponent<AnimatedButton>().Click();
        Assert.Same(super, PowerUpsManager.Instance.LeftPowerUp);
        Tap(manage, "Done");
        Player.Run(1);

        Tap(PrepareForLevelCanvas.Instance, "Play");
        Assert.NotNull(Object.FindObjectOfType<TilesTransitionController>());
        Assert.True(Player.RunUntil(() => Level != null && !Level.IsInputLocked, 10), "the level did not start");
        Assert.False(Level.IsCalibrating);

        // Its slot fires the special at once, up to 3x, on its own red background, until its 10 s run out.
        Player.Run(0.5f);
        GamePowerUpsManager.Instance.leftSlot.GetComponent<AnimatedButton>().Click();
        Assert.True(SpecialManager.Instance.isSpecialActivated && SpecialManager.Instance.ActivatedFromPowerUp);
        Assert.Equal(3, BonusManager.Instance.SpecialMultiplier);
        Assert.Equal(0, super.UseCount);
        float fired = Time.time;
        var decided = new HashSet<TileData>();
        GameplayRulesTests.Play(() => Time.time >= fired + 1, _ => true, decided);
        Assert.Equal(super.CustomSpecialBackgroundTop, SpecialManager.Instance.powerUpBackground.top.color);
        GameplayRulesTests.Play(() => !SpecialManager.Instance.isSpecialActivated, _ => true, decided, 12);
        Assert.Equal(super.activeDuration, Time.time - fired, 1);
        Assert.Equal(1, BonusManager.Instance.SpecialMultiplier);

        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheFirstLevelCalibratesWithEarlyAndLateFeedbackASuggestedDelayAndTheSavedOneThenPlaysTheKit()
    {
        var kit = GameplayRulesTests.InMain();
        PrepareForLevelCanvas.Instance.Present();
        Player.Run(1);
        Tap(PrepareForLevelCanvas.Instance, "Play");
        Assert.True(Player.RunUntil(() => Active == "Calibration", 2), "Calibration was not shown");
        Assert.Null(kit.AssetBundle);

        Tap("Start");
        Assert.True(Player.RunUntil(() => Level != null && !Level.IsInputLocked, 10), "the calibration did not start" + string.Join("\n", Player.Exceptions));
        var calibration = Level;
        Assert.True(Level.IsCalibrating);
        Assert.Equal(16, Level.MaxHitCount);
        Assert.False(SpecialManager.Instance.button.gameObject.activeSelf);
        Assert.All(GamePowerUpsManager.Instance.GetComponentsInChildren<GamePowerUpSlot>(true), s => Assert.False(s.gameObject.activeSelf));

        // The developers' tool beside it, taking its average from three taps on.
        AudioDelayCalibration Tool(int minSamples)
        {
            var t = new GameObject("AudioDelayCalibration", typeof(RectTransform)).AddComponent<AudioDelayCalibration>();
            t.titleLabel = Host.Ui<Text>(t, "Title");
            t.messageLabel = Host.Ui<Text>(t, "Message");
            t.finishButton = Host.Ui<Button>(t, "Finish");
            t.minSamples = minSamples;
            return t;
        }
        var tool = Tool(3);

        // Holding + for a second before the first pad adds 0.01 s to the default delay.
        var slider = CalibrationSlider.Instance;
        var plus = slider.GetComponentsInChildren<CalibrationSliderButton>().First(b => b.increase);
        float musicTime = Level.MusicTime;
        ((IPointerDownHandler)plus).OnPointerDown(null);
        Player.Run(1);
        ((IPointerUpHandler)plus).OnPointerUp(null);
        Assert.Equal(0.295f, UserPreferences.GetFloat("calibration"), 3);
        Assert.Equal(0.295f / 0.4f, slider.slider.value, 2);
        Assert.Equal(musicTime + 1 - 0.01f, Level.MusicTime, 2);

        // One tap on time, four 0.08 s early, the rest 0.07 s late: no points, only feedback.
        var decided = new HashSet<TileData>();
        GameplayRulesTests.Play(() => decided.Count == 1, _ => true, decided);
        Player.Tick();
        Assert.Contains("PERFECT", Feedback);
        GameplayRulesTests.Play(() => decided.Count == 5, _ => true, decided, early: 0.08f);
        Player.Tick();
        Assert.Contains("EARLY", Feedback);
        GameplayRulesTests.Play(() => decided.Count == 10, _ => true, decided, early: -0.07f);
        Player.Tick();
        Assert.Contains("LATE", Feedback);
        Assert.Equal(0, PointsCounterUI.Instance.GetPoints());
        // The suggestion is the delay the last five taps ask for: 0.295 + about 0.085.
        Assert.InRange(slider.sugestionSlider.value, 0.9f, 0.99f);
        Assert.True(tool.finishButton.gameObject.activeSelf);

        GameplayRulesTests.Play(() => decided.Count == 15, _ => true, decided, early: -0.07f);
        // One started after the last pad came down has no tap when the music ends: it finishes all the same.
        var idle = Tool(3);
        GameplayRulesTests.Play(() => tool.messageLabel.text.StartsWith("Average"), _ => true, decided, early: -0.07f);
        Assert.Equal("Average delay was 0.0000", idle.messageLabel.text);
        // Of 16 taps the two highest and lowest are left out: 9 late, 1 on time, 2 early.
        float average = float.Parse(tool.messageLabel.text.Split(' ').Last(), CultureInfo.InvariantCulture);
        Assert.InRange(average, -0.065f, -0.045f);
        Assert.True(CalibrationController.HasCalibratedBefore);
        Assert.Equal(0.295f, UserPreferences.GetFloat("calibration"), 3);

        // Then the kit itself is played.
        Assert.True(Player.RunUntil(() => Level != null && Level != calibration && !Level.IsInputLocked, 10), "the kit's level did not start");
        Assert.False(Level.IsCalibrating || TutorialController.WantsTutorial);
        Assert.True(SpecialManager.Instance.button.gameObject.activeSelf);

        // Left for the menu, the season rewards' back then comes back to the menu, not to the level.
        Tap("Pause");
        Tap(Level.pauseMenu.transform, "Menu");
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<KitCardsCanvas>(), 10), "the kit list was not presented");
        Tap(KitCardsCanvas.Instance, "Back");
        Tap("SeasonRanking");
        Tap(SeasonRankCanvas.Instance, "Rewards");
        Assert.True(Player.RunUntil(() => Active == "SeasonRewards", 5));
        Tap("Back");
        AtMenu();
        Assert.Empty(Player.Exceptions);
    }
}
