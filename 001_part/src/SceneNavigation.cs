using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Stack of scene names; the last entry is the scene on screen. Not CanvasNavigation, which stacks
/// canvases inside a scene.
/// </summary>
public static class SceneNavigation
{
    private static List<string> scenes = new List<string>();

    public static void Push(string scene)
    {
        scenes.Add(scene);
        Load(scene);
    }

    public static void Pop()
    {
        // The bottom scene is never popped, so there is always a scene to go back to.
        if (scenes.Count <= 1)
        {
            Debug.LogWarning("Could not pop Scene because stack has no previous Scenes.");
            return;
        }

        scenes.RemoveAt(scenes.Count - 1);
        Load(scenes[scenes.Count - 1]);
    }

    /// <summary>
    /// Replaces the current scene. With resetStack the scenes under it become history (none when
    /// null), so Pop goes back through them only.
    /// </summary>
    public static void Show(string scene, bool resetStack = false, string[] history = null)
    {
        if (resetStack)
        {
            scenes.Clear();
            if (history != null)
                scenes.AddRange(history);
        }
        else if (scenes.Count > 0)
        {
            scenes.RemoveAt(scenes.Count - 1);
        }

        scenes.Add(scene);
        Load(scene);
    }

    /// <summary>
    /// Starts over from this scene behind the loading canvas, which loads it and shows its initial
    /// canvas.
    /// </summary>
    public static void ShowWithLoading(string scene)
    {
        scenes.Clear();
        scenes.Add(scene);
        SceneNavigationManager.Instance.CreateLoadSceneCanvas(scene);
    }

    private static void Load(string scene)
    {
        // The canvases of the current scene are destroyed with it.
        CanvasNavigation.Reset();
        SceneManager.LoadScene(scene);
        ShowInitialCanvasOnLoad();
    }

    /// <summary>
    /// For a scene a transition loads: the stack goes back to it where it stands in it, else it is
    /// pushed; its initial canvas is presented once it is loaded.
    /// </summary>
    public static void TransitionTo(string scene)
    {
        int index = scenes.IndexOf(scene);
        if (index >= 0)
            scenes.RemoveRange(index, scenes.Count - index);

        scenes.Add(scene);
        ShowInitialCanvasOnLoad();
    }

    /// <summary>
    /// Once the next scene is loaded its initial canvas, where it has one, is presented, as the
    /// loading canvas does.
    /// </summary>
    private static void ShowInitialCanvasOnLoad()
    {
        UnityAction<Scene, Scene> show = null;
        show = (from, to) =>
        {
            SceneManager.activeSceneChanged -= show;
            var canvas = Object.FindObjectsOfType<CanvasToggler>().FirstOrDefault(x => x.isInitialCanvas);
            if (canvas != null)
                CanvasNavigation.ShowInitialCanvas(canvas);
        };
        SceneManager.activeSceneChanged += show;
    }
}
