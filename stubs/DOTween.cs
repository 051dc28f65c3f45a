// Stand-in for the DOTween tween library: tweens advance each frame by scaled delta time and write
// their target's value; every ease is linear, since nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, InBack, OutBack, OutCubic }

    public enum LoopType { Restart }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool begun, killed;

        internal abstract float Duration { get; }

        /// <summary>
        /// Sets the values for this time within one loop, the delay left out; previous is the time
        /// of the last call, negative before the loop began.
        /// </summary>
        internal abstract void Goto(float time, float previous);

        internal abstract void SetEndValues();

        /// <summary>
        /// With complete, the end values are set first; no callback runs.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (killed)
                return;
            // Unlike DOTween, where Kill with complete runs the tween to its end and fires
            // OnComplete, this stub only writes the end values. A sequence's AppendCallback
            // callbacks are skipped as well.
            if (complete)
                SetEndValues();
            killed = true;
            DOTween.tweens.Remove(this);
        }

        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && !o)
            {
                Kill();
                return;
            }
            float previous = begun ? elapsed - delay : -1f;
            elapsed += dt;
            float time = elapsed - delay;
            if (time < 0f)
                return;
            begun = true;
            float d = Duration;
            if (d <= 0f || (loops > 0 && time >= d * loops))
            {
                Goto(d, previous - Math.Max(loops - 1, 0) * d);
                if (killed)
                    return;
                Kill();
                if (onComplete != null)
                    onComplete();
                return;
            }
            int loop = (int)(time / d);
            int previousLoop = previous < 0f ? 0 : (int)(previous / d);
            if (loop > previousLoop)
            {
                Goto(d, previous - previousLoop * d);
                previous = -1f;
            }
            else
                previous -= loop * d;
            Goto(time - loop * d, previous);
        }
    }

    public sealed class Tweener<T> : Tween
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly bool returnToStart;
        readonly float duration;
        T endValue;
        T startValue;
        bool started;

        /// <summary>
        /// With returnToStart, the tween ends on the value it started from (a shake).
        /// </summary>
        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, bool returnToStart = false)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.returnToStart = returnToStart;
        }

        internal override float Duration { get { return duration; } }

        internal override void Goto(float time, float previous)
        {
            if (!started)
            {
                started = true;
                startValue = getter();
                if (returnToStart)
                    endValue = startValue;
            }
            float p = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            setter(p >= 1f ? endValue : lerp(startValue, endValue, p));
        }

        internal override void SetEndValues()
        {
            Goto(duration, duration);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float duration;

        internal override float Duration { get { return duration; } }

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add((duration, t, null));
            duration += t.delay + t.Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, null, callback));
            return this;
        }

        internal override void Goto(float time, float previous)
        {
            foreach (var item in items.ToArray())
            {
                if (killed)
                    return;
                if (item.tween != null)
                {
                    float local = time - item.start - item.tween.delay;
                    if (local >= 0f)
                        item.tween.Goto(Math.Min(local, item.tween.Duration), previous - item.start - item.tween.delay);
                }
                else if (previous < item.start && item.start <= time)
                    item.callback();
            }
        }

        internal override void SetEndValues()
        {
            foreach (var item in items)
            {
                if (item.tween != null)
                    item.tween.SetEndValues();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener<float>(getter, setter, endValue, duration, Mathf.Lerp));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all)
                t.Kill(complete);
            return all.Length;
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.target == target)
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Called by the frame loop with the scaled delta time.
        /// </summary>
        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed)
                    t.Advance(deltaTime);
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

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // The ease is ignored, so every tween runs linear in this stub. DOTween instead shapes
            // progress by the chosen curve and defaults to an out-quad ease.
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener<TValue> On<TValue>(object target, DOGetter<TValue> getter, DOSetter<TValue> setter, TValue end, float duration, Func<TValue, TValue, float, TValue> lerp)
        {
            var t = DOTween.Add(new Tweener<TValue>(getter, setter, end, duration, lerp));
            t.target = target;
            return t;
        }

        static Tweener<float> Axis(Transform t, int axis, bool local, float end, float duration)
        {
            return On(t, () => Get(local ? t.localPosition : t.position, axis), x =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                if (axis == 0) p.x = x; else p.y = x;
                if (local) t.localPosition = p; else t.position = p;
            }, end, duration, Mathf.Lerp);
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : v.y; }

        static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Tweener<Vector3> DOMove(this Transform t, Vector3 end, float duration)
        {
            return On(t, () => t.position, v => t.position = v, end, duration, Vector3.Lerp);
        }

        public static Tweener<float> DOMoveX(this Transform t, float end, float duration) { return Axis(t, 0, false, end, duration); }
        public static Tweener<float> DOMoveY(this Transform t, float end, float duration) { return Axis(t, 1, false, end, duration); }
        public static Tweener<float> DOLocalMoveY(this Transform t, float end, float duration) { return Axis(t, 1, true, end, duration); }

        public static Tweener<Vector3> DOScale(this Transform t, Vector3 end, float duration)
        {
            return On(t, () => t.localScale, v => t.localScale = v, end, duration, Vector3.Lerp);
        }

        public static Tweener<Vector3> DOScale(this Transform t, float end, float duration)
        {
            return t.DOScale(new Vector3(end, end, end), duration);
        }

        public static Tweener<float> DOScaleX(this Transform t, float end, float duration)
        {
            return On(t, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), end, duration, Mathf.Lerp);
        }

        public static Tweener<float> DOAnchorPosY(this RectTransform t, float end, float duration)
        {
            return On(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration, Mathf.Lerp);
        }

        public static Tweener<float> DOFade(this Graphic g, float end, float duration)
        {
            return On(g, () => g.color.a, a => g.color = Alpha(g.color, a), end, duration, Mathf.Lerp);
        }

        public static Tweener<float> DOFade(this SpriteRenderer r, float end, float duration)
        {
            return On(r, () => r.color.a, a => r.color = Alpha(r.color, a), end, duration, Mathf.Lerp);
        }

        public static Tweener<float> DOFade(this CanvasGroup g, float end, float duration)
        {
            return On(g, () => g.alpha, a => g.alpha = a, end, duration, Mathf.Lerp);
        }

        public static Tweener<Color> DOColor(this SpriteRenderer r, Color end, float duration)
        {
            return On(r, () => r.color, c => r.color = c, end, duration, Color.Lerp);
        }

        /// <summary>
        /// Random offsets that shrink over the duration; it ends where it started.
        /// </summary>
        public static Tweener<Vector3> DOShakePosition(this Camera camera, float duration, float strength, int vibrato, float randomness)
        {
            Transform t = camera.transform;
            // Vibrato and randomness are ignored: every frame takes a fresh uniform offset in x
            // and y, scaled by strength and fading linearly. In DOTween, vibrato sets how many
            // shakes occur and randomness bounds their angle.
            var shake = DOTween.Add(new Tweener<Vector3>(() => t.position, v => t.position = v, Vector3.zero, duration,
                (start, end, p) => start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1f - p)), true));
            shake.target = camera;
            return shake;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
