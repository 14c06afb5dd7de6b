using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty player with a data folder of its own, set up as the start does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataRoot = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest() => NewLaunch();

    /// <summary>An empty player on the test's data folder, as a launch of the app finds it; called again in a test,
    /// a relaunch that finds what the last one saved.</summary>
    protected void NewLaunch()
    {
        Player.Reset();
        Player.SystemLanguage = UnityEngine.SystemLanguage.English;
        Host.Configure(DataRoot);
        // The game's static stacks outlive the objects: each launch starts with empty scene and canvas stacks.
        ((System.Collections.IList)typeof(SceneNavigation).GetField("scenes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        CanvasNavigation.Reset();
        // So do the flags one screen leaves for the next.
        MainMenuController.WantsKitsList = MainMenuController.WantsMusicPreview = TutorialController.WantsTutorial = false;
    }

    public virtual void Dispose()
    {
        Player.Reset();
        Directory.Delete(DataRoot, true);
    }

    /// <summary>Starts the app from its Intro scene, as the start does, until Main is active.</summary>
    protected static void StartApp()
    {
        SceneManager.LoadScene("Intro");
        Assert.True(Player.RunUntil(() => Active == "Main", 30), "Main was not reached");
    }

    /// <summary>Starts the app until the catalogue is fetched and the loading canvas is gone.</summary>
    protected static void StartReady()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen && UnityEngine.Object.FindObjectsOfType<LoadSceneCanvas>().Length == 0, 20), "the menu was not ready");
    }

    /// <summary>Starts the app and lets the loading canvas finish and present the menu.</summary>
    protected static void StartAtMenu()
    {
        StartApp();
        Player.Run(2);
    }

    /// <summary>Taps the component's own button, or its child button of that name or label, as the player would.</summary>
    protected static void Tap(Component c, string name = null) =>
        Tap(name == null ? c.GetComponent<AnimatedButton>() : Named(c.GetComponentsInChildren<AnimatedButton>(), name));

    /// <summary>Taps the button of that name or label on the screen, as the player would.</summary>
    protected static void Tap(string name) => Tap(Named(UnityEngine.Object.FindObjectsOfType<AnimatedButton>(), name));

    static AnimatedButton Named(AnimatedButton[] buttons, string name) =>
        buttons.First(b => b.name == name || b.GetComponentInChildren<TMPro.TextMeshProUGUI>()?.text == name);

    static void Tap(AnimatedButton button)
    {
        button.Click();
        Player.Tick();
    }

    /// <summary>Presses the back key for a frame, then lets the screens move.</summary>
    protected static void PressBack()
    {
        Player.SetKey(KeyCode.Escape, true);
        Player.Tick();
        Player.SetKey(KeyCode.Escape, false);
        Player.Run(0.5f);
    }

    /// <summary>Whether the screen on top is a T, shown and taking taps.</summary>
    protected static bool Presented<T>() where T : CanvasToggler =>
        CanvasNavigation.CurrentCanvas is T c && c.Canvas.enabled && c.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled;

    /// <summary>Waits for the menu to be presented with its buttons grown in.</summary>
    protected static void AtMenu() => Assert.True(Player.RunUntil(() => Presented<MainMenuCanvas>()
        && MainMenuCanvas.Instance.buttons.All(b => b.transform.localScale == Vector3.one), 10), "the menu was not presented");

    protected static string Active => SceneManager.GetActiveScene().name;

    protected static void NoNewExceptions() => Assert.True(Player.Exceptions.Count == 0, string.Join("\n", Player.Exceptions));

    /// <summary>Writes a file under the test's data folder and returns its path.</summary>
    protected string WriteFile(string relativePath, string text)
    {
        string path = Path.Combine(DataRoot, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }
}
