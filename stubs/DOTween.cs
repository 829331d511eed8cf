// Stand-in for DOTween: moving a transform over scaled time, with a callback on arrival.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal static readonly List<Tweener> running = new List<Tweener>();
        Transform target;
        Vector3 from, to;
        float duration, elapsed;
        TweenCallback onComplete;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            this.target = target;
            this.from = target.position;
            this.to = to;
            this.duration = duration;
            running.Add(this);
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>A tween whose target is destroyed never runs again.</summary>
        internal static void StepAll(float deltaTime)
        {
            foreach (Tweener t in running.ToList())
            {
                if (t.target == null)
                {
                    running.Remove(t);
                    continue;
                }
                t.elapsed += deltaTime;
                float k = t.duration <= 0 ? 1 : System.Math.Min(t.elapsed / t.duration, 1);
                t.target.position = t.from + (t.to - t.from) * k;
                if (k >= 1)
                {
                    running.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) => new Tweener(target, endValue, duration);
    }
}
