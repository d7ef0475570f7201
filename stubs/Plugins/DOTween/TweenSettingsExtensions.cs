// Stand-in for DOTween's TweenSettingsExtensions: SetEase.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.job.ease = Curve(ease);
            return t;
        }

        static Func<float, float> Curve(Ease ease)
        {
            switch (ease)
            {
                case Ease.InSine: return EaseCurves.InSine;
                case Ease.OutSine: return EaseCurves.OutSine;
                case Ease.InOutSine: return EaseCurves.InOutSine;
                case Ease.InQuad: return EaseCurves.InQuad;
                case Ease.OutExpo: return EaseCurves.OutExpo;
                case Ease.OutBack: return EaseCurves.OutBack;
                case Ease.OutElastic: return EaseCurves.OutElastic;
                // Unlisted eases run linear here; DOTween gives each its own curve.
                default: return EaseCurves.Linear;
            }
        }
    }
}
