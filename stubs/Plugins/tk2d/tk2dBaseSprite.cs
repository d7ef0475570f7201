// Stand-in for tk2d's tk2dBaseSprite: holds sprite name, colour, scale, flips and sorting order; nothing is drawn.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] string spriteName = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] int sortingOrder;

    /// <summary>
    /// Stores any name without looking it up, so unknown names pass silently, unlike tk2d, which
    /// resolves the name in its sprite collection.
    /// </summary>
    public void SetSprite(string name)
    {
        spriteName = name;
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return new tk2dSpriteDefinition { name = spriteName }; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    public bool FlipY
    {
        get { return _scale.y < 0; }
        set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); }
    }

    public int SortingOrder
    {
        get
        {
            Renderer r = GetComponent<Renderer>();
            return r != null ? r.sortingOrder : sortingOrder;
        }
        set
        {
            sortingOrder = value;
            Renderer r = GetComponent<Renderer>();
            if (r != null) r.sortingOrder = value;
        }
    }
}
