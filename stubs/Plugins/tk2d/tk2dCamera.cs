// Stand-in for tk2d's tk2dCamera: applies the resolution override's scale to the Camera's orthographic size.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];

    public void UpdateCameraMatrix()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null || resolutionOverride == null || resolutionOverride.Length == 0 || resolutionOverride[0].scale <= 0f) return;
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / (2f * resolutionOverride[0].scale);
    }
}
