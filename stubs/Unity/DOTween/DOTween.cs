// Stand-in for the DOTween tweening library (no registry serves it): tweens, sequences,
// callbacks, delays, loops and kill by target, over the engine's simulated time, driven by a
// hidden MonoBehaviour as the library is.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuint,
        OutQuint,
        InOutQuint
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal float position;
        internal bool started;

        /// <summary>Moves the tween to a time since it was started; true once it has ended.</summary>
        internal bool Goto(float time)
        {
            position = time;
            if (time < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            var local = time - delay;
            if (duration <= 0f || (loops >= 0 && local >= duration * Math.Max(loops, 1)))
            {
                Render(duration, 1f);
                return loops >= 0;
            }
            var inLoop = local % duration;
            Render(inLoop, EaseValue(inLoop / duration));
            return false;
        }

        internal float FullDuration { get { return delay + duration * Math.Max(loops, 1); } }

        internal abstract void Startup();

        internal abstract void Render(float time, float progress);

        internal virtual bool Targets(object obj) { return ReferenceEquals(target, obj); }

        internal bool TargetDestroyed { get { return target is UnityEngine.Object o && o == null; } }

        private float EaseValue(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuint: return (float)Math.Pow(t, 5);
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _endValue;
        private T _startValue;

        public ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.duration = duration;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
        }

        internal override void Startup() { _startValue = _getter(); }

        internal override void Render(float time, float progress) { _setter(_lerp(_startValue, _endValue, progress)); }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _tweens = new List<KeyValuePair<float, Tween>>();
        private readonly List<KeyValuePair<float, TweenCallback>> _callbacks = new List<KeyValuePair<float, TweenCallback>>();
        /// <summary>
        /// Each callback delegate fires at most once for the life of the sequence in this stub.
        /// With loops, a callback or a nested onComplete does not fire again in later loops, and
        /// the same delegate inserted twice fires once. DOTween fires them on each pass.
        /// </summary>
        private readonly HashSet<TweenCallback> _fired = new HashSet<TweenCallback>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Detach(tween);
            _tweens.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            duration = Math.Max(duration, atPosition + tween.FullDuration);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            _callbacks.Add(new KeyValuePair<float, TweenCallback>(atPosition, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Render(float time, float progress)
        {
            foreach (var pair in _tweens)
            {
                if (time >= pair.Key && !pair.Value.TargetDestroyed && pair.Value.Goto(time - pair.Key) && pair.Value.onComplete != null && _fired.Add(pair.Value.onComplete))
                {
                    DOTween.Call(pair.Value.onComplete);
                }
            }
            foreach (var pair in _callbacks)
            {
                if (time >= pair.Key && _fired.Add(pair.Value))
                {
                    DOTween.Call(pair.Value);
                }
            }
        }

        internal override bool Targets(object obj)
        {
            // In this stub a sequence also counts as targeting anything one of its nested tweens
            // targets, so DOTween.Kill on a component also kills every sequence holding one of its
            // tweens. In DOTween a nested tween is not looked up by its own target.
            return base.Targets(obj) || _tweens.Exists(pair => pair.Value.Targets(obj));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static GameObject _driver;

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        /// <summary>Kills the tweens of a target (and sequences holding one); complete jumps them to their end first.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var killed = 0;
            foreach (var tween in _tweens.ToArray())
            {
                if (tween.Targets(target))
                {
                    _tweens.Remove(tween);
                    killed++;
                    if (complete)
                    {
                        tween.Goto(tween.FullDuration);
                        Call(tween.onComplete);
                    }
                }
            }
            return killed;
        }

        public static void KillAll()
        {
            _tweens.Clear();
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            if (_driver == null)
            {
                _driver = new GameObject("[DOTween]");
                _driver.hideFlags = HideFlags.HideAndDontSave;
                _driver.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(tween);
            return tween;
        }

        internal static void Detach(Tween tween) { _tweens.Remove(tween); }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                PlayerLoop.Report(e);
            }
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!_tweens.Contains(tween))
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    _tweens.Remove(tween);
                }
                else if (tween.Goto(tween.position + deltaTime))
                {
                    _tweens.Remove(tween);
                    Call(tween.onComplete);
                }
            }
        }
    }

    /// <summary>The hidden object that plays the tweens each frame, after the scripts' Updates.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void LateUpdate()
        {
            DOTween.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.KillAll();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return DOTween.Register(new ValueTweener<T>(target, getter, setter, endValue, duration, lerp));
        }

        private static Tweener ToFloat(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return To(target, getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        private static Tweener ToVector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return To(target, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            return ToVector(transform, () => transform.localScale, v => transform.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform transform, float endValue, float duration)
        {
            return transform.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub, whereas DOTween rounds the values to
            // whole numbers when it is true.
            return ToVector(transform, () => transform.position, v => transform.position = v, endValue, duration);
        }

        /// <summary>Turns about z the shortest way to the end angle; the UI turns about z only.</summary>
        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration)
        {
            // Only endValue.z is used here, and x and y are forced to 0 in this stub, while
            // DOTween rotates about all three axes.
            return To(transform, () => transform.rotation.eulerAngles.z, z => transform.rotation = Quaternion.Euler(0f, 0f, z), endValue.z,
                duration, (a, b, t) => a + (((b - a) % 360f + 540f) % 360f - 180f) * t);
        }

        public static Tweener DOAnchorPosY(this RectTransform transform, float endValue, float duration, bool snapping = false)
        {
            // snapping is ignored here too, while DOTween rounds to whole numbers when it is true.
            return ToFloat(transform, () => transform.anchoredPosition.y,
                y => transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, y), endValue, duration);
        }

        /// <summary>Follows the waypoints from the current position, as a Catmull-Rom curve or straight lines.</summary>
        public static Tweener DOPath(this Transform transform, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var waypoints = new Vector3[path.Length + 1];
            path.CopyTo(waypoints, 1);
            // pathMode and resolution are ignored in this stub. Each segment gets an equal share
            // of the time whatever its length, so the speed changes from segment to segment,
            // whereas DOTween moves along a path at a constant speed set by its length.
            return To(transform, () => waypoints[0] = transform.position, v => transform.position = v, path[path.Length - 1], duration,
                (a, b, t) => PathPlugin.Evaluate(waypoints, t, pathType == PathType.CatmullRom)).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this CanvasGroup canvasGroup, float endValue, float duration)
        {
            return ToFloat(canvasGroup, () => canvasGroup.alpha, a => canvasGroup.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic graphic, float endValue, float duration)
        {
            return ToFloat(graphic, () => graphic.color.a,
                a => graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, a), endValue, duration);
        }

        public static Tweener DOColor(this Graphic graphic, Color endValue, float duration)
        {
            return To(graphic, () => graphic.color, c => graphic.color = c, endValue, duration, Color.LerpUnclamped);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}

namespace DG.Tweening.Plugins
{
    internal static class PathPlugin
    {
        /// <summary>The point at t (0 to 1) of the path, each segment taking an equal share.</summary>
        public static Vector3 Evaluate(Vector3[] points, float t, bool catmullRom)
        {
            var segments = points.Length - 1;
            if (segments < 1)
            {
                return points[0];
            }
            var scaled = Mathf.Clamp01(t) * segments;
            var i = Math.Min((int)scaled, segments - 1);
            var u = scaled - i;
            Vector3 p1 = points[i], p2 = points[i + 1];
            if (!catmullRom)
            {
                return Vector3.LerpUnclamped(p1, p2, u);
            }
            var p0 = i > 0 ? points[i - 1] : p1;
            var p3 = i + 2 < points.Length ? points[i + 2] : p2;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        }
    }
}
