// Stand-in for tk2d's tk2dUIScrollableArea: visible length and content length measured from the content's rows; no scrolling is drawn.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
    public float VisibleAreaLength;
    public float ContentLength { get; private set; }

    // Length from the container's top down to its lowest child, plus padding.
    public void CalculateContentLength(float padding)
    {
        Transform container = contentContainer != null ? contentContainer.transform : transform;
        float lowest = 0f;
        foreach (Transform child in container)
            lowest = Mathf.Max(lowest, -child.localPosition.y);
        ContentLength = lowest + padding;
    }
}
