// Stand-in for DOTween's DOTween class and its settings/control extensions (tweens run by a hidden MonoBehaviour).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Matching(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (var t in TweenManager.Matching(targetOrId)) if (!t.playing && !t.complete) { t.Play(); n++; }
            return n;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        static TweenManager() { Player.Resetting += () => { tweens.Clear(); runner = null; }; }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static List<Tween> Matching(object o)
            => tweens.FindAll(t => t.active && o != null && Equals(o, t.target));

        internal static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.nested) continue;
                try { t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        internal sealed class Runner : MonoBehaviour
        {
            void Update() => TweenManager.Update();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.loops = loops; t.loopType = loopType; } return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.playing && !t.complete) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Complete();
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.LoopCount < 0) return;
            t.waited = t.delay;
            t.Begin();
            t.Seek(t.Full, true);
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;
    }
}
