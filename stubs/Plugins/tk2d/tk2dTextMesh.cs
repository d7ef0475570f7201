// Stand-in for tk2d's tk2dTextMesh: holds the text, colour and sorting order; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    const float CharWidth = 30f;
    const float LineHeight = 60f;

    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] int sortingOrder;

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public void SetText(string value)
    {
        text = value;
        Commit();
    }

    /// <summary>
    /// Does nothing here, whereas tk2d rebuilds the text mesh on Commit.
    /// </summary>
    public void Commit()
    {
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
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

    /// <summary>
    /// Uses a fixed 30 by 60 cell per character, not tk2d's per-glyph font metrics.
    /// </summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = (str ?? "").Split('\n');
        int longest = 0;
        foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
        Vector3 size = new Vector3(longest * CharWidth, lines.Length * LineHeight, 0f);
        return new Bounds(new Vector3(size.x / 2f, -size.y / 2f, 0f), size);
    }
}
