// Stand-in for DOTween (DG.Tweening; not DOTween's code): tweens and sequences advanced each frame by a hidden runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position;
        internal bool isIndependentUpdate, active = true, started, completed;
        internal TweenCallback onComplete;

        internal virtual void Startup() { }
        internal abstract void Goto(float time);

        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        internal void Finish()
        {
            Goto(duration);
            completed = true;
            onComplete?.Invoke();
        }
    }


    public sealed class Sequence : Tween
    {
        internal readonly List<(Tween tween, float at)> children = new List<(Tween, float)>();
        internal float lastInsert;

        internal void Insert(float at, Tween t)
        {
            DOTween.active.Remove(t);
            at += t.delay;
            t.delay = 0;
            lastInsert = at;
            children.Add((t, at));
            duration = Math.Max(duration, at + t.duration);
        }

        internal override bool TargetGone()
        {
            return base.TargetGone() || children.Exists(c => !c.tween.completed && c.tween.TargetGone());
        }

        internal override void Goto(float time)
        {
            foreach ((Tween t, float at) in children)
            {
                if (t.completed || time < at) continue;
                if (!t.started) { t.started = true; t.Startup(); }
                if (time >= at + t.duration) t.Finish();
                else t.Goto(time - at);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        internal static T Register<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            active.Add(t);
            return t;
        }

        internal static void Kill(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            active.Remove(t);
        }

        internal static void Update(float dt, float unscaledDt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone()) { Kill(t); continue; }
                t.position += t.isIndependentUpdate ? unscaledDt : dt;
                if (t.position < t.delay) continue;
                if (!t.started) { t.started = true; t.Startup(); }
                float time = t.position - t.delay;
                if (time < t.duration) { t.Goto(time); continue; }
                Kill(t);
                t.Finish();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastInsert, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// There is no complete argument here, so a killed tween always stays where it is.
        /// DOTween's Kill(bool complete = false) can also jump the tween to its end first.
        /// </summary>
        public static void Kill(this Tween t)
        {
            if (t != null) DOTween.Kill(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenerCore<Vector3>.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration,
                (a, b, e) => a + (b - a) * e);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast mode: each angle turns the short way round.
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return TweenerCore<Vector3>.Create(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
                (a, b, e) => a + new Vector3(Turn(a.x, b.x), Turn(a.y, b.y), Turn(a.z, b.z)) * e);
        }

        static float Turn(float from, float to)
        {
            return ((to - from) % 360f + 540f) % 360f - 180f;
        }

        /// <summary>
        /// This stub also lacks the complete argument of DOTween's DOKill(bool complete = false),
        /// so tweens found here are only stopped, never finished.
        /// </summary>
        public static int DOKill(this Component target)
        {
            List<Tween> found = DOTween.active.FindAll(t => ReferenceEquals(t.target, target));
            foreach (Tween t in found) DOTween.Kill(t);
            return found.Count;
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenerCore<Vector2>.Create(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, e) => a + (b - a) * e);
        }

        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
        {
            return TweenerCore<Color>.Create(target, () => target.color, v => target.color = v, endValue, duration,
                (a, b, e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e));
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenerCore<float>.Create(target, () => target.alpha, v => target.alpha = v, endValue, duration,
                (a, b, e) => a + (b - a) * e);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T> : Tween
    {
        Func<T> getter;
        Action<T> setter;
        Func<T, T, float, T> lerp;
        T startValue, endValue;
        bool fromSet;

        internal static TweenerCore<T> Create(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return DOTween.Register(new TweenerCore<T> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp });
        }

        public TweenerCore<T> From(T fromValue)
        {
            startValue = fromValue;
            fromSet = true;
            setter(fromValue);
            return this;
        }

        internal override void Startup()
        {
            if (!fromSet) startValue = getter();
        }

        // DOTween's default ease, OutQuad.
        internal override void Goto(float time)
        {
            float r = duration > 0f ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            setter(r >= 1f ? endValue : lerp(startValue, endValue, 1f - (1f - r) * (1f - r)));
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
