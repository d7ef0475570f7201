// Stand-in for HOTween's TweenParms: the named properties or fields a tween moves and their end values.
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();

        public TweenParms Prop(string propName, object endVal)
        {
            props.Add(new KeyValuePair<string, object>(propName, endVal));
            return this;
        }
    }
}
