// Working replacement for DOTween (DG.Tweening): the tweens, eases, paths and chained settings the
// game's scripts call, run on the engine's frames by an updater object of their own. A tween whose
// target object is destroyed stops without calling back.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>How a path tween samples its curve through the waypoints.</summary>
    public struct PathOptions
    {
        /// <summary>Samples per segment used to move at an even speed along the curve.</summary>
        public int resolution;
    }
}

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad, OutCubic, InQuart, InOutQuint, InOutExpo, InCirc, InBack, OutBack, InOutBack }
    public enum PathType { CatmullRom }
    public enum PathMode { Full3D }
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Object m_Target;
        internal float m_Duration, m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal AnimationCurve m_Curve;
        internal bool m_Eased = true, m_Started, m_Killed, m_IsFrom;
        internal TweenCallback m_OnComplete;
        internal Action m_Startup;
        internal Action<float> m_Apply;

        internal void Begin()
        {
            if (m_Started) return;
            m_Started = true;
            m_Startup();
        }

        internal void Advance(float deltaTime)
        {
            if (!ReferenceEquals(m_Target, null) && m_Target == null)
            {
                m_Killed = true;
                return;
            }
            Begin();
            m_Elapsed += deltaTime;
            float t = m_Duration <= 0 ? 1 : Mathf.Clamp01(m_Elapsed / m_Duration);
            m_Apply(t >= 1 || !m_Eased ? t : Value(t));
            if (t < 1) return;
            m_Killed = true;
            if (m_OnComplete != null) m_OnComplete();
        }

        internal float Value(float t)
        {
            if (m_Curve != null) return m_Curve.Evaluate(t);
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1;
            switch (m_Ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InQuart: return t * t * t * t;
                case Ease.InOutQuint: return t < 0.5f ? 16 * Mathf.Pow(t, 5) : 1 - Mathf.Pow(2 - 2 * t, 5) / 2;
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1) return t;
                    return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, 10 - 20 * t)) / 2;
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2);
                default:
                    return t < 0.5f
                        ? 4 * t * t * ((c2 + 1) * 2 * t - c2) / 2
                        : (Mathf.Pow(2 * t - 2, 2) * ((c2 + 1) * (2 * t - 2) + c2) + 2) / 2;
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static GameObject s_Updater;

        /// <summary>Tweens a value through a getter and a setter.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        internal static Tweener Make<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tween = new Tweener { m_Target = target, m_Duration = duration };
            T from = default(T), to = end;
            tween.m_Startup = () =>
            {
                from = get();
                if (tween.m_IsFrom)
                {
                    to = from;
                    from = end;
                }
            };
            tween.m_Apply = t => set(t >= 1 ? to : lerp(from, to, t));
            return Add(tween);
        }

        internal static Tweener Add(Tweener tween)
        {
            if (s_Updater == null)
            {
                s_Updater = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                s_Updater.AddComponent<DOTweenUpdater>();
                Object.DontDestroyOnLoad(s_Updater);
            }
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_Tweens.ToList())
            {
                if (tween.m_Killed) continue;
                try { tween.Advance(deltaTime); }
                catch (Exception e)
                {
                    tween.m_Killed = true;
                    Debug.LogError(e);
                }
            }
            s_Tweens.RemoveAll(t => t.m_Killed);
        }

        internal static int Kill(Object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens.ToList())
            {
                if (tween.m_Killed || !ReferenceEquals(tween.m_Target, target)) continue;
                count++;
                if (complete) tween.Advance(tween.m_Duration);
                tween.m_Killed = true;
            }
            return count;
        }
    }

    /// <summary>Runs the tweens once a frame.</summary>
    public class DOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.Lerp);
        }

        /// <summary>
        /// The snapping argument is ignored in this stub, so positions are never rounded to whole
        /// numbers, unlike DOTween, where snapping set to true snaps the tweened values to
        /// integers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);
        }

        /// <summary>Fast turns each axis the short way round; FastBeyond360 goes to the angles as given.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration,
                (a, b, t) => Vector3.Lerp(a, mode == RotateMode.Fast ? a + Shortest(b - a) : b, t));
        }

        private static Vector3 Shortest(Vector3 d)
        {
            return new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
        }
        private static float Wrap(float angle)
        {
            angle = (angle % 360 + 540) % 360 - 180;
            return angle;
        }

        /// <summary>Adds the rotation bit by bit, so other rotations of the same object blend in.</summary>
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float done = 0;
            return DOTween.Make(target, () => 0f, v =>
            {
                target.localRotation = target.localRotation * Quaternion.Euler(byValue * (v - done));
                done = v;
            }, 1f, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>Moves through the waypoints along a Catmull-Rom curve (the only path type) at an even speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            // Whatever path type is passed, this stub always builds a Catmull-Rom curve, and it
            // ignores pathMode; DOTween also offers other path types, such as straight linear
            // segments.
            var options = new PathOptions { resolution = Math.Max(1, resolution) };
            List<Vector3> samples = Sample(path, options);
            var lengths = new float[samples.Count];
            for (int i = 1; i < samples.Count; i++) lengths[i] = lengths[i - 1] + (samples[i] - samples[i - 1]).magnitude;
            return DOTween.Make(target, () => 0f, v => target.position = PointAt(samples, lengths, v), 1f, duration,
                (a, b, t) => a + (b - a) * t);
        }

        private static List<Vector3> Sample(Vector3[] p, PathOptions options)
        {
            var samples = new List<Vector3> { p[0] };
            for (int i = 0; i < p.Length - 1; i++)
            {
                Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Length - 1)];
                for (int s = 1; s <= options.resolution; s++)
                {
                    float t = (float)s / options.resolution, t2 = t * t, t3 = t2 * t;
                    samples.Add((p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * t2 + (p1 * 3 - p0 - p2 * 3 + p3) * t3) * 0.5f);
                }
            }
            return samples;
        }

        private static Vector3 PointAt(List<Vector3> samples, float[] lengths, float fraction)
        {
            float total = lengths[lengths.Length - 1], at = total * fraction;
            if (total <= 0 || fraction >= 1) return samples[samples.Count - 1];
            int i = 1;
            while (i < lengths.Length - 1 && lengths[i] < at) i++;
            float span = lengths[i] - lengths[i - 1];
            return Vector3.Lerp(samples[i - 1], samples[i], span <= 0 ? 1 : (at - lengths[i - 1]) / span);
        }

        /// <summary>Swings the rotation by the punch, vibrato times, and back to where it started.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Tweener tween = DOTween.Make(target, () => target.localRotation,
                v => target.localRotation = v, target.localRotation, duration, (a, b, t) => a * Quaternion.Euler(punch * Wave(t, vibrato, elasticity)));
            tween.m_Eased = false;
            return tween;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Tweener tween = DOTween.Make(target, () => target.localScale,
                v => target.localScale = v, target.localScale, duration, (a, b, t) => a + punch * Wave(t, vibrato, elasticity));
            tween.m_Eased = false;
            return tween;
        }

        private static float Wave(float t, int vibrato, float elasticity)
        {
            return Mathf.Sin(Mathf.PI * (vibrato + 1) * t) * (1 - t * Mathf.Clamp01(elasticity));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            t.m_Curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.m_Curve = animCurve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        /// <summary>Plays the tween from the given value back to the current one, jumping there now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.m_IsFrom = true;
            t.Begin();
            t.m_Apply(t.Value(0));
            return t;
        }
    }
}
