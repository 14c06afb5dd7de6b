/*
 * Checks scene and canvas navigation from a started app. It covers the SceneNavigation push, pop
 * and tile transition; the MenuManager actions with the back button and the Escape key; and the
 * fade. LeftBothWays opens a canvas and leaves it first by its Back button and then by the back
 * key, checking each time that the canvas underneath is current again. Further tests cover the
 * system-sounds toggle and its saved preference, and the reset that wipes preferences and kit
 * files before asking to quit.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Moving between scenes, the system-sounds setting and resetting all data, from the start.</summary>
public class NavigationTests : GameTest, IClassFixture<ServerFixture>
{


    [Fact]
    public void PushPopAndTilesTransitionChangeScenes()
    {
        StartAtMenu();

        SceneNavigation.Push("Settings");
        // Push loads the scene asynchronously; Pop should bring Main back with the menu presented.
        Assert.True(Player.RunUntil(() => Active == "Settings", 5), "Settings was not loaded");
        SceneNavigation.Pop();
        AtMenu();

        TransitionsManager.Instance.TilesTransition("X");
        var tiles = Object.FindObjectOfType<TilesTransitionController>();
        Assert.NotNull(tiles);
        // The scene changes only once the tiles and logo have covered the screen (about 1.35 s).
        Player.Run(0.5f);
        Assert.Equal("Main", Active);
        Assert.True(Player.RunUntil(() => Active == "X", 5), "scene X was not reached");
        // The overlay survives the load, then leaves and destroys itself.
        Assert.True(tiles != null);
        Assert.True(Player.RunUntil(() => tiles == null, 5), "the transition overlay was not destroyed");
        NoNewExceptions();
    }

    [Fact]
    public void MenuActionsTheBackButtonAndTheFadeChangeScenes()
    {
        StartAtMenu();
        // Each action runs on a freshly created MenuManager component, so none of them relies on
        // an instance made earlier.
        MenuManager Menu() => new GameObject("MenuManager").AddComponent<MenuManager>();

        Menu().KitsAction();
        Assert.True(Player.RunUntil(() => Active == "Kits", 5));
        var back = new GameObject("Back").AddComponent<AnimatedButton>();
        back.gameObject.AddComponent<NavigationBackButton>();
        // If this listener were kept, the back key would fail the test; NavigationBackButton must
        // replace it.
        back.onClick.AddListener(() => Assert.Fail("listeners set in the editor are replaced"));
        // The key is held until Main is reached and released afterwards, so it does not carry over
        // into the steps that follow.
        Player.SetKey(KeyCode.Escape, true);
        Assert.True(Player.RunUntil(() => Active == "Main", 5), "the back key did not return to Main");
        Player.SetKey(KeyCode.Escape, false);

        Menu().SettingsAction();
        Assert.True(Player.RunUntil(() => Active == "Settings", 5));
        Menu().ChangeSceneTo("Store"); // replaces Settings: back leads to Main
        Assert.True(Player.RunUntil(() => Active == "Store", 5));
        back = new GameObject("Back").AddComponent<AnimatedButton>();
        back.gameObject.AddComponent<NavigationBackButton>();
        back.Click();
        // A click deactivates the button at once, before the scene changes.
        Assert.False(back.gameObject.activeSelf);
        Assert.True(Player.RunUntil(() => Active == "Main", 5));
        // Popping with only the first scene on the stack leaves Main in place, which is checked
        // half a second later.
        Menu().PopScene(); // the first scene stays
        Player.Run(0.5f);
        Assert.Equal("Main", Active);
        NoNewExceptions();

        // The fade covers the screen before the scene changes, then uncovers it.
        Menu().GameFadeAction();
        var cover = Fader.Instance.GetComponentInChildren<Image>();
        // After one frame the fade has started but the scene has not changed yet.
        Player.Tick();
        Assert.Equal("Main", Active);
        Assert.True(Player.RunUntil(() => Active == "Game", 2));
        // When Game is active the cover is fully opaque (checked to two decimals); it then fades
        // to 0, and the Fader deactivates.
        Assert.Equal(1f, cover.color.a, 2);
        Assert.True(Player.RunUntil(() => !Fader.Instance.gameObject.activeSelf, 2));
        Assert.Equal(0f, cover.color.a, 2);
    }

    /// <summary>Opens a screen and leaves it by its back button, then again by the back key: each time the screen under it is presented again.</summary>
    static void LeftBothWays<T>(System.Action open) where T : CanvasToggler
    {
        // The canvas that must be current again after each exit.
        var under = CanvasNavigation.CurrentCanvas;
        // The first exit taps Back on whichever canvas is current at that moment; the second
        // presses the back key.
        foreach (var leave in new System.Action[] { () => Tap(CanvasNavigation.CurrentCanvas, "Back"), PressBack })
        {
            open();
            Player.Run(1);
            Assert.True(Presented<T>(), typeof(T).Name + " was not presented");
            // Precision 1 compares the values rounded to one decimal place, so the back button
            // must be back at x 0 even after its exit animation in the previous pass.
            Assert.Equal(0, Object.FindObjectOfType<T>().backButton.anchoredPosition.x, 1); // back in place though it left just before
            leave();
            // All three must hold together within 2 seconds: the earlier canvas is current, some
            // toggler is presented, and T is hidden.
            Assert.True(Player.RunUntil(() => CanvasNavigation.CurrentCanvas == under && Presented<CanvasToggler>() && !Object.FindObjectOfType<T>().IsVisible, 2), typeof(T).Name + " was not left");
        }
    }

    [Fact]
    public void EveryWayBackToMainPresentsTheMenuOrTheScreenTheLevelAskedFor()
    {
        GameplayRulesTests.InMain();
        CalibrationController.HasCalibratedBefore = true;
        AtMenu();
        Tap("Play");
        Player.Run(1);
        Tap(KitCardsController.Instance.CardsList.GetVisibleRows<KitCard>().First(c => c.kit.Id == 1));
        Player.Run(1);
        Assert.True(Presented<MusicPreviewCanvas>(), "the preview was not presented");
        // The preview is the canvas underneath, so both exits from the sheet must return to it.
        LeftBothWays<PrepareForLevelCanvas>(() => Tap(MusicPreviewCanvas.Instance, "Play"));
        Tap(MusicPreviewCanvas.Instance, "Play");
        Player.Run(1);
        Tap(PrepareForLevelCanvas.Instance, "Play");
        // The level has started only once its input is unlocked.
        Assert.True(Player.RunUntil(() => LevelController.Instance?.IsInputLocked == false, 10), "the level did not start");

        // The pause menu's Menu leads to the kit list over the menu, and its back button to the menu.
        Tap("Pause");
        Tap(LevelController.Instance.pauseMenu.transform, "Menu");
        // From a running level, the pause menu's Menu loads Main and presents the kit list over
        // the menu.
        Assert.True(Player.RunUntil(() => Active == "Main" && Presented<KitCardsCanvas>(), 10), "the kit list was not presented");
        Tap(KitCardsCanvas.Instance, "Back");
        AtMenu();
        NoNewExceptions();
    }

    [Fact]
    public void TheSeasonRankingAndTheAccountFormsAreLeftByTheirBackButtonAndTheBackKey()
    {
        StartReady();
        AtMenu();
        // The season ranking is opened from the menu and left back to it.
        LeftBothWays<SeasonRankCanvas>(() => Tap("SeasonRanking"));
        Tap("Settings");
        Tap(SettingsCanvas.Instance, "Email");
        // The login canvas opened from Settings is the screen underneath both forms, so each exit
        // must return to it.
        LeftBothWays<RegisterCanvas>(() => Tap(LoginCanvas.Instance, "Register"));
        LeftBothWays<ResetPasswordCanvas>(() => Tap(LoginCanvas.Instance, "Forgot"));
        NoNewExceptions();
    }

    [Fact]
    public void SystemSoundsToggleStopsAndResumesTheMusicAndStoresTheSetting()
    {
        StartAtMenu();
        var audio = AudioManager.Instance;
        // Music must already be playing so the toggle is seen to stop it.
        Assert.True(Player.RunUntil(() => audio.IsPlaying(AudioManager.BACKGROUND_TRACK), 10), "music did not start");

        SettingsCanvas.Instance.Present();
        Player.Tick();
        var toggle = SettingsCanvas.Instance.GetComponentsInChildren<Toggle>().First(t => t.name == "Sounds");
        // Off means the sounds are not muted.
        Assert.False(toggle.isOn);

        // Setting isOn runs the toggle's handler synchronously, so the preference and the mute are
        // checked without a frame in between.
        toggle.isOn = true;
        Assert.True(UserPreferences.GetBool("sounds_muted"));
        Assert.True(audio.IsSystemSoundMuted);
        Assert.False(audio.IsPlaying(AudioManager.BACKGROUND_TRACK));
        Player.Run(1);
        // Still silent a second later: nothing restarts the track while it is muted.
        Assert.False(audio.IsPlaying(AudioManager.BACKGROUND_TRACK));

        toggle.isOn = false;
        Assert.False(UserPreferences.GetBool("sounds_muted"));
        // Turning it off stores false rather than removing the key.
        Assert.True(UserPreferences.ContainsBool("sounds_muted"));
        Assert.True(audio.IsPlaying(AudioManager.BACKGROUND_TRACK));

        // A new toggle loads the stored value.
        toggle.isOn = true;
        // Save writes the preference to user_preferences.json, which the Contains check below
        // reads back.
        UserPreferences.Save();
        var again = new GameObject("again", typeof(RectTransform));
        var toggle2 = again.AddComponent<Toggle>();
        again.AddComponent<SystemSoundsSettingsToggle>().key = "sounds_muted";
        // A single tick lets the new toggle read the stored value.
        Player.Tick();
        Assert.True(toggle2.isOn);
        Assert.Contains("sounds_muted", File.ReadAllText(Path.Combine(Application.persistentDataPath, "user_preferences.json")));
        NoNewExceptions();
    }

    [Fact]
    public void ResetAllDeletesPreferencesAndFilesAndQuits()
    {
        StartAtMenu();
        // A value the reset must clear; Save makes sure the preferences file exists before the
        // reset.
        UserPreferences.SetInt("coins_test", 42);
        UserPreferences.Save();
        string prefs = Path.Combine(Application.persistentDataPath, "user_preferences.json");
        string kit = Path.Combine(Application.persistentDataPath, "kits", "1", "kit.json");
        Directory.CreateDirectory(Path.GetDirectoryName(kit));
        // A kit file under persistentDataPath that the reset must delete.
        File.WriteAllText(kit, "{}");
        Assert.True(File.Exists(prefs));

        // Settings > Reset asks first: its main button keeps everything, the other wipes and quits.
        SettingsCanvas.Instance.Present();
        Tap("ResetAllData");
        // The cancel button keeps everything: no quit is requested and the value survives.
        Tap("CANCELAR");
        Player.Run(1);
        Assert.False(Player.QuitRequested);
        Assert.Equal(42, UserPreferences.GetInt("coins_test"));
        Tap("ResetAllData");
        Tap("ENCERRAR APP");

        // The wipe and the quit request happen within the tap itself, with no frames run.
        Assert.True(Player.QuitRequested);
        Assert.False(File.Exists(kit));
        Assert.False(Directory.Exists(Path.Combine(Player.DataRoot, "persistent", "kits")));
        // GetInt falls back to 0 once the key is gone.
        Assert.Equal(0, UserPreferences.GetInt("coins_test"));
        Assert.False(UserPreferences.ContainsInt("difficulty"));
        NoNewExceptions();
    }
}
