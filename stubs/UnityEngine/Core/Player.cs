// Stand-in-only player loop: drives frames, time, input, scenes and destruction for the headless engine stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        internal sealed class Invocation { public MonoBehaviour target; public string method; public float time, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static bool quitSent;
        static int pendingWork;

        public static event Action Resetting;
        public static string DataRoot { get; set; } = Path.Combine(Path.GetTempPath(), "standin-" + Environment.ProcessId);
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string Version { get; set; } = "1.0";
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static Rect KeyboardArea { get; set; } // the on-screen keyboard's area, in screen pixels
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; set; }
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static void RegisterScene(string name, Action build) => Scenes.Builders[name] = build;
        // An audio asset a scene holds, from the bytes of a WAV or MP3 file (the host's part).
        public static AudioClip AudioAsset(string name, byte[] file) => AudioClip.FromBytes(name, file);
        public static void RunOnMainThread(Action a) => mainQueue.Enqueue(a);
        // Other stand-ins mark background work (e.g. HTTP) in flight with BeginWork/EndWork.
        internal static void BeginWork() => Interlocked.Increment(ref pendingWork);
        internal static void EndWork() => Interlocked.Decrement(ref pendingWork);
        // Background work (e.g. HTTP) may be in flight: an AsyncOperation not done, a coroutine waiting on a custom instruction, queued results.
        static bool WorkPending()
        {
            if (Volatile.Read(ref pendingWork) > 0 || Volatile.Read(ref AsyncOperation.undone) > 0 || !mainQueue.IsEmpty) return true;
            foreach (Coroutine c in coroutines) if (!c.done && c.wait is CustomYieldInstruction && !(c.wait is WaitForSecondsRealtime)) return true;
            return false;
        }

        public static void SetKey(KeyCode k, bool down)
        {
            if (down == Input.held.Contains(k)) return;
            if (down) { Input.held.Add(k); Input.pressed.Add(k); } else { Input.held.Remove(k); Input.released.Add(k); }
        }
        public static void SetMouse(Vector2 pos, bool button0)
        {
            Input.mousePosition = pos;
            if (button0 == Input.mouseHeld) return;
            Input.mouseHeld = button0;
            if (button0) Input.mousePressed = true; else Input.mouseReleased = true;
        }
        public static void SetTouches(params Touch[] t) => Input.touchList = t ?? new Touch[0];

        // Sends OnApplicationFocus(hasFocus) and OnApplicationPause(!hasFocus) to every active behaviour.
        public static void SendFocus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
            Broadcast("OnApplicationPause", !hasFocus);
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.isDestroyed && mb.isActiveAndEnabled) Messages.Send(mb, message, args);
        }

        /// <summary>
        /// Each call is one frame; no FixedUpdate is sent and no physics step runs, unlike Unity's
        /// loop.
        /// </summary>
        public static void Tick(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt; Time.deltaTime = dt * Time.timeScale;
            Time.unscaledD += dt; Time.timeD += Time.deltaTime;
            // realtimeSinceStartup follows the summed simulated dt here, not the wall clock as in
            // Unity.
            Time.unscaledTime = Time.realtimeSinceStartup = (float)Time.unscaledD; Time.time = (float)Time.timeD;
            while (mainQueue.TryDequeue(out Action a)) Guard(a);
            Input.BeginFrame();

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && !mb.isDestroyed && mb.isActiveAndEnabled && !Doomed(mb)) { mb.started = true; Messages.Send(mb, "Start"); }
            Phase("Update");
            foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(false)) c.Step();
            Phase("LateUpdate");
            // OnGUI is sent once per frame, while Unity calls it once per GUI event, so at least
            // for layout and again for repaint.
            Phase("OnGUI");
            foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(true)) c.Step();
            coroutines.RemoveAll(c => c.done);

            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Contains(i)) continue;
                if (i.target.isDestroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.time += i.rate; else invokes.Remove(i);
                Messages.Send(i.target, i.method);
            }

            foreach ((Object obj, float time) d in destroyQueue.ToArray())
                if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Scenes.Process();
            if (QuitRequested && !quitSent) { quitSent = true; Broadcast("OnApplicationQuit"); }
        }

        // A behaviour destroyed (or under an object destroyed) since it woke gets no Start, as in Unity.
        static bool Doomed(MonoBehaviour mb) => destroyQueue.Exists(d => d.time <= Time.time && (d.obj == mb || d.obj is GameObject g && mb.transform.IsChildOf(g.transform)));

        // A behaviour enabled during a phase joins it from the next frame, as in Unity; one disabled leaves at once.
        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in behaviours.Where(b => b.started && !b.isDestroyed && b.isActiveAndEnabled).ToArray())
                if (!mb.isDestroyed && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += 1f / 60f) Tick();
        }

        public static bool RunUntil(Func<bool> cond, float timeoutSeconds = 10f)
        {
            for (float t = 0; t < timeoutSeconds; t += 1f / 60f)
            {
                if (cond()) return true;
                // While background work is in flight a frame lasts as long as it would on a device,
                // so simulated time keeps pace with the wall clock until the results arrive.
                for (int ms = 0; ms < 16 && mainQueue.IsEmpty && WorkPending(); ms++) Thread.Sleep(1);
                Tick();
            }
            return cond();
        }

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject g in objects.ToArray()) if (g.transform.parentField == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            while (mainQueue.TryDequeue(out _)) { }
            Scenes.Reset(); SceneManager.ClearEvents();
            Time.Reset(); Input.Reset();
            OpenedUrls.Clear(); QuitRequested = false; quitSent = false; ScreenWidth = 1080; ScreenHeight = 1920;
            lock (Exceptions) Exceptions.Clear();
            KeyboardArea = default;
            AsyncOperation.undone = 0;
        }

        internal static void Write(string prefix, object message)
        {
            string line = prefix + (message ?? "Null");
            if (prefix.Length == 0) Console.WriteLine(line); else Console.Error.WriteLine(line);
        }

        // Destroys at once: OnDisable, OnDestroy, then the object counts as null.
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) GameObject.Deactivate(g);
                DestroyGameObject(g);
            }
            else if (obj is Transform t) DestroyNow(t.go);
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken && b.enabledField && c.go.activeInHierarchy) Messages.Send(b, "OnDisable");
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g.isDestroyed) return;
            foreach (Transform child in g.transform.children.ToArray()) DestroyGameObject(child.go);
            foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            g.transform.parentField?.children.Remove(g.transform);
            g.transform.isDestroyed = true;
            g.isDestroyed = true;
            objects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
                behaviours.Remove(mb);
            }
            if (c is Behaviour b && b.awoken) Messages.Send(b, "OnDestroy");
            c.isDestroyed = true;
        }
    }
}
