// Stand-in for the DOTween tween library: tweens that move linearly with game time, all advanced by
// one hidden script kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// A callback with no arguments, as OnComplete takes.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// One running animation. It waits out its delay, reads its start value, then moves linearly to
    /// its end value over its duration of game time.
    /// </summary>
    public abstract class Tween
    {
        // A float sum of frame times may fall a hair short of the duration; this much short still
        // counts as the end, so that a tween of N frames ends on frame N.
        private const float EndTolerance = 1e-4f;

        // The object the tween animates; a null target (DOTween.To) is never checked.
        internal readonly Object target;
        internal readonly bool hasTarget;
        internal readonly float duration;
        internal float delay;
        internal float elapsed;
        internal bool started;
        internal bool alive = true;
        internal TweenCallback onComplete;

        internal Tween(Object target, bool hasTarget, float duration)
        {
            this.target = target;
            this.hasTarget = hasTarget;
            this.duration = Math.Max(0f, duration);
        }

        // True when the tween had a target and that target has been destroyed (or was null).
        internal bool TargetDestroyed
        {
            get { return hasTarget && target == null; }
        }

        // Reads the start value, once, when the delay is over.
        internal abstract void Begin();

        // Sets the value at the fraction t of the way (0 to 1); t = 1 sets exactly the end value.
        internal abstract void Apply(float t);

        // Moves the tween on by dt seconds. Returns true when it has reached its end value.
        internal bool Advance(float dt)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return false;
                }
                dt = -delay;
                delay = 0f;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            if (elapsed >= duration - EndTolerance)
            {
                Apply(1f);
                return true;
            }
            Apply(elapsed / duration);
            return false;
        }

        // Jumps to the end value, starting first if the delay is not over yet.
        internal void Complete()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(1f);
        }
    }

    /// <summary>
    /// A tween that animates one value.
    /// </summary>
    public abstract class Tweener : Tween
    {
        internal Tweener(Object target, bool hasTarget, float duration) : base(target, hasTarget, duration)
        {
        }
    }

    // Moves a value from what the getter gives at the start to a fixed end value.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T endValue;
        private T startValue;

        internal ValueTweener(Object target, bool hasTarget, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            : base(target, hasTarget, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Begin()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(t >= 1f ? endValue : lerp(startValue, endValue, t));
        }
    }

    // Moves a value through a path of offsets from its start value (shake, punch). The path is cut
    // into equal steps and its last offset is zero, so the value ends exactly where it began.
    internal sealed class OffsetPathTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, Vector3, T> addOffset;
        private readonly Vector3[] offsets;
        private T startValue;

        internal OffsetPathTweener(Object target, Func<T> getter, Action<T> setter, Func<T, Vector3, T> addOffset, Vector3[] offsets, float duration)
            : base(target, true, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.addOffset = addOffset;
            this.offsets = offsets;
        }

        internal override void Begin()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            if (t >= 1f)
            {
                setter(startValue);
                return;
            }
            int count = offsets.Length;
            float position = t * count;
            int step = Math.Min((int)position, count - 1);
            Vector3 from = step == 0 ? new Vector3(0f, 0f, 0f) : offsets[step - 1];
            setter(addOffset(startValue, Lerp.Vec3(from, offsets[step], position - step)));
        }
    }

    // Linear interpolation, component by component.
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static int Int(int a, int b, float t)
        {
            return (int)Math.Round(a + ((double)b - a) * t);
        }

        internal static Vector2 Vec2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }

        internal static Color Rgba(Color a, Color b, float t)
        {
            return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));
        }
    }

    // The hidden script that advances every live tween once a frame.
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }

    /// <summary>
    /// The tween list and its runner, and generic tweens of a value through a getter and a setter.
    /// </summary>
    public static class DOTween
    {
        private const int ShakeSeed = 12345;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;
        private static System.Random random = new System.Random(ShakeSeed);

        /// <summary>
        /// Tweens an int from the getter's value at the start to endValue, rounding each step.
        /// </summary>
        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return Add(new ValueTweener<int>(null, false, getter, setter, endValue, duration, Lerp.Int));
        }

        /// <summary>
        /// Tweens a float from the getter's value at the start to endValue.
        /// </summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(null, false, getter, setter, endValue, duration, Lerp.Float));
        }

        // Registers a new tween, creating the runner on first use (or again if it was destroyed).
        internal static T Add<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            tweens.Add(tween);
            return tween;
        }

        // Advances every live tween by dt. Tweens added meanwhile (by an OnComplete) wait for the
        // next step.
        internal static void Step(float dt)
        {
            if (tweens.Count == 0)
            {
                return;
            }
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.alive)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    Remove(tween);
                    continue;
                }
                if (tween.Advance(dt))
                {
                    Remove(tween);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
        }

        // Removes and returns the live tweens of this target, in the order they were made.
        internal static List<Tween> Take(Object target)
        {
            List<Tween> taken = tweens.FindAll(t => t.hasTarget && ReferenceEquals(t.target, target));
            foreach (Tween tween in taken)
            {
                Remove(tween);
            }
            return taken;
        }

        // A random number between 0 and 1 for shakes; the sequence restarts with ResetStatics.
        internal static float NextRandom()
        {
            return (float)random.NextDouble();
        }

        private static void Remove(Tween tween)
        {
            tween.alive = false;
            tweens.Remove(tween);
        }

        internal static void ResetStatics()
        {
            foreach (Tween tween in tweens)
            {
                tween.alive = false;
            }
            tweens.Clear();
            runner = null;
            random = new System.Random(ShakeSeed);
        }
    }

    /// <summary>
    /// The DO... shortcuts on engine objects. Each makes a tween whose target is the object it is
    /// called on.
    /// </summary>
    public static class TweenShortcuts
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Color>(target, true, () => target.color, c => target.color = c, endValue, duration, Lerp.Rgba));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Color>(target, true, () => target.color, c => target.color = c, endValue, duration, Lerp.Rgba));
        }

        /// <summary>
        /// Tweens the alpha only; the other channels stay as they are at each step.
        /// </summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(target, true, () => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration, Lerp.Float));
        }

        /// <summary>
        /// Tweens the local scale.
        /// </summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(target, true, () => target.localScale, s => target.localScale = s, endValue, duration, Lerp.Vec3));
        }

        /// <summary>
        /// Shakes the local rotation by Euler offsets: about vibrato shakes a second (two at
        /// least), alternating side and fading out, each axis up to its strength in degrees, and
        /// scaled by a random share between 1 - randomness / 180 and 1. It ends at the rotation it
        /// began with.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            float spread = Math.Max(0f, Math.Min(180f, randomness)) / 180f;
            Vector3[] offsets = new Vector3[StepCount(vibrato, duration)];
            for (int i = 0; i < offsets.Length - 1; i++)
            {
                float size = Fade(i, offsets.Length) * (i % 2 == 0 ? 1f : -1f);
                offsets[i] = new Vector3(
                    strength.x * size * (1f - spread * DOTween.NextRandom()),
                    strength.y * size * (1f - spread * DOTween.NextRandom()),
                    strength.z * size * (1f - spread * DOTween.NextRandom()));
            }
            return DOTween.Add(new OffsetPathTweener<Quaternion>(target, () => target.localRotation, r => target.localRotation = r,
                (r, offset) => r * Quaternion.Euler(offset.x, offset.y, offset.z), offsets, duration));
        }

        /// <summary>
        /// Punches the local scale by the punch vector, then swings back and forth fading out:
        /// about vibrato swings a second (two at least), the backward swings elasticity (0 to 1)
        /// times as far. It ends at the scale it began with.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            float back = Math.Max(0f, Math.Min(1f, elasticity));
            Vector3[] offsets = new Vector3[StepCount(vibrato, duration)];
            for (int i = 0; i < offsets.Length - 1; i++)
            {
                float size = Fade(i, offsets.Length) * (i % 2 == 0 ? 1f : -back);
                offsets[i] = new Vector3(punch.x * size, punch.y * size, punch.z * size);
            }
            return DOTween.Add(new OffsetPathTweener<Vector3>(target, () => target.localScale, s => target.localScale = s,
                (s, offset) => new Vector3(s.x + offset.x, s.y + offset.y, s.z + offset.z), offsets, duration));
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector2>(target, true, () => target.anchorMax, a => target.anchorMax = a, endValue, duration, Lerp.Vec2));
        }

        /// <summary>
        /// Counts from fromValue to endValue, writing the whole number as the text at each step.
        /// </summary>
        public static Tweener DOCounter(this Text target, int fromValue, int endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<int>(target, true, () => fromValue, v => target.text = v.ToString(CultureInfo.InvariantCulture),
                endValue, duration, Lerp.Int));
        }

        /// <summary>
        /// Kills the live tweens of this target and returns how many. With complete, each first
        /// jumps to its end value and runs its OnComplete (unless its target is destroyed).
        /// </summary>
        public static int DOKill(this Object target, bool complete = false)
        {
            if (ReferenceEquals(target, null))
            {
                return 0;
            }
            List<Tween> killed = DOTween.Take(target);
            if (complete)
            {
                foreach (Tween tween in killed)
                {
                    if (tween.TargetDestroyed)
                    {
                        continue;
                    }
                    tween.Complete();
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
            return killed.Count;
        }

        // Steps in a shake or punch path: vibrato a second, two at least (out, then back).
        private static int StepCount(int vibrato, float duration)
        {
            return Math.Max(2, (int)(vibrato * duration));
        }

        // How much of the strength is left at step i of count: 1 at the first step, falling to 0
        // at the last.
        private static float Fade(int i, int count)
        {
            return 1f - (float)i / (count - 1);
        }
    }

    /// <summary>
    /// Settings chained onto a tween; each returns the tween.
    /// </summary>
    public static class TweenChains
    {
        /// <summary>
        /// Waits this many seconds before starting; no effect once the tween has started.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = Math.Max(0f, delay);
            }
            return t;
        }

        /// <summary>
        /// Runs the callback when the tween reaches its end value (not when it is killed without
        /// completing, nor when its target is destroyed).
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
