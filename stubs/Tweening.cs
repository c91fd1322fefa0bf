// Stand-in for DOTween (DG.Tweening): each tween moves its value from where it starts to its end
// over its duration on the engine's clock; a sequence plays its tweens one after another. A tween
// whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        private AnimationCurve ease;

        internal abstract Object Target { get; }

        public Tween SetEase(AnimationCurve curve)
        {
            ease = curve;
            return this;
        }

        /// <summary>
        /// Without a set curve the motion is linear, unlike DOTween, whose default ease is OutQuad.
        /// </summary>
        internal float Ease(float t) => ease?.Evaluate(t) ?? t;

        /// <summary>Moves the tween on by dt seconds; true once it has ended.</summary>
        internal abstract bool Step(float dt);
    }

    public class Tweener : Tween
    {
        private readonly Object target;
        private readonly float duration;
        private readonly Action begin;
        private readonly Action<float> apply;
        private float elapsed;
        private bool begun;

        internal Tweener(Object target, float duration, Action begin, Action<float> apply)
        {
            (this.target, this.duration, this.begin, this.apply) = (target, duration, begin, apply);
        }

        internal override Object Target => target;

        internal override bool Step(float dt)
        {
            if (!begun)
            {
                begun = true;
                begin();
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(Ease(t));
            return t >= 1;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private int current;

        internal override Object Target => current < tweens.Count ? tweens[current].Target : null;

        public Sequence Append(Tween tween)
        {
            DOTween.active.Remove(tween);
            tweens.Add(tween);
            return this;
        }

        public Sequence Play() => this;

        internal override bool Step(float dt)
        {
            for (; current < tweens.Count; current++, dt = 0)
            {
                if (tweens[current].Target == null || !tweens[current].Step(dt)) return false;
                tweens[current].onComplete?.Invoke();
            }
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        internal static void Update(float dt)
        {
            foreach (var tween in active.ToList())
            {
                if (tween.Target == null)
                {
                    active.Remove(tween);
                }
                else if (tween.Step(dt))
                {
                    active.Remove(tween);
                    Engine.Guard(() => tween.onComplete?.Invoke());
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale, t => target.localScale = from + (endValue - from) * t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.position, t => target.position = from + (endValue - from) * t));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var from = Color.white;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color, t => target.color = new Color(
                from.r + (endValue.r - from.r) * t, from.g + (endValue.g - from.g) * t,
                from.b + (endValue.b - from.b) * t, from.a + (endValue.a - from.a) * t)));
        }
    }
}
