// Stand-in for DOTween (DG.Tweening): sequences of linear tweens on Transform and SpriteRenderer, with
// callbacks and intervals, played each frame by a hidden component kept across scenes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear, InQuad
    }

    public enum RotateMode
    {
        Fast, LocalAxisAdd
    }

    /// <summary>
    /// Waits in its sequence; when reached it takes its start value and gives the setter of its progress
    /// from 0 to 1.
    /// </summary>
    public class Tweener
    {
        internal readonly float duration;
        internal readonly Func<Action<float>> begin;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }
    }

    public class Sequence
    {
        class Step
        {
            public float at, duration;
            public Tweener tween;
            public Action<float> progress;
            public Action callback;
            public bool done;
        }

        readonly List<Step> steps = new List<Step>();
        float length, elapsed, lastAppend;
        Ease ease = Ease.Linear;

        public Sequence Append(Tweener tween)
        {
            lastAppend = length;
            return Join(tween);
        }

        /// <summary>
        /// Runs beside the last appended tween.
        /// </summary>
        public Sequence Join(Tweener tween)
        {
            steps.Add(new Step { at = lastAppend, duration = tween.duration, tween = tween });
            length = Math.Max(length, lastAppend + tween.duration);
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            steps.Add(new Step { at = length, callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            length += interval;
            return this;
        }

        /// <summary>
        /// Shapes the whole timeline, not each tween.
        /// </summary>
        public Sequence SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public void Kill() => DOTween.playing.Remove(this);

        /// <summary>
        /// Moves the timeline on, in order: each tween reached takes its start value, each callback passed
        /// runs once. False once the end is reached.
        /// </summary>
        internal bool Advance(float seconds)
        {
            elapsed = Math.Min(elapsed + seconds, length);
            float ratio = length > 0 ? elapsed / length : 1;
            float time = (ease == Ease.InQuad ? ratio * ratio : ratio) * length;
            foreach (var step in steps)
            {
                if (step.done || time < step.at)
                {
                    continue;
                }
                if (step.callback != null)
                {
                    step.done = true;
                    step.callback();
                    continue;
                }
                step.progress ??= step.tween.begin();
                float progress = step.duration > 0 ? Math.Min((time - step.at) / step.duration, 1) : 1;
                step.progress(progress);
                step.done = progress >= 1;
            }
            return elapsed < length;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Sequence> playing = new List<Sequence>();
        static Player player;

        public static Sequence Sequence()
        {
            if (player == null)
            {
                player = new GameObject("[DOTween]").AddComponent<Player>();
                UnityEngine.Object.DontDestroyOnLoad(player);
            }
            var sequence = new Sequence();
            playing.Add(sequence);
            return sequence;
        }

        public static void KillAll(bool complete)
        {
            if (complete)
            {
                CompleteAll();
            }
            playing.Clear();
        }

        /// <summary>
        /// Runs every sequence to its end, values and callbacks, and drops it.
        /// </summary>
        public static void CompleteAll()
        {
            foreach (var sequence in playing.ToArray())
            {
                sequence.Advance(float.MaxValue);
                playing.Remove(sequence);
            }
        }

        class Player : MonoBehaviour
        {
            void Update()
            {
                foreach (var sequence in playing.ToArray())
                {
                    if (!sequence.Advance(Time.deltaTime))
                    {
                        playing.Remove(sequence);
                    }
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(() => target.localScale, v => target.localScale = v, endValue, duration);
        }

        /// <summary>
        /// Fast turns to the end angles the shorter way; LocalAxisAdd turns by them from where it starts.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(duration, () =>
            {
                var start = target.rotation.eulerAngles;
                var turn = mode == RotateMode.LocalAxisAdd ? endValue : new Vector3(Shorter(endValue.x - start.x), Shorter(endValue.y - start.y), Shorter(endValue.z - start.z));
                return p =>
                {
                    var angles = start + turn * p;
                    target.rotation = Quaternion.Euler(angles.x, angles.y, angles.z);
                };
            });
        }

        /// <summary>
        /// With no parenting here, local angles are the world ones.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) => target.DORotate(endValue, duration, mode);

        static Tweener To(Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var start = get();
                return p => set(start + (endValue - start) * p);
            });
        }

        static float Shorter(float degrees) => degrees - 360 * MathF.Round(degrees / 360);

        public static Tweener DOSize(this SpriteRenderer target, Vector2 endValue, float duration)
        {
            return To(() => target.size, v => target.size = v, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var start = target.color;
                return p => target.color = Color.Lerp(start, endValue, p);
            });
        }
    }
}
