// Stand-in for DOTween's DG.Tweening.ShortcutExtensions (the tween library is not here): the tween shortcuts the game
// calls on transforms and canvas groups, and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            // This moves linearly, whereas DOTween by default eases such a tween with OutQuad.
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return f => target.localPosition = start + (endValue - start) * f;
            });
        }

        // The path runs from the current local position through each point in straight segments at an even speed.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored here, whereas DOTween bends a
            // CatmullRom path into a smooth curve through the points.
            return new Tweener(target, duration, () =>
            {
                Vector3[] points = new Vector3[path.Length + 1];
                points[0] = target.localPosition;
                path.CopyTo(points, 1);
                float[] lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++)
                {
                    Vector3 d = points[i] - points[i - 1];
                    lengths[i] = lengths[i - 1] + (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
                }
                return f =>
                {
                    float distance = f * lengths[lengths.Length - 1];
                    int i = 1;
                    while (i < points.Length - 1 && lengths[i] < distance)
                    {
                        i++;
                    }
                    float segment = lengths[i] - lengths[i - 1];
                    float t = segment > 0 ? (distance - lengths[i - 1]) / segment : 1f;
                    target.localPosition = points[i - 1] + (points[i] - points[i - 1]) * t;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.alpha;
                return f => target.alpha = start + (endValue - start) * f;
            });
        }

        /// <summary>
        /// Returns nothing here, unlike DOTween, whose DOKill returns the number of tweens it
        /// killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.Kill(target, complete);
        }
    }
}
