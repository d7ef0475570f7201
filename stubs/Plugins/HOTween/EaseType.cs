// Stand-in for HOTween's EaseType: the easing curves the game picks (EaseOutQuad is HOTween's default).
namespace Holoville.HOTween
{
    public enum EaseType { EaseOutQuad, EaseInSine, EaseOutSine, EaseInOutSine, EaseOutBack, EaseOutBounce }
}
