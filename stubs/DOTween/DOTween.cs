// Stand-in for DG.Tweening (DOTween; the library is not available here): the tween types, easing, loops,
// callbacks and the shortcuts the scripts call. Tweens are advanced each frame by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InBack, InOutBack, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, wait, pos;
        internal Ease ease = Ease.OutQuad;
        internal LoopType loopType;
        internal int loops = 1, done;
        internal bool active = true, playing = true, started, ended, autoKill = true, relative, from;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal Func<Tween, Action<float>> setup;
        Action<float> apply;

        internal void Advance(float dt)
        {
            if (target is Object o && o == null)
            {
                active = false;
            }
            if (!active || !playing || ended)
            {
                return;
            }
            if (wait > 0f)
            {
                wait -= dt;
                if (wait > 0f)
                {
                    return;
                }
                dt = -wait;
                wait = 0f;
            }
            if (!started)
            {
                started = true;
                apply ??= setup(this);
                onStart?.Invoke();
            }
            pos += dt;
            while (pos >= duration - 1e-4f)
            {
                if (loops >= 0 && done + 1 >= loops)
                {
                    pos = duration;
                    ended = true;
                    break;
                }
                done++;
                pos = duration > 0f ? pos - duration : 0f;
                if (duration <= 0f)
                {
                    break;
                }
            }
            Apply();
            onUpdate?.Invoke();
            if (ended)
            {
                playing = false;
                onComplete?.Invoke();
                active &= !autoKill;
            }
        }

        void Apply()
        {
            float x = duration > 0f ? Mathf.Clamp01(pos / duration) : 1f;
            apply?.Invoke(Evaluate(loopType == LoopType.Yoyo && done % 2 == 1 ? 1f - x : x));
        }

        float Evaluate(float t)
        {
            const float b = 1.70158f, pi = Mathf.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return Mathf.Sin(t * pi / 2f);
                case Ease.InOutSine: return (1f - Mathf.Cos(t * pi)) / 2f;
                case Ease.InBack: return t * t * ((b + 1f) * t - b);
                case Ease.InOutBack:
                    const float c = b * 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return t * t * ((c + 1f) * t - c) / 2f;
                    }
                    t -= 2f;
                    return (t * t * ((c + 1f) * t + c) + 2f) / 2f;
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * 2f * pi / 3f) + 1f;
                default: return t * (2f - t);
            }
        }

        // Play / Pause / Rewind / Restart, as DOTweenAnimation uses them (no-ops once killed).
        internal void Play() => playing = active && !ended;
        internal void Pause() => playing = false;

        internal void Rewind()
        {
            if (!active)
            {
                return;
            }
            pos = 0f;
            done = 0;
            wait = delay;
            playing = ended = false;
            Apply();
        }

        // A FROM tween: reads the current value as its end now and sends the target to the given value.
        internal void From()
        {
            from = true;
            apply = setup(this);
            apply(0f);
        }

        internal void Restart()
        {
            Rewind();
            Play();
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Tween, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            DOTween.Add(this);
        }

        // Start value read when the tween starts; relative adds it to the end value, from swaps the two.
        internal static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool rotation = false)
        {
            return new Tweener(target, duration, t =>
            {
                Vector3 s = get(), e = t.relative ? s + end : end;
                if (rotation && !t.relative)
                {
                    e = s + new Vector3(Wrap(e.x - s.x), Wrap(e.y - s.y), Wrap(e.z - s.z));
                }
                if (t.from)
                {
                    (s, e) = (e, s);
                }
                return p => set(s + (e - s) * p);
            });
        }

        static float Wrap(float a)
        {
            a %= 360f;
            return a > 180f ? a - 360f : a < -180f ? a + 360f : a;
        }

        internal static Tweener Rotation(object target, Func<Quaternion> get, Action<Quaternion> set, Vector3 end, float duration)
        {
            return V3(target, () => get().eulerAngles, v => set(Quaternion.Euler(v)), end, duration, true);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        static DOTween()
        {
            Host.OnReset += tweens.Clear;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.V3(null, () => new Vector3(getter(), 0f, 0f), v => setter(v.x), new Vector3(endValue, 0f, 0f), duration);
        }

        internal static int Kill(object target)
        {
            var running = tweens.FindAll(t => t.active && t.target == target);
            running.ForEach(t => t.Kill());
            return running.Count;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
        }

        class DOTweenComponent : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in tweens.ToArray())
                {
                    t.Advance(Time.deltaTime);
                }
                tweens.RemoveAll(t => !t.active);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Like DOTween, a null or already killed tween is ignored.
        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.active = t.playing = false;
            }
        }
    }

    public static class ShortcutExtensions
    {
        // Kills the target's tweens where they stand, as DOTween's DOKill without completing them.
        public static int DOKill(this Component target) => DOTween.Kill(target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        public static Tweener DORotate(this Rigidbody target, Vector3 endValue, float duration)
        {
            return Tweener.Rotation(target, () => target.rotation, target.MoveRotation, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.V3(target, () => new Vector3(target.sizeDelta.x, target.sizeDelta.y, 0f),
                v => target.sizeDelta = new Vector2(v.x, v.y), new Vector3(endValue.x, endValue.y, 0f), duration);
        }

        // Path through punch, -punch*elasticity, ... with linearly shrinking strength, back to the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Mathf.Max(1, (int)(vibrato * duration));
            return new Tweener(target, duration, t =>
            {
                var s = target.localScale;
                return p =>
                {
                    float x = Mathf.Clamp01(p) * (n + 1);
                    int i = Mathf.Min((int)x, n);
                    float a = Point(i, n, elasticity);
                    target.localScale = s + punch * (a + (Point(i + 1, n, elasticity) - a) * (x - i));
                };
            });
        }

        static float Point(int k, int n, float elasticity)
        {
            return k == 0 || k > n ? 0f : (k % 2 == 1 ? 1f : -elasticity) * (n - k + 1) / n;
        }
    }
}
