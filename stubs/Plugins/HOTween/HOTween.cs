// Stand-in for HOTween's HOTween: starts property tweens (run by the TweenRunner) and kills them by target.
using DG.Tweening;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            // Any ease, delay or relative setting held in p_parms goes unused here, unlike
            // HOTween.
            return new Tweener(p_target, p_duration, p_parms, false, EaseType.EaseOutQuad, 0f);
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, p_propName, p_endVal, false, EaseType.EaseOutQuad, 0f);
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative, EaseType p_easeType, float p_delay)
        {
            return new Tweener(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal), p_isRelative, p_easeType, p_delay);
        }

        public static int Kill(object p_target)
        {
            return TweenRunner.Kill(job => job.hotween && job.target == p_target);
        }
    }
}
