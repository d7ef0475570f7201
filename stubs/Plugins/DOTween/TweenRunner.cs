// Stand-in for DOTween's update loop (also drives HOTween): a hidden DontDestroyOnLoad behaviour advancing every tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal class TweenJob
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Func<float, float> ease = EaseCurves.OutQuad;
        internal Action begin;
        internal Action<float> apply;
        internal Action end;
        internal bool killed, started, hotween;

        // False once the tween is finished or killed.
        internal bool Advance(float dt)
        {
            if (killed) return false;
            UnityEngine.Object o = target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && o == null) return false;
            elapsed += dt;
            if (elapsed < delay) return true;
            if (!started) { started = true; begin?.Invoke(); }
            // A tween runs once, with no loops or completion callbacks, unlike DOTween; when the
            // time past the delay reaches the duration, end snaps the target to its final value
            // and the job is dropped.
            if (elapsed - delay >= duration - 0.0001f) { end(); return false; }
            apply(ease((elapsed - delay) / duration));
            return true;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<TweenJob> jobs = new List<TweenJob>();

        internal static void Add(TweenJob job)
        {
            if (instance == null)
            {
                jobs.Clear();
                GameObject go = new GameObject("[Tweens]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            jobs.Add(job);
        }

        internal static int Kill(Predicate<TweenJob> match)
        {
            int n = 0;
            foreach (TweenJob job in jobs)
                if (!job.killed && match(job)) { job.killed = true; n++; }
            return n;
        }

        void Update()
        {
            foreach (TweenJob job in jobs.ToArray())
                if (!job.Advance(Time.deltaTime)) jobs.Remove(job);
        }
    }

    internal static class EaseCurves
    {
        const float Back = 1.70158f;

        internal static float Linear(float t) { return t; }
        internal static float InSine(float t) { return 1f - Mathf.Cos(t * Mathf.PI / 2f); }
        internal static float OutSine(float t) { return Mathf.Sin(t * Mathf.PI / 2f); }
        internal static float InOutSine(float t) { return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f; }
        internal static float InQuad(float t) { return t * t; }
        internal static float OutQuad(float t) { return t * (2f - t); }
        internal static float OutExpo(float t) { return 1f - Mathf.Pow(2f, -10f * t); }
        internal static float OutBack(float t) { t -= 1f; return 1f + (Back + 1f) * t * t * t + Back * t * t; }
        internal static float OutElastic(float t) { return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f; }

        internal static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
