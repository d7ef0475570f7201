// Stand-in for tk2d's tk2dSlicedSprite: a sprite with pixel dimensions; nothing is drawn.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50, 50);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}
