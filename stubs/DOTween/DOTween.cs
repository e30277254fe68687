// Stand-in for the DOTween tweening library (DG.Tweening): tweens advance with the host's frame
// loop, take their start value when they start (after their delay), ease, loop, sequence and die
// with their target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InQuart,
        OutQuart,
        InOutQuart,
        InBack,
        OutBack,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum ScrambleMode
    {
        None
    }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object m_target;
        internal float m_delay;
        internal float m_duration;
        internal Ease m_ease = Ease.OutQuad;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal TweenCallback m_onComplete;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_killed;
        float m_waited;
        float m_elapsed;

        public bool IsActive()
        {
            return !m_killed && !m_complete;
        }

        /// <summary>
        /// With infinite loops (-1) this returns one cycle's length, while DOTween gives infinity
        /// when includeLoops is true.
        /// </summary>
        public float Duration(bool includeLoops = true)
        {
            return includeLoops && m_loops > 1 ? m_duration * m_loops : m_duration;
        }

        internal abstract void Begin();

        internal abstract void Apply(float position);

        /// <summary>Moves the tween on by dt seconds; false once it is over.</summary>
        internal bool Advance(float dt)
        {
            if (m_killed || m_complete)
                return false;
            if (m_target is UnityEngine.Object o && o == null)
            {
                m_killed = true;
                return false;
            }
            if (!m_started)
            {
                m_waited += dt;
                if (m_waited < m_delay - 1e-6f)
                    return true;
                dt = m_waited - m_delay;
                m_started = true;
                Begin();
            }
            m_elapsed += dt;
            if (m_loops >= 0 && m_elapsed >= m_duration * m_loops - 1e-6f)
            {
                Apply(m_loopType == LoopType.Yoyo && m_loops % 2 == 0 ? 0 : m_duration);
                Complete();
                return false;
            }
            if (m_duration <= 0)
                return true;
            int loop = (int)(m_elapsed / m_duration);
            float local = m_elapsed - loop * m_duration;
            Apply(m_loopType == LoopType.Yoyo && loop % 2 == 1 ? m_duration - local : local);
            return true;
        }

        internal void Complete()
        {
            m_complete = true;
            try
            {
                m_onComplete?.Invoke();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        internal static float Eased(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (float)Math.Pow(1 - t, 4);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack: return t < 0.5f ? Eased(Ease.InBack, 2 * t) / 2 : 0.5f + Eased(Ease.OutBack, 2 * t - 1) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    /// <summary>A tween of one value from where it is when the tween starts to an end value.</summary>
    public class Tweener : Tween
    {
        readonly Action m_begin;
        readonly Action<float> m_set;

        internal Tweener(object target, float duration, Action begin, Action<float> set)
        {
            m_target = target;
            m_duration = duration;
            m_begin = begin;
            m_set = set;
        }

        internal override void Begin()
        {
            m_begin();
        }

        internal override void Apply(float position)
        {
            m_set(m_duration <= 0 ? 1 : Eased(m_ease, Mathf.Clamp01(position / m_duration)));
        }
    }

    /// <summary>Tweens and callbacks played one after another.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> m_items = new List<(float, Tween, TweenCallback)>();
        float m_position = -1;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            DOTween.s_tweens.Remove(t);
            m_items.Add((m_duration + t.m_delay, t, null));
            m_duration += t.m_delay + t.Duration();
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_items.Add((m_duration, null, callback));
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float position)
        {
            if (position < m_position)
            {
                // A restart rewinds every tween already played to where it started.
                for (int i = m_items.Count - 1; i >= 0; i--)
                    if (m_items[i].tween != null && m_items[i].tween.m_started)
                        m_items[i].tween.Apply(0);
                m_position = -1;
            }
            foreach (var item in m_items)
            {
                if (item.callback != null)
                {
                    if (item.at > m_position && item.at <= position)
                        item.callback();
                    continue;
                }
                Tween t = item.tween;
                float d = t.Duration();
                if (position < item.at || (item.at + d < m_position && m_position >= 0))
                    continue;
                if (!t.m_started)
                {
                    t.m_started = true;
                    t.Begin();
                }
                float local = Math.Min(position - item.at, d);
                float single = d <= 0 ? 0 : local % t.m_duration;
                int loop = t.m_duration <= 0 ? 0 : (int)(local / t.m_duration);
                if (local >= d)
                {
                    single = t.m_loopType == LoopType.Yoyo && t.m_loops % 2 == 0 ? 0 : t.m_duration;
                }
                else if (t.m_loopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    single = t.m_duration - single;
                }
                t.Apply(single);
                if (local >= d && (m_position < item.at + d))
                    t.m_onComplete?.Invoke();
            }
            m_position = position;
        }
    }

    /// <summary>Waits in a coroutine until the tween completes or is killed.</summary>
    public sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween m_tween;

        internal TweenWait(Tween tween)
        {
            m_tween = tween;
        }

        public override bool keepWaiting => m_tween.IsActive();
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            s_tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                bool alive;
                try
                {
                    alive = t.Advance(dt);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    alive = false;
                }
                if (!alive)
                    s_tweens.Remove(t);
            }
        }

        internal static void Clear()
        {
            s_tweens.Clear();
        }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Add(new Tweener(target, duration, () => start = getter(), t => setter(lerp(start, end, t))));
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Kills every tween whose target is the object; true when any was.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_tweens.Where(t => ReferenceEquals(t.m_target, target)).ToList())
            {
                t.Kill(complete);
                count++;
            }
            return count;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.IsActive())
                return;
            if (complete)
            {
                if (!t.m_started)
                {
                    t.m_started = true;
                    t.Begin();
                }
                t.Apply(t.m_duration);
                t.Complete();
            }
            t.m_killed = true;
            DOTween.s_tweens.Remove(t);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.m_loops = loops;
            t.m_loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onComplete = action;
            return t;
        }

        /// <summary>
        /// Returns the tween unchanged, since tweens here run from creation and cannot be paused,
        /// whereas DOTween's Play resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }
    }

    /// <summary>The DO* shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
        static Vector2 V2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
        static float F(float a, float b, float t) => a + (b - a) * t;

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        public static Tweener DOMove(this Transform t, Vector3 end, float duration)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, end, duration, V3);
        }

        public static Tweener DOMoveX(this Transform t, float end, float duration)
        {
            return DOTween.To(t, () => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), end, duration, F);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
        {
            return DOTween.To(t, () => t.localPosition, v => t.localPosition = v, end, duration, V3);
        }

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration)
        {
            return DOTween.To(t, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), end, duration, F);
        }

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
        {
            return DOTween.To(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, duration, F);
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration, V3);
        }

        public static Tweener DOScale(this Transform t, float end, float duration)
        {
            return t.DOScale(new Vector3(end, end, end), duration);
        }

        /// <summary>Fast takes the shortest way round; FastBeyond360 turns the whole difference.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = Vector3.zero, target = end;
            return DOTween.Add(new Tweener(t, duration, () =>
            {
                start = t.localEulerAngles;
                if (mode == RotateMode.Fast)
                    target = start + new Vector3(Shortest(end.x - start.x), Shortest(end.y - start.y), Shortest(end.z - start.z));
            }, v => t.localEulerAngles = V3(start, target, v)));
        }

        static float Shortest(float d)
        {
            d %= 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration)
        {
            return DOTween.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration, V2);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration)
        {
            return DOTween.To(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, duration, F);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration)
        {
            return DOTween.To(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, duration, F);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration)
        {
            return DOTween.To(t, () => t.sizeDelta, v => t.sizeDelta = v, end, duration, V2);
        }

        public static Tweener DOFade(this Graphic g, float end, float duration)
        {
            return DOTween.To(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), end, duration, F);
        }

        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
        {
            return DOTween.To(g, () => g.alpha, v => g.alpha = v, end, duration, F);
        }

        /// <summary>Types the text out over the duration.</summary>
        public static Tweener DOText(this Text text, string end, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored, so the text is cut from
            // the start of end with any rich-text tags counted as plain characters, unlike
            // DOTween, which skips tags when richTextEnabled is true.
            return DOTween.Add(new Tweener(text, duration, () => { }, v => text.text = end.Substring(0, (int)Math.Round(end.Length * v))) { m_ease = Ease.Linear });
        }

        /// <summary>
        /// snapping is ignored here and in DOVerticalNormalizedPos, while DOTween rounds the
        /// tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false)
        {
            return DOTween.To(s, () => s.horizontalNormalizedPosition, v => s.horizontalNormalizedPosition = v, end, duration, F);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false)
        {
            return DOTween.To(s, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, end, duration, F);
        }
    }
}
