// Stand-in for DOTween's Ease: the easing curves the game picks.
namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutExpo, OutBack, OutElastic }
}
