/*
 * Checks that the app starts through the Intro managers and reaches Main with data in place,
 * against the server fixture. The first test seeds values in PlayerPrefs, starts the app and reads
 * them back through WalletManager and UserPreferences. It then saves, writes a new PlayerPrefs
 * value and relaunches to show that the saved preferences file is used instead of a second
 * migration. The second test lets a UserPreferencesTest component write values and sends a focus
 * loss so they are saved. It then relaunches and reads each value back with its own getter.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start: the Intro scene's managers come up and the Main scene is reached.</summary>
public class StartTests : GameTest, IClassFixture<ServerFixture>
{
    [Fact]
    public void OldPrefsAreMigratedOnceAndTheAppReachesMainWithTheCatalogue()
    {
        // These values are seeded before StartApp. The asserts below show the int 1 under
        // has_new_kits read back as a true bool, and the int 1 under login_method read back as the
        // string "1".
        PlayerPrefs.SetInt("coins", 120);
        PlayerPrefs.SetInt("has_new_kits", 1);
        PlayerPrefs.SetInt("login_method", 1);

        StartApp();

        Assert.Equal(120, WalletManager.Instance.Coins);
        Assert.True(UserPreferences.GetBool("has_new_kits"));
        Assert.Equal("1", UserPreferences.GetString("login_method"));
        Assert.Equal(GameDifficulty.Normal, MainManager.Instance.Difficulty);
        Assert.StartsWith("English", Thread.CurrentThread.CurrentCulture.EnglishName);
        Assert.Equal("OK", LanguageManager.GetText("app_alert_ok"));
        // The catalogue arrives asynchronously from the server fixture, so the test polls for at
        // least four kits for up to 20 rather than asserting at once.
        Assert.True(Player.RunUntil(() => KitsManager.Instance.Kits?.Length >= 4, 20), "the catalogue was not fetched");

        // A restart reads the saved preferences and does not migrate again.
        UserPreferences.Save();
        // This is written after Save. If the restart migrated again, coins would read 999 instead
        // of 120.
        PlayerPrefs.SetInt("coins", 999);
        NewLaunch();
        StartApp();

        Assert.Equal(120, WalletManager.Instance.Coins);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "user_preferences.json")));
    }

    [Fact]
    public void TheUserPreferencesTestPanelsValuesSurviveARestart()
    {
        StartApp();
        new GameObject("UserPreferencesTest").AddComponent<UserPreferencesTest>();
        Player.SendFocus(false); // the app goes to the background: preferences are saved

        NewLaunch();
        StartApp();

        Assert.True(UserPreferences.GetBool("is_alive"));
        Assert.Equal("Sample Player", UserPreferences.GetString("player_name"));
        Assert.Equal(5, UserPreferences.GetInt("kill_count"));
        Assert.Equal(123456789, UserPreferences.GetLong("timestamp"));
        Assert.Equal(0.23f, UserPreferences.GetFloat("progress"));
    }
}
