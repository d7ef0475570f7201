/*
 * Static helpers that map the device screen to the UI's reference sizes, switch the colliders of
 * all tagged buttons on or off, and shake a GameObject for a set time. GetScreenHeight chooses a
 * reference height of 1920 or 2272 from the screen's aspect ratio, and GetScreenWidth builds on
 * that choice. CoShake uses the static canShake flag and shakeEndTime so that overlapping shake
 * requests do not stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIUtility : MonoBehaviour {
    public enum iPhoneType {
        iphone4,
        iphone5,
        iphone678,
        iphone678plus,
        iphonex
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, and each of them must have a
    /// BoxCollider.
    /// </summary>
    public static void ToggleButtons(bool active) {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = active;
        }
    }

    /// <summary>
    /// Pairs a width with the reference height from GetScreenHeight.
    /// </summary>
    public static int GetScreenWidth() {
        if (GetScreenHeight() == 2272 || GetScreenHeight() == 1920) {
            return 1280;
        } else {
            return 1536;
        }
    }

    /// <summary>
    /// Triples the current window size in pixels.
    /// </summary>
    public static Vector2 GetDesktopDimensions() {
        return new Vector2(Screen.width * 3, Screen.height * 3);
    }

    /// <summary>
    /// Matches exact portrait pixel sizes. Any other size, including landscape, stays iphone4.
    /// </summary>
    public static iPhoneType GetIphoneType() {
        iPhoneType type = iPhoneType.iphone4;

        if (Screen.height == 960 && Screen.width == 640) {
            type = iPhoneType.iphone4;
        }
        if (Screen.height == 1136 && Screen.width == 640) {
            type = iPhoneType.iphone5;
        }

        if (Screen.height == 1334 && Screen.width == 750) {
            type = iPhoneType.iphone678;
        }

        if (Screen.height == 2208 && Screen.width == 1242) {
            type = iPhoneType.iphone678plus;
        }

        if (Screen.height == 2436 && Screen.width == 1125) {
            type = iPhoneType.iphonex;
        }
        return type;
    }

    public static int GetScreenHeight() {
        float screenRatio = (float)Screen.height / Screen.width;

        // Rounds the ratio to one decimal. Example: 1136/640 = 1.775 becomes 1.8, which gives
        // 2272, while 1024/768 = 1.33 becomes 1.3, which gives 1920.
        screenRatio = Mathf.Round(screenRatio * 10) / 10;
       

        int screenHeight = 2272;

        if (screenRatio <= 1.5f) {
            screenHeight = 1920;
        }


        return screenHeight;
    }

    public static float GetScreenRatio() {
        return (float)Screen.height / Screen.width;
    }

    /// <summary>
    /// Gap between the real height and the 1280×2272 reference scaled to this width. Example:
    /// 750×1334 gives |1334 − 1331.25| = 2.75.
    /// </summary>
    public static float GetScreenOffset() {
        return Mathf.Abs(Screen.height - (2272.0f * (Screen.width / 1280.0f)));
    }


    /// <summary>
    /// Shared flag: a shake started while one runs returns at once instead of stacking. A shake
    /// whose host was destroyed or disabled never resets it, so it also counts as ended at its end
    /// time.
    /// </summary>
    public static bool canShake = true;
    /// <summary>
    /// Time.time at which the running shake is due to end.
    /// </summary>
    static float shakeEndTime;

    public static IEnumerator CoShake(float magnitude, float duration, GameObject anchor) {
        // A new shake starts if none is running, or if the last one is past its end time.
        if (canShake || Time.time >= shakeEndTime) {
            canShake = false;
            shakeEndTime = Time.time + duration;

            float elapsed = 0.0f;



            Vector3 originalPos = anchor.transform.localPosition;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                float percentComplete = elapsed / duration;
                // Full strength until 75% of the duration, then a linear fade to 0. Example: at
                // 87.5% the damper is 1 − 0.5 = 0.5.
                float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

                // Each frame picks a fresh offset in −1..1 on each axis, scaled by magnitude and
                // damper, around the position taken at the start.
                float x = Random.value * 2.0f - 1.0f;
                float y = Random.value * 2.0f - 1.0f;
                x *= magnitude * damper;
                y *= magnitude * damper;

                anchor.transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

                yield return null;
            }

            // Restores the position taken at the start, so anchor must not be moved by other code
            // during the shake.
            anchor.transform.localPosition = originalPos;
            canShake = true;
        }
    }
}
