// Stand-in for UnityEngine.SceneManagement (scenes are built by code registered with the stand-in player, no scene files).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => Scenes.Names.TryGetValue(handle, out string n) ? n : null;
        public bool IsValid() => handle != 0;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => Scenes.Active;
        public static void LoadScene(string sceneName) => Scenes.Pending.Add((sceneName, null));
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Scenes.Pending.Add((sceneName, op));
            return op;
        }

        internal static void Raise(Scene old, Scene now)
        {
            activeSceneChanged?.Invoke(old, now);
            sceneLoaded?.Invoke(now, LoadSceneMode.Single);
        }
        internal static void ClearEvents() { sceneLoaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.SceneManagement;

    static class Scenes
    {
        internal const int DontDestroyHandle = -1;
        internal static readonly Dictionary<int, string> Names = new Dictionary<int, string> { [DontDestroyHandle] = "DontDestroyOnLoad" };
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<(string name, AsyncOperation op)> Pending = new List<(string, AsyncOperation)>();
        internal static Scene Active = NewScene("Default");
        static int next;

        static Scene NewScene(string name) { Names[++next] = name; return new Scene(next); }
        internal static Scene ByHandle(int h) => new Scene(h);

        internal static void Reset()
        {
            Names.Clear(); Names[DontDestroyHandle] = "DontDestroyOnLoad";
            Builders.Clear(); Pending.Clear();
            Active = NewScene("Default");
        }

        // Runs at the end of a frame: single-mode loads; an async load waits for allowSceneActivation.
        internal static void Process()
        {
            foreach ((string name, AsyncOperation op) in Pending.ToArray())
            {
                if (op != null && !op.allowSceneActivation) { op.progress = 0.9f; continue; }
                Pending.Remove((name, op));
                Load(name);
                op?.SetDone();
            }
        }

        static void Load(string name)
        {
            Scene old = Active;
            foreach (GameObject g in Player.objects.ToArray())
                if (!g.isDestroyed && g.transform.parentField == null && g.sceneHandle != DontDestroyHandle) Player.DestroyNow(g);
            Active = NewScene(name);
            // A name with no registered builder still clears the current scene and loads an empty
            // one with only a warning; Unity logs an error for a scene missing from the build and
            // keeps the current scene.
            if (Builders.TryGetValue(name, out Action build)) build();
            else Debug.LogWarning($"Scene '{name}' has no builder registered; it loads empty.");
            SceneManager.Raise(old, Active);
        }
    }
}
