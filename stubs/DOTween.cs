// Stand-in for DOTween and DOTween Pro (DG.Tweening): a small working tween engine. Tweens advance
// with the stand-in's frames and set real values with their ease. Not Demigiant's code.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public UnityEvent onComplete = new UnityEvent();
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset = 0,
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InQuart = 11,
        OutQuart = 12,
        InOutQuart = 13
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    public enum RotateMode
    {
        Fast = 0
    }

    public enum ScrambleMode
    {
        None = 0
    }

    public abstract class Tween
    {
        internal float Delay;
        internal float DurationValue;
        internal int Loops = 1;
        internal LoopType LoopKind;
        internal Ease EaseKind = Ease.OutQuad;
        internal bool Relative;
        internal bool Independent;
        internal bool SpeedBased;
        internal bool AutoKill = true;
        internal object Target;
        internal object Id;
        internal TweenCallback OnCompleteCallback;
        internal TweenCallback OnKillCallback;
        internal TweenCallback OnUpdateCallback;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool Completed;
        internal bool Started;
        internal float Elapsed;
        internal Sequence Parent;

        internal float FullDuration => Loops < 0 ? float.PositiveInfinity : Delay + DurationValue * Loops;

        /// <summary>Captures the start values, the first time the tween reaches its start.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Sets the animated value at eased position t (0 to 1) of the current loop.</summary>
        internal abstract void Apply(float position);

        internal void Goto(float elapsed)
        {
            Elapsed = elapsed;
            if (elapsed < Delay)
            {
                return;
            }

            if (!Started)
            {
                Started = true;
                Startup();
            }

            float t = elapsed - Delay;
            float position;
            int loop;
            if (DurationValue <= 0 || Loops >= 0 && t >= DurationValue * Loops)
            {
                loop = Math.Max(Loops, 1) - 1;
                position = DurationValue;
                Completed = true;
            }
            else
            {
                loop = (int)(t / DurationValue);
                position = t - loop * DurationValue;
            }

            if (LoopKind == LoopType.Yoyo && loop % 2 == 1)
            {
                position = DurationValue - position;
            }

            Apply(DurationValue <= 0 ? 1 : position / DurationValue);
            OnUpdateCallback?.Invoke();
        }

        internal virtual void Rewind()
        {
            Elapsed = 0;
            Completed = false;
            if (Started)
            {
                Apply(0);
            }
        }

        internal void Kill(bool complete)
        {
            if (!Active)
            {
                return;
            }

            if (complete && !Completed)
            {
                Goto(FullDuration == float.PositiveInfinity ? Delay + DurationValue : FullDuration);
                Call(OnCompleteCallback);
            }

            Active = false;
            Engine.Remove(this);
            (this as Sequence)?.KillChildren();
            Call(OnKillCallback);
        }

        internal static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutQuart:
                    return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart:
                    return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>The tween runner: advances every playing tween each frame.</summary>
        internal static class Engine
        {
            private static readonly List<Tween> Tweens = new List<Tween>();

            static Engine()
            {
                UnityEngine.Engine.AfterUpdate += Update;
                UnityEngine.Engine.ResetHooks += () => Tweens.Clear();
            }

            public static IEnumerable<Tween> All => Tweens.ToArray();

            public static void Add(Tween t) => Tweens.Add(t);

            public static void Remove(Tween t) => Tweens.Remove(t);

            private static void Update()
            {
                foreach (Tween t in Tweens.ToArray())
                {
                    if (!t.Active || !t.Playing || t.Completed)
                    {
                        continue;
                    }

                    if (t.Target is UnityEngine.Object o && o == null)
                    {
                        t.Kill(false);
                        continue;
                    }

                    t.Goto(t.Elapsed + (t.Independent ? Time.unscaledDeltaTime : Time.deltaTime));
                    if (t.Completed)
                    {
                        Call(t.OnCompleteCallback);
                        if (t.AutoKill)
                        {
                            t.Kill(false);
                        }
                    }
                }
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void MakeFrom(bool isRelative);
    }

    /// <summary>A tween of one value between its start and its end.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private readonly Func<T, T, float> _distance;
        private T _start;
        private T _end;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, object target,
            Func<T, T, float, T> lerp, Func<T, T, T> add = null, Func<T, T, float> distance = null)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            DurationValue = duration;
            Target = target;
            _lerp = lerp;
            _add = add;
            _distance = distance;
            Engine.Add(this);
        }

        internal override void MakeFrom(bool isRelative)
        {
            T current = _getter();
            T from = isRelative && _add != null ? _add(current, _end) : _end;
            _end = current;
            _start = from;
            Started = true;
            _setter(from);
        }

        internal override void Startup()
        {
            _start = _getter();
            if (Relative && _add != null)
            {
                _end = _add(_start, _end);
            }

            if (SpeedBased && _distance != null)
            {
                DurationValue = DurationValue > 0 ? _distance(_start, _end) / DurationValue : 0;
            }
        }

        internal override void Apply(float position) => _setter(_lerp(_start, _end, Evaluate(EaseKind, position)));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        private readonly List<(float time, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _lastInsert;
        private float _position = -1;

        internal static bool Silent;

        internal Sequence() => Engine.Add(this);

        internal void Insert(float at, Tween t)
        {
            Engine.Remove(t);
            t.Parent = this;
            t.Playing = true;
            _items.Add((at, t));
            _lastInsert = at;
            DurationValue = Math.Max(DurationValue, at + t.FullDuration);
        }

        internal void Callback(float at, TweenCallback callback) => _callbacks.Add((at, callback));

        internal float LastInsert => _lastInsert;

        internal override void Apply(float position)
        {
            float p = position * DurationValue;
            foreach ((float start, Tween t) in _items.ToArray())
            {
                if (p >= start && t.Active)
                {
                    bool wasComplete = t.Completed;
                    t.Goto(Math.Min(p - start, t.FullDuration));
                    if (t.Completed && !wasComplete && !Silent)
                    {
                        Call(t.OnCompleteCallback);
                    }
                }
            }

            foreach ((float time, TweenCallback callback) in _callbacks.ToArray())
            {
                if (_position < time && p >= time && !Silent)
                {
                    Call(callback);
                }
            }

            _position = p;
        }

        internal override void Rewind()
        {
            foreach ((float _, Tween t) in _items.AsEnumerable().Reverse())
            {
                t.Rewind();
            }

            _position = -1;
            Elapsed = 0;
            Completed = false;
        }

        internal void KillChildren()
        {
            foreach ((float _, Tween t) in _items)
            {
                t.Active = false;
            }
        }
    }

    public class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new ValueTweener<int>(getter, setter, endValue, duration, null, (a, b, t) => (int)Math.Round(a + (b - a) * t),
                (a, b) => a + b, (a, b) => Math.Abs(b - a));

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            ShortcutExtensions.Float(getter, setter, endValue, duration, null);

        public static int Kill(object targetOrId, bool complete = false)
        {
            Tween[] found = Tween.Engine.All.Where(t => Equals(t.Target, targetOrId) || Equals(t.Id, targetOrId)).ToArray();
            foreach (Tween t in found)
            {
                t.Kill(complete);
            }

            return found.Length;
        }

        /// <summary>
        /// The destroy argument is ignored in this stub. In DOTween, true also destroys DOTween's
        /// own GameObject.
        /// </summary>
        public static int Clear(bool destroy = false)
        {
            Tween[] all = Tween.Engine.All.ToArray();
            foreach (Tween t in all)
            {
                t.OnCompleteCallback = null;
                t.OnKillCallback = null;
                t.Kill(false);
            }

            return all.Length;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.DurationValue, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.LastInsert, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Insert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.DurationValue += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Callback(s.DurationValue, callback);
            return s;
        }

        public static T From<T>(this T t) where T : Tweener => t.From(false);

        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            t.MakeFrom(isRelative);
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnKillCallback = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnUpdateCallback = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseKind = ease;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.Id = objectId;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            t.LoopKind = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween => t.SetRelative(true);

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            t.Relative = isRelative;
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.SpeedBased = true;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.Target = target;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.Independent = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static float Duration(this Tween t, bool includeLoops = true) =>
            includeLoops ? (t.Loops < 0 ? float.PositiveInfinity : t.DurationValue * t.Loops) : t.DurationValue;

        public static void Kill(this Tween t, bool complete = false) => t.Kill(complete);

        /// <summary>
        /// In this stub the parameterless Complete passes true, so a sequence's inner callbacks
        /// fire on the way to its end. In DOTween, withCallbacks defaults to false.
        /// </summary>
        public static void Complete(this Tween t) => t.Complete(true);

        /// <summary>Without callbacks, a sequence's inner tweens and callbacks fire none on the way to its end.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!t.Active || t.Completed)
            {
                return;
            }

            Sequence.Silent = !withCallbacks;
            t.Goto(t.FullDuration == float.PositiveInfinity ? t.Delay + t.DurationValue : t.FullDuration);
            Sequence.Silent = false;
            Tween.Call(t.OnCompleteCallback);
            if (t.AutoKill)
            {
                t.Kill(false);
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.Playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.Playing = true;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (!t.Active)
            {
                return;
            }

            if (changeDelayTo >= 0)
            {
                t.Delay = changeDelayTo;
            }

            t.Rewind();
            t.Elapsed = includeDelay ? 0 : t.Delay;
            t.Playing = true;
        }

        public static bool IsActive(this Tween t) => t != null && t.Active;

        public static bool IsPlaying(this Tween t) => t.Active && t.Playing && !t.Completed;

        public static YieldInstruction WaitForCompletion(this Tween t) => new WaitCondition(() => !t.Active || t.Completed);
    }

    public static class ShortcutExtensions
    {
        internal static Tweener Float(DOGetter<float> getter, DOSetter<float> setter, float end, float duration, object target) =>
            new ValueTweener<float>(getter, setter, end, duration, target, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => Math.Abs(b - a));

        internal static Tweener Vector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, object target) =>
            new ValueTweener<Vector3>(getter, setter, end, duration, target, UnityEngine.Vector3.LerpUnclamped, (a, b) => a + b,
                UnityEngine.Vector3.Distance);

        internal static Tweener Vector2(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 end, float duration, object target) =>
            new ValueTweener<Vector2>(getter, setter, end, duration, target, (a, b, t) => a + (b - a) * t, (a, b) => a + b,
                UnityEngine.Vector2.Distance);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// The snapping argument is ignored here, as it is by every shortcut in this stub that
        /// takes it. In DOTween, true rounds the animated values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector3(() => target.position, v => target.position = v, endValue, duration, target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector3(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(() => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(() => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, target);

        /// <summary>
        /// The rotate mode is ignored, and each Euler angle is interpolated on its own, so going
        /// from 350 to 10 degrees turns through 180. DOTween's Fast mode takes the shortest way,
        /// which is 20 degrees here.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Vector3(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector3(() => target.localScale, v => target.localScale = v, endValue, duration, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Float(() => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, target);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Float(() => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, target);

        /// <summary>Moves to the end point in numJumps arcs of jumpPower height.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Sequence s = DOTween.Sequence();
            Vector3 start = default;
            var move = new ValueTweener<float>(() => 0f, t =>
            {
                float arc = t * numJumps % 1f;
                Vector3 end = s.Relative ? start + endValue : endValue;
                target.localPosition = UnityEngine.Vector3.LerpUnclamped(start, end, t) + new Vector3(0, jumpPower * 4 * arc * (1 - arc), 0);
            }, 1f, duration, target, (a, b, t) => t);
            move.EaseKind = Ease.Linear;
            s.Append(move);
            s.SetTarget(target);
            start = target.localPosition;
            return s;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Vector2(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Vector2(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, target);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            new ValueTweener<Color>(() => target.color, v => target.color = v, endValue, duration, target, Color.Lerp);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ShortcutExtensions.Float(() => target.alpha, v => target.alpha = v, endValue, duration, target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            ShortcutExtensions.Float(() => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v),
                endValue, duration, target);

        public static Tweener DOFade(this Image target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            ShortcutExtensions.Float(() => target.volume, v => target.volume = v, endValue, duration, target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);

        public static Tweener DOMaxVisibleCharacters(this TMP_Text target, int endValue, float duration) =>
            new ValueTweener<int>(() => target.maxVisibleCharacters, v => target.maxVisibleCharacters = v, endValue, duration, target,
                (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b, (a, b) => Math.Abs(b - a));

        /// <summary>Types the new text over the old one, letter by letter.</summary>
        public static Tweener DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // The richTextEnabled and scramble arguments are ignored, so letters are counted over
            // the raw string and a rich text tag can appear half typed. DOTween with rich text
            // enabled treats tags as rich text rather than as letters to type.
            string start = null;
            return new ValueTweener<float>(() =>
            {
                start = target.text ?? "";
                return 0f;
            }, t =>
            {
                int shown = (int)Math.Round(endValue.Length * t);
                target.text = endValue.Substring(0, shown) + (start.Length > shown ? start.Substring(shown) : "");
            }, 1f, duration, target, (a, b, t) => t, null, (a, b) => endValue.Length);
        }
    }

    /// <summary>DOTween Pro's animation component: DOPlay runs its tween of `duration` seconds, then onComplete.</summary>
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public float duration = 1;
        public float delay;
        public Tween tween;

        public void DOPlay()
        {
            if (tween != null && tween.Active)
            {
                tween.Play();
                return;
            }

            // DOPlay here builds a tween that only counts from 0 to 1 over the delay and duration,
            // moving nothing, and then invokes onComplete. In DOTween Pro, the component animates
            // its chosen target with the tween it was set up with.
            float progress = 0;
            tween = DOTween.To(() => progress, v => progress = v, 1, duration).SetDelay(delay).SetTarget(this)
                .OnComplete(() => onComplete.Invoke());
        }
    }
}
