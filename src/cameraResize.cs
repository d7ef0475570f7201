/*
 * Replaces the tk2dCamera resolution overrides with a single wildcard override, centred with no
 * auto scale, and sets its scale from the screen size when the object wakes.
 */
using UnityEngine;

public class cameraResize : MonoBehaviour {
	
	void Awake () {
		ScaleCamera();
	}

	public void ScaleCamera () {

		tk2dCamera cam = gameObject.GetComponent<tk2dCamera>();
		cam.resolutionOverride = new tk2dCameraResolutionOverride[1];
		cam.resolutionOverride[0] = new tk2dCameraResolutionOverride();
		cam.resolutionOverride[0].matchBy = tk2dCameraResolutionOverride.MatchByType.Wildcard;
		cam.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
		cam.resolutionOverride[0].fitMode = tk2dCameraResolutionOverride.FitMode.Center;
		
		float ratio = (float)Screen.height / Screen.width;
		float minHeight = 2272;
		
		// A height-to-width ratio up to 1.5 targets 1920 pixels of height; for example, 1080x1920
		// has a ratio of about 1.78 and gets 1920/2272, about 0.845.
		if(ratio <= 1.5f){
			minHeight = 1920;
		}
		
		float scale = Screen.height / minHeight;
		
		// From a ratio of 2 upward, the scale follows the width instead, at 1280 units across.
		if(ratio >= 2f){
			scale = Screen.width / 1280f;
		}
		
		cam.resolutionOverride[0].scale = scale;
		cam.UpdateCameraMatrix();
	}
}
