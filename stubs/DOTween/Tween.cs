// Stand-in for DOTween's Tween, Tweener, TweenerCore and Sequence (plain timelines advanced by the player loop).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }
    /// <summary>
    /// Only None and Numerals exist here, unlike DOTween, which also has All, Uppercase, Lowercase
    /// and Custom.
    /// </summary>
    public enum ScrambleMode { None, Numerals }

    /// <summary>
    /// Members are numbered from Linear = 0 with gaps, and eases such as InOutQuad, InQuart and
    /// InElastic are absent, unlike DOTween, whose Ease enum starts with Unset = 0 and Linear = 1.
    /// </summary>
    public enum Ease
    {
        Linear = 0, InSine = 1, OutSine = 2, InOutSine = 3, InQuad = 4, OutQuad = 5, InCubic = 7, OutCubic = 8, InOutCubic = 9,
        OutQuart = 11, InOutQuart = 12, InQuint = 13, OutQuint = 14, InOutQuint = 15, OutExpo = 17, InCirc = 19, OutCirc = 20,
        InBack = 22, OutBack = 23, OutElastic = 26, OutBounce = 29
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay, waited, duration, elapsed;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, active = true, playing = true, started, complete, nested;
        internal TweenCallback onComplete;

        internal abstract void Setup();
        internal abstract void Render(int l, float p, bool fire);

        internal int LoopCount => duration <= 0 ? 1 : loops < 0 ? -1 : Math.Max(loops, 1);
        internal float Full => LoopCount < 0 ? float.PositiveInfinity : duration * LoopCount;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal void Update(float dt)
        {
            if (TargetGone) { active = false; return; }
            if (!playing) return;
            if (waited < delay) { waited += dt; if (waited < delay) return; dt = waited - delay; waited = delay; }
            Begin();
            Seek(elapsed + dt, true);
        }

        internal void Begin()
        {
            if (started) return;
            started = true;
            Setup();
        }

        internal void Seek(float e, bool fire)
        {
            int count = LoopCount;
            float full = Full;
            e = Math.Clamp(e, 0, full);
            int nl; float p;
            if (duration <= 0) { nl = 0; p = 0; }
            else
            {
                nl = float.IsInfinity(e / duration) ? loop : (int)(e / duration);
                p = e - nl * duration;
                if (count >= 0 && nl >= count) { nl = count - 1; p = duration; }
            }
            if (nl > loop + 1000) loop = nl - 1; // an infinite loop far behind: skip the idle turns
            while (loop < nl)
            {
                Render(loop, duration, fire);
                loop++;
                if (!active) return;
            }
            if (nl < loop) loop = nl;
            Render(loop, p, fire);
            if (!active) return;
            elapsed = e;
            bool done = e >= full;
            if (done && !complete)
            {
                complete = true;
                if (!nested) playing = false;
                if (fire) onComplete?.Invoke();
                if (!nested) DoKill();
            }
            else if (!done) complete = false;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            if (this is Sequence s) foreach (var it in s.items) if (it.t != null) it.t.active = false;
        }

        internal static float Eval(Ease e, float t)
        {
            if (e == Ease.Linear) return t;
            int f = ((int)e - 1) / 3, kind = ((int)e - 1) % 3;
            return kind == 0 ? In(f, t) : kind == 1 ? 1 - In(f, 1 - t) : t < 0.5f ? In(f, 2 * t) / 2 : 1 - In(f, 2 - 2 * t) / 2;
        }

        static float In(int family, float t)
        {
            const float c1 = 1.70158f, c4 = 2 * MathF.PI / 3;
            switch (family)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 1: case 2: case 3: case 4: return MathF.Pow(t, family + 1);
                case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case 6: return 1 - MathF.Sqrt(Math.Max(0, 1 - t * t));
                case 7: return (c1 + 1) * t * t * t - c1 * t * t;
                case 8: return t <= 0 ? 0 : t >= 1 ? 1 : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((10 * t - 10.75f) * c4);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        internal sealed class Item { public float at; public Tween t; public TweenCallback cb; }
        internal readonly List<Item> items = new List<Item>();
        float head = -1, lastAt;
        int rloop;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence AppendCallback(TweenCallback cb)
        {
            Add(new Item { at = duration, cb = cb });
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.nested || t == this) return this;
            t.nested = true;
            t.playing = true;
            TweenManager.Remove(t);
            Add(new Item { at = atPosition, t = t });
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + Span(t));
            return this;
        }

        static float Span(Tween t) => t.delay + t.duration * Math.Max(t.LoopCount, 1);

        void Add(Item it)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > it.at) i--;
            items.Insert(i, it);
        }

        internal override void Setup() { }

        internal override void Render(int l, float p, bool fire)
        {
            if (l != rloop)
            {
                if (loopType != LoopType.Yoyo) { Move(0, false); head = -1; }
                rloop = l;
            }
            float lin = duration > 0 ? p / duration : 1;
            if (loopType == LoopType.Yoyo && (l & 1) == 1) lin = 1 - lin;
            Move(Eval(ease, lin) * duration, fire);
        }

        void Move(float h, bool fire)
        {
            if (h >= head)
            {
                foreach (var it in items.ToArray())
                {
                    if (it.cb != null) { if (fire && it.at > head && it.at <= h) it.cb(); }
                    else Child(it, h, fire);
                    if (!active) return;
                }
            }
            else for (int i = items.Count - 1; i >= 0; i--) if (items[i].t != null) Child(items[i], h, fire);
            head = h;
        }

        static void Child(Item it, float h, bool fire)
        {
            var t = it.t;
            if (!t.active) return;
            float local = h - it.at - t.delay;
            if (local < 0) { if (t.started && t.elapsed > 0) t.Seek(0, false); return; }
            if (t.complete && local >= t.Full) return;
            t.Begin();
            t.Seek(Math.Min(local, t.Full), fire);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Empty here, so no snapping can be set, unlike DOTween's FloatOptions, which holds a snapping
    /// flag.
    /// </summary>
    public struct FloatOptions { }
}

namespace DG.Tweening.Core
{
    internal struct PlainOptions { }

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        T1 start, end;
        bool captured;
        internal Func<T1, T1, T1> fix;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration)
        {
            this.getter = getter; this.setter = setter; end = endValue; this.duration = duration;
            TweenManager.Add(this);
        }

        internal override void Setup()
        {
            if (captured) return;
            captured = true;
            start = getter();
            if (fix != null) end = fix(start, end);
        }

        internal override void Render(int l, float p, bool fire)
        {
            if (TargetGone) return;
            float lin = duration > 0 ? p / duration : 1;
            if (loopType == LoopType.Yoyo && (l & 1) == 1) lin = 1 - lin;
            float k = Eval(ease, lin) + (loopType == LoopType.Incremental ? l : 0);
            setter(Mix(start, end, 1 - k, k));
        }

        /// <summary>
        /// Only float, Vector2, Vector3, Color and string values are blended here, and any other T
        /// throws NotSupportedException when rendered, while DOTween has plugins for further types
        /// such as int, Quaternion and Rect.
        /// </summary>
        static T1 Mix(T1 a, T1 b, float ka, float kb)
        {
            object r = (a, b) switch
            {
                (float x, float y) => x * ka + y * kb,
                (Vector2 x, Vector2 y) => new Vector2(x.x * ka + y.x * kb, x.y * ka + y.y * kb),
                (Vector3 x, Vector3 y) => new Vector3(x.x * ka + y.x * kb, x.y * ka + y.y * kb, x.z * ka + y.z * kb),
                (Color x, Color y) => new Color(x.r * ka + y.r * kb, x.g * ka + y.g * kb, x.b * ka + y.b * kb, x.a * ka + y.a * kb),
                (_, string y) => Reveal((object)a as string ?? "", y, kb),
                _ => throw new NotSupportedException(typeof(T1).Name)
            };
            return (T1)r;
        }

        static string Reveal(string from, string to, float k)
        {
            int n = (int)MathF.Round(Math.Clamp(k, 0, 1) * to.Length);
            return to.Substring(0, n) + (from.Length > n ? from.Substring(n) : "");
        }
    }
}
