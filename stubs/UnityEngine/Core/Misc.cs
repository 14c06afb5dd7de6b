// Stand-in for UnityEngine's Camera, Renderer/SpriteRenderer, Animator, Animation, AnimationCurve, ParticleSystem, Physics2D/Collider2D, Gizmos, IMGUI and TouchScreenKeyboard (plain state holders).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Player.objects)
                    if (!g.isDestroyed && g.tagField == "MainCamera" && g.activeInHierarchy) { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            float halfH = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * halfH * aspect, (p.y / Screen.height * 2 - 1) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool rendererEnabled = true;
        public int sortingOrder;
        public bool enabled { get => rendererEnabled; set => rendererEnabled = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        [SerializeField] MinMaxCurve startLifetime = new MinMaxCurve(5f), startSpeed = new MinMaxCurve(5f);
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public MainModule main => new MainModule(this);
        /// <summary>
        /// Play only sets a flag, so isPlaying stays true until Pause or Stop; in Unity a
        /// non-looping system stops by itself once its duration ends and its particles die.
        /// </summary>
        public void Play() => playing = true;
        public void Pause() => playing = false;
        public void Stop() => playing = false;

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
        }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// The trigger is only recorded and never consumed, whereas Unity resets it when a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public sealed class AnimationState
    {
        public string name;
        public float speed = 1f, time;
    }

    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] string playing;
        public bool isPlaying => playing != null;
        public AnimationState this[string name]
        {
            // An unknown name creates and stores a new state here, while Unity returns null for a
            // clip it does not have.
            get { if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name }; return s; }
        }
        /// <summary>
        /// Always returns true and rewinds the state to time 0; Unity returns false for a missing
        /// clip and does not rewind a clip that is already playing.
        /// </summary>
        public bool Play(string animation) { playing = animation; this[animation].time = 0; return true; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        /// <summary>
        /// Interpolates linearly between neighbouring keys; Unity evaluates each segment from the
        /// keys' tangents, so curved keys give other values here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one, offset;
        internal override Bounds WorldBounds
        {
            // Scale applies but rotation does not, so the box stays axis-aligned, unlike Unity's
            // box, which turns with its transform.
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), 0)); }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        // Casts against the axis-aligned boxes of the active colliders; a zero direction tests the point only.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D best = default;
            float bestT = float.PositiveInfinity;
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled) continue;
                Bounds b = c.WorldBounds;
                float tMin = 0, tMax = d == Vector2.zero ? 0 : distance;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref tMin, ref tMax) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref tMin, ref tMax)) continue;
                if (tMin < bestT) { bestT = tMin; best = new RaycastHit2D { collider = c, point = origin + d * tMin, distance = tMin }; }
            }
            return best;
        }
        static bool Slab(float o, float d, float lo, float hi, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2)); tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public float fixedHeight;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fontStyle = other.fontStyle; fixedHeight = other.fixedHeight; }
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style) { }
        /// <summary>
        /// Draws nothing and always returns false, whereas Unity returns true on the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(string text, GUIStyle style) => false;
    }

    public static class TouchScreenKeyboard
    {
        public static Rect area => Player.KeyboardArea;
    }
}
