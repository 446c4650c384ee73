// Stand-in for DOTween's DG.Tweening.DOTween (the tween library is not here): keeps the live tweens and advances them
// every frame from one hidden DontDestroyOnLoad object; a tween whose target was destroyed is dropped.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Returns nothing here, unlike DOTween, whose Kill returns the number of tweens it killed.
        /// </summary>
        public static void Kill(object target, bool complete = false)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed && tween.target != null && tween.target == target)
                {
                    if (complete)
                    {
                        tween.GotoElapsed(tween.duration);
                    }
                    tween.killed = true;
                }
            }
            tweens.RemoveAll(tween => tween.killed);
        }

        internal static void Add(Tween tween)
        {
            if (driver == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static void Update(float delta)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    tween.killed = true;
                }
                else
                {
                    tween.Advance(delta);
                }
            }
            tweens.RemoveAll(tween => tween.killed);
        }
    }
}
