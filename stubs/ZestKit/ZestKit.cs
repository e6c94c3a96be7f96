// Stand-in for the Prime31 ZestKit tween library: tweens and delayed actions that advance with the
// engine's frames. Written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
    /// <summary>
    /// Only nine of ZestKit's ease types exist here; the library has many more, such as the sine
    /// and elastic families.
    /// </summary>
    public enum EaseType { QuintIn, QuintOut, QuartIn, QuartOut, CubicIn, CubicOut, CircIn, CircInOut, BackOut }

    public interface ITweenable
    {
        void start();
        void stop(bool bringToCompletion = false);
        bool isRunning();
        void tick(float deltaTime);
    }

    internal static class TweenManager
    {
        static readonly List<ITweenable> running = new List<ITweenable>();
        static readonly List<ActionTask> tasks = new List<ActionTask>();

        internal static void add(ITweenable tween) { if (!running.Contains(tween)) { running.Add(tween); } }
        internal static void add(ActionTask task) => tasks.Add(task);

        internal static void tick(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                if (tween.isRunning()) { Engine.Catch(() => tween.tick(deltaTime)); }
            }
            running.RemoveAll(t => !t.isRunning());
            foreach (var task in tasks.ToArray()) { task.tick(deltaTime); }
            tasks.RemoveAll(t => !t.isRunning());
        }

        internal static void clear()
        {
            running.Clear();
            tasks.Clear();
        }

        internal static float ease(EaseType? type, float t)
        {
            switch (type)
            {
                case EaseType.QuintIn: return t * t * t * t * t;
                case EaseType.QuintOut: return 1 - (float)Math.Pow(1 - t, 5);
                case EaseType.QuartIn: return t * t * t * t;
                case EaseType.QuartOut: return 1 - (float)Math.Pow(1 - t, 4);
                case EaseType.CubicIn: return t * t * t;
                case EaseType.CubicOut: return 1 - (float)Math.Pow(1 - t, 3);
                case EaseType.CircIn: return 1 - (float)Math.Sqrt(1 - t * t);
                case EaseType.CircInOut:
                    return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case EaseType.BackOut:
                    const float c1 = 1.70158f;
                    return 1 + (c1 + 1) * (float)Math.Pow(t - 1, 3) + c1 * (float)Math.Pow(t - 1, 2);
                default: return t; // no ease type set: linear
            }
        }
    }

    /// <summary>Moves a value from its start (setFrom, or the current value at start) to a target.</summary>
    public abstract class Tween<T, TSelf> : ITweenable where TSelf : Tween<T, TSelf>
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        T fromValue;
        T toValue;
        bool hasFrom;
        float duration;
        float delay;
        float elapsed;
        bool running;
        EaseType? easeType;
        Action<TSelf> completionHandler;

        public object context { get; private set; }

        protected Tween(Func<T> getter, Action<T> setter, T to, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            toValue = to;
            this.duration = duration;
        }

        protected abstract T lerp(T from, T to, float t);

        TSelf self => (TSelf)this;

        public TSelf setFrom(T from) { fromValue = from; hasFrom = true; return self; }
        public TSelf setDelay(float delay) { this.delay = delay; return self; }
        public TSelf setEaseType(EaseType easeType) { this.easeType = easeType; return self; }
        public TSelf setContext(object context) { this.context = context; return self; }
        public TSelf setCompletionHandler(Action<TSelf> completionHandler) { this.completionHandler = completionHandler; return self; }

        // Nothing is pooled here, so every tween already stays valid after it completes.
        public TSelf setRecycleTween(bool shouldRecycleTween) => self;

        public TSelf prepareForReuse(T from, T to, float duration)
        {
            setFrom(from);
            toValue = to;
            this.duration = duration;
            return self;
        }

        public void start()
        {
            if (!hasFrom) { fromValue = getter(); }
            elapsed = 0;
            running = true;
            TweenManager.add(this);
        }

        public void stop(bool bringToCompletion = false)
        {
            if (running && bringToCompletion) { setter(toValue); }
            running = false;
        }

        public bool isRunning() => running;

        public void tick(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) { return; }
            float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            setter(lerp(fromValue, toValue, TweenManager.ease(easeType, t)));
            if (t >= 1)
            {
                running = false;
                completionHandler?.Invoke(self);
            }
        }
    }

    public class FloatTween : Tween<float, FloatTween>
    {
        public FloatTween(Func<float> getter, Action<float> setter, float to, float duration) : base(getter, setter, to, duration) { }
        protected override float lerp(float from, float to, float t) => from + (to - from) * t;
    }

    public abstract class Vector3Tween : Tween<Vector3, TransformVector3Tween>
    {
        protected Vector3Tween(Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration) : base(getter, setter, to, duration) { }
        protected override Vector3 lerp(Vector3 from, Vector3 to, float t) => Vector3.LerpUnclamped(from, to, t);
    }

    public class TransformVector3Tween : Vector3Tween
    {
        public TransformVector3Tween(Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration) : base(getter, setter, to, duration) { }
    }

    public class QuaternionTween : Tween<Quaternion, QuaternionTween>
    {
        public QuaternionTween(Func<Quaternion> getter, Action<Quaternion> setter, Quaternion to, float duration) : base(getter, setter, to, duration) { }
        protected override Quaternion lerp(Quaternion from, Quaternion to, float t) => Quaternion.LerpUnclamped(from, to, t);
    }

    public class ColorTween : Tween<Color, ColorTween>
    {
        public ColorTween(Func<Color> getter, Action<Color> setter, Color to, float duration) : base(getter, setter, to, duration) { }
        protected override Color lerp(Color from, Color to, float t) => Color.LerpUnclamped(from, to, t);
    }

    /// <summary>Runs its tweens one after another, then calls its completion handler.</summary>
    public class TweenChain : ITweenable
    {
        readonly List<ITweenable> tweens = new List<ITweenable>();
        int current;
        bool running;
        Action<TweenChain> completionHandler;

        public TweenChain appendTween(ITweenable tween) { tweens.Add(tween); return this; }
        public TweenChain setCompletionHandler(Action<TweenChain> completionHandler) { this.completionHandler = completionHandler; return this; }

        public void start()
        {
            current = 0;
            running = true;
            tweens[0].start();
            TweenManager.add(this);
        }

        public void stop(bool bringToCompletion = false)
        {
            if (running) { tweens[current].stop(bringToCompletion); }
            running = false;
        }

        public bool isRunning() => running;

        public void tick(float deltaTime)
        {
            if (tweens[current].isRunning()) { return; }
            if (++current < tweens.Count)
            {
                tweens[current].start();
                return;
            }
            running = false;
            completionHandler?.Invoke(this);
        }
    }

    public class ActionTask
    {
        readonly float delay;
        readonly Action<ActionTask> action;
        float elapsed;
        bool running = true;

        public object context { get; }

        ActionTask(float delay, object context, Action<ActionTask> action)
        {
            this.delay = delay;
            this.context = context;
            this.action = action;
        }

        public static ActionTask afterDelay(float delay, object context, Action<ActionTask> action)
        {
            var task = new ActionTask(delay, context, action);
            TweenManager.add(task);
            return task;
        }

        public bool isRunning() => running;
        public void stop() => running = false;

        internal void tick(float deltaTime)
        {
            elapsed += deltaTime;
            if (running && elapsed >= delay - 1e-4f)
            {
                running = false;
                Engine.Catch(() => action(this));
            }
        }
    }

    public static class PropertyTweens
    {
        /// <summary>Tweens a Color property of any object, found by name.</summary>
        public static ColorTween colorPropertyTo(object self, string propertyName, Color from, Color to, float duration)
        {
            var property = self.GetType().GetProperty(propertyName);
            return new ColorTween(() => (Color)property.GetValue(self), v => property.SetValue(self, v), to, duration).setFrom(from);
        }
    }

    public static class ZestKitExtensions
    {
        public static TransformVector3Tween ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f) =>
            new TransformVector3Tween(() => self.position, v => self.position = v, to, duration);

        public static TransformVector3Tween ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f) =>
            new TransformVector3Tween(() => self.localPosition, v => self.localPosition = v, to, duration);

        public static TransformVector3Tween ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f) =>
            new TransformVector3Tween(() => self.localScale, v => self.localScale = v, to, duration);

        public static TransformVector3Tween ZKlocalEulersTo(this Transform self, Vector3 to, float duration = 0.3f) =>
            new TransformVector3Tween(() => self.localEulerAngles, v => self.localEulerAngles = v, to, duration);

        public static QuaternionTween ZKrotationTo(this Transform self, Quaternion to, float duration = 0.3f) =>
            new QuaternionTween(() => self.rotation, v => self.rotation = v, to, duration);

        public static FloatTween ZKalphaTo(this CanvasGroup self, float to, float duration = 0.3f) =>
            new FloatTween(() => self.alpha, v => self.alpha = v, to, duration);

        public static FloatTween ZKalphaTo(this Image self, float to, float duration = 0.3f) =>
            new FloatTween(() => self.color.a, v => { var c = self.color; c.a = v; self.color = c; }, to, duration);

        public static FloatTween ZKfieldOfViewTo(this Camera self, float to, float duration = 0.3f) =>
            new FloatTween(() => self.fieldOfView, v => self.fieldOfView = v, to, duration);

        public static ColorTween ZKcolorTo(this Material self, Color to, float duration = 0.3f, string propertyName = "_Color") =>
            new ColorTween(() => self.GetColor(propertyName), v => self.SetColor(propertyName, v), to, duration);
    }
}
