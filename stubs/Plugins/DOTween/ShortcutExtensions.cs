// Stand-in for DOTween's ShortcutExtensions: transform tweens moved every frame by the TweenRunner, landing on the end value (snapping is ignored).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random shakeRandom = new System.Random();

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Start(target, duration,
                () => from = target.localPosition,
                t => target.localPosition = Lerp(from, endValue, t),
                () => target.localPosition = endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Start(target, duration,
                () => from = target.position.y,
                t => SetY(target, from + (endValue - from) * t),
                () => SetY(target, endValue));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Start(target, duration,
                () => from = target.localScale,
                t => target.localScale = Lerp(from, endValue, t),
                () => target.localScale = endValue);
        }

        // Random offsets around the scale at start, fading out if asked, ending on that scale.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 from = Vector3.zero;
            // Vibrato and randomness are ignored here, unlike DOTween; each frame draws fresh
            // offsets per axis within plus or minus strength, scaled by 1 - t when fading out.
            Tweener tw = Start(target, duration,
                () => from = target.localScale,
                t => target.localScale = from + new Vector3(Shake(strength), Shake(strength), Shake(strength)) * (fadeOut ? 1f - t : 1f),
                () => target.localScale = from);
            tw.job.ease = EaseCurves.Linear;
            return tw;
        }

        // Kills the tweens running on the target, where they stand.
        public static int DOKill(this Component target)
        {
            return TweenRunner.Kill(job => job.target == (object)target);
        }

        static Tweener Start(Transform target, float duration, System.Action begin, System.Action<float> apply, System.Action end)
        {
            Tweener tw = new Tweener();
            tw.job.target = target;
            tw.job.duration = duration;
            tw.job.begin = begin;
            tw.job.apply = apply;
            tw.job.end = end;
            TweenRunner.Add(tw.job);
            return tw;
        }

        static float Shake(float strength)
        {
            return (float)(shakeRandom.NextDouble() * 2.0 - 1.0) * strength;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        static void SetY(Transform target, float y)
        {
            Vector3 p = target.position;
            target.position = new Vector3(p.x, y, p.z);
        }
    }
}
