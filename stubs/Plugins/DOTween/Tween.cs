// Stand-in for DOTween's Tween and Tweener: a handle on a running tween.
namespace DG.Tweening
{
    public class Tween
    {
        internal readonly TweenJob job = new TweenJob();
    }

    public class Tweener : Tween
    {
    }
}
