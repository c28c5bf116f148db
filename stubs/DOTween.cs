// Stand-in for DOTween (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options): the Transform shortcuts the game
// calls return tweens that take their start value on their first update, then run over their duration on the frame
// loop (EngineHost.AfterCoroutines, scaled time) along the chosen ease (OutQuad unless set, as in DOTween). A shake
// ends at its starting scale; a tween whose transform is destroyed stops.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutQuart }

    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool subscribed;
        internal readonly Transform target;
        internal readonly float duration;
        internal Ease ease = Ease.OutQuad;
        float elapsed;
        bool started;

        internal Tween(Transform target, float duration)
        {
            this.target = target;
            this.duration = duration;
            running.Add(this);
            if (!subscribed) { subscribed = true; EngineHost.AfterCoroutines += Advance; }
        }

        internal abstract void Begin();
        internal abstract void Apply(float progress);

        internal float Eased(float p) =>
            ease == Ease.Linear ? p : ease == Ease.OutQuart ? 1 - (1 - p) * (1 - p) * (1 - p) * (1 - p) : 1 - (1 - p) * (1 - p);

        static void Advance(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                if (tween.target == null) { running.Remove(tween); continue; }
                if (!tween.started) { tween.started = true; tween.Begin(); }
                tween.elapsed += deltaTime;
                float p = tween.duration <= 0 ? 1 : Mathf.Clamp01(tween.elapsed / tween.duration);
                tween.Apply(p);
                if (p >= 1) running.Remove(tween);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(Transform target, float duration) : base(target, duration) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () => target.position, v => target.position = v,
                endValue, (s, e, t) => Vector3.LerpUnclamped(s, e, t));

        // Only y moves: x and z stay as they are.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () => target.position,
                v => { var p = target.position; p.y = v.y; target.position = p; },
                new Vector3(0, endValue, 0), (s, e, t) => new Vector3(s.x, s.y + (e.y - s.y) * t, s.z));

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool fadeOut = true) => new ShakeTweener(target, duration, strength, vibrato, randomness, fadeOut);
    }

    // vibrato shakes over the duration, each in a direction turned about 180 degrees (± randomness) from the last,
    // fading out when asked; the scale is back at its start when the shake ends.
    sealed class ShakeTweener : Tweener
    {
        /// <summary>
        /// Seeded with a fixed value, so every run of the program draws the same shake directions;
        /// DOTween's shakes draw from Unity's random generator and differ from run to run.
        /// </summary>
        static readonly System.Random random = new System.Random(1);
        readonly float strength, randomness;
        readonly int vibrato;
        readonly bool fadeOut;
        Vector3 startScale, direction;
        float angle;
        int shake = -1;

        internal ShakeTweener(Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
            : base(target, duration)
        {
            this.strength = strength; this.vibrato = Math.Max(vibrato, 1); this.randomness = randomness; this.fadeOut = fadeOut;
            ease = Ease.Linear;
        }

        internal override void Begin()
        {
            startScale = target.localScale;
            angle = (float)(random.NextDouble() * 360);
        }

        internal override void Apply(float progress)
        {
            if (progress >= 1) { target.localScale = startScale; return; }
            float p = Eased(progress) * vibrato;
            if ((int)p != shake)
            {
                shake = (int)p;
                angle += 180 + (float)((random.NextDouble() * 2 - 1) * randomness);
                direction = new Vector3((float)Math.Cos(angle * Math.PI / 180), (float)Math.Sin(angle * Math.PI / 180), 0);
            }
            float amplitude = strength * (fadeOut ? 1 - progress : 1) * (float)Math.Sin((p - shake) * Math.PI);
            target.localScale = startScale + direction * amplitude;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> getter;
        readonly Action<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> interpolate;
        T1 startValue;

        internal TweenerCore(Transform target, float duration, Func<T1> getter, Action<T1> setter, T2 endValue,
            Func<T1, T2, float, T1> interpolate) : base(target, duration)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.interpolate = interpolate;
        }

        internal override void Begin() => startValue = getter();
        internal override void Apply(float progress) => setter(interpolate(startValue, endValue, Eased(progress)));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
}
