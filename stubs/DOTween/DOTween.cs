// Replacement for DOTween (DG.Tweening), written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only six eases exist in this stub; DOTween defines many more, such as InOutSine or
    /// OutElastic, and Evaluate shapes any value outside this list as OutQuad.
    /// </summary>
    public enum Ease { Linear, OutQuad, InQuart, OutQuart, OutQuint, OutBack }
    /// <summary>
    /// DOTween also has LoopType.Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween also offers UpdateType.Fixed and UpdateType.Manual; here tweens run only in the
    /// Normal and Late passes of the frame loop.
    /// </summary>
    public enum UpdateType { Normal, Late }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// Keeps the live top-level tweens and advances them from the engine stand-in's frame loop.
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.Tick += Tick;
                EngineHost.LateTick += LateTick;
                EngineHost.Resetting += Clear;
            }
            tweens.Add(t);
        }

        static void Tick() { Run(UpdateType.Normal); }
        static void LateTick() { Run(UpdateType.Late); }

        static void Run(UpdateType type)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.updateType != type) continue;
                if (t.target is UnityEngine.Object o && o == null) t.Kill();
                else if (t.playing) t.Advance(t.independent ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        static void Clear()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
            EngineHost.Tick -= Tick;
            EngineHost.LateTick -= LateTick;
            EngineHost.Resetting -= Clear;
            hooked = false;
        }

        internal static void Each(object target, Action<Tween> a)
        {
            foreach (var t in tweens.ToArray()) if (t.active && t.Has(target)) a(t);
        }

        public static Sequence Sequence() { return new Sequence(); }

        /// A tween of a value that only exists through its setter.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new TweenerCore<float>(null, () => startValue, setter, endValue, duration, Lerp.F);
        }

        /// Kills the tweens of that target and gives how many there were.
        public static int Kill(object targetOrId, bool complete = false) { int n = 0; Each(targetOrId, t => { t.Kill(complete); n++; }); return n; }

        /// True while a tween of that target (or a sequence holding one) is alive, paused or not.
        public static bool IsTweening(object targetOrId) { return tweens.Exists(t => t.active && t.Has(targetOrId)); }

        internal static float Evaluate(Ease e, float t)
        {
            float u = 1f - t;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.OutBack: return 1f - 2.70158f * u * u * u + 1.70158f * u * u;
                default: return 1f - u * u; // OutQuad, the default ease
            }
        }
    }

    /// Timing, loops, callbacks and state of a tween or sequence; driven by DOTween or by its parent Sequence.
    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position, insertAt;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType;
        internal bool independent, autoKill = true, active = true, playing = true, started, complete;
        internal TweenCallback onStart, onComplete;
        internal Sequence parent;

        internal Tween() { DOTween.Add(this); }

        internal abstract void Startup();
        internal abstract void Apply(float local);
        internal virtual bool Has(object o) { return o != null && target == o; }
        internal float Span { get { return delay + duration * Math.Max(loops, 1); } }

        internal void Advance(float dt)
        {
            position += dt;
            Render(position, false);
        }

        /// Shows the tween at pos (delay included); toEnd jumps to the end of the last loop.
        internal void Render(float pos, bool toEnd)
        {
            if (pos < delay && !started && !toEnd) return;
            if (!started)
            {
                started = true;
                Startup();
                if (onStart != null) onStart();
            }
            float t = Math.Max(pos - delay, 0f);
            float total = loops < 0 ? (toEnd ? duration : float.PositiveInfinity) : duration * loops;
            bool end = toEnd || t >= total;
            int loop;
            float local;
            if (end) { loop = Math.Max(loops, 1) - 1; local = duration; }
            else { loop = duration > 0f ? (int)(t / duration) : 0; local = t - loop * duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            Apply(local);
            if (!end) { complete = false; return; }
            if (complete) return;
            complete = true;
            playing = false;
            if (onComplete != null) onComplete();
            if (complete && autoKill && parent == null) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            active = false;
            if (complete && !this.complete) Render(position, true);
            DOTween.tweens.Remove(this);
            if (this is Sequence s) foreach (var c in s.items) c.active = false;
        }

        public void Restart()
        {
            if (!active) return;
            position = 0f;
            complete = false;
            playing = true;
            Render(0f, false);
        }
    }

    /// A tween of one value between the start (read when it starts) and the end value.
    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
    }

    sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> get;
        readonly DOSetter<T> set;
        readonly Func<T, T, float, T> lerp;
        T start, end;

        internal TweenerCore(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp;
        }

        internal override void Startup() { start = get(); }

        internal override void Apply(float local)
        {
            if (target is UnityEngine.Object o && o == null) return;
            set(lerp(start, end, DOTween.Evaluate(ease, duration > 0f ? local / duration : 1f)));
        }

        /// <summary>
        /// DOTween rewinds a tween whose end value is changed; this stub keeps its current
        /// position, so a running tween jumps to the matching point on the new path.
        /// </summary>
        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
        {
            end = (T)newEndValue;
            if (newDuration > 0f) duration = newDuration;
            if (snapStartValue) start = get();
            return this;
        }
    }

    /// Plays appended tweens one after another and joined ones together, on its own clock.
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        float last;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.parent = this;
            t.insertAt = at;
            items.Add(t);
            duration = Math.Max(duration, at + t.Span);
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float local)
        {
            bool back = local < last;
            float lo = Math.Min(last, local), hi = Math.Max(last, local);
            last = local;
            for (int k = 0; k < items.Count; k++)
            {
                var t = items[back ? items.Count - 1 - k : k];
                float end = t.insertAt + t.Span;
                if (t.insertAt > hi || end < lo) continue;
                // A step whose part has been passed is finished, whatever the float sum of its pieces.
                t.Render(local >= end ? t.Span : Math.Max(local - t.insertAt, 0f), local >= end);
            }
        }

        internal override bool Has(object o) { return items.Exists(t => t.Has(o)); }
    }

    /// Yield instruction of WaitForCompletion: waits while the tween is alive and not complete.
    sealed class WaitForTween : CustomYieldInstruction
    {
        readonly Tween t;
        internal WaitForTween(Tween t) { this.t = t; }
        public override bool keepWaiting { get { return t.active && !t.complete; } }
    }

    static class Lerp
    {
        internal static float F(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
        internal static string Text(string a, string b, float t)
        {
            int n = Math.Min(Math.Max((int)Math.Round(b.Length * t), 0), b.Length);
            return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.updateType = updateType; t.independent = isIndependentUpdate; return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { return s.Add(s.duration, t); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Add(s.items.Count == 0 ? 0f : s.items[s.items.Count - 1].insertAt, t); }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = !t.complete; return t; }
        public static object WaitForCompletion(this Tween t) { return new WaitForTween(t); }
    }
}
