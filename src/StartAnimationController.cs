/*
 * Plays the menu's leaving animation through HOTween: the two sliders slide to x 0, straighten and
 * turn opaque, while the sprites move apart. CoDisplayOutro only starts the tweens and ends after
 * one frame; the tweens continue on their own, and callers wait out the time themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class StartAnimationController : MonoBehaviour
{
    public tk2dSlicedSprite sliderRight;
    public tk2dSlicedSprite sliderLeft;
    public tk2dSprite enyo;
    public tk2dSprite logo;
    public tk2dSprite middleMonsters;
   
    public IEnumerator CoDisplayOutro()
    {

        // The targets keep the current y and z, so only x changes; the move and the rotation take
        // 2 s, which callers match with their waits.
        HOTween.To(sliderRight.transform, 2f, "localPosition", new Vector3(0f, sliderRight.transform.localPosition.y, sliderRight.transform.localPosition.z), false, EaseType.EaseInOutSine, 0f);
        HOTween.To(sliderRight.transform, 2f, "localRotation", Vector3.zero, false, EaseType.EaseInOutSine, 0f);

        HOTween.To(sliderLeft.transform, 2f, "localPosition", new Vector3(0f, sliderLeft.transform.localPosition.y, sliderLeft.transform.localPosition.z), false, EaseType.EaseInOutSine, 0f);
        HOTween.To(sliderLeft.transform, 2f, "localRotation", Vector3.zero, false, EaseType.EaseInOutSine, 0f);

        // Alpha goes to 1 in 1 s while the color channels stay as they are.
        HOTween.To(sliderRight, 1f, "color", new Color(sliderRight.color.r, sliderRight.color.g, sliderRight.color.b, 1f), false, EaseType.EaseOutSine, 0f);
        HOTween.To(sliderLeft, 1f, "color", new Color(sliderLeft.color.r, sliderLeft.color.g, sliderLeft.color.b, 1f), false, EaseType.EaseOutSine, 0f);

        // Offsets are added to the positions at call time, so each call moves the sprites again:
        // enyo 250 down, logo and middleMonsters 150 up, over 3 s.
        HOTween.To(enyo.transform, 3f, "localPosition", new Vector3(enyo.transform.localPosition.x, enyo.transform.localPosition.y - 250f, enyo.transform.localPosition.z), false, EaseType.EaseOutSine, 0f);
        HOTween.To(logo.transform, 3f, "localPosition", new Vector3(logo.transform.localPosition.x, logo.transform.localPosition.y + 150f, logo.transform.localPosition.z), false, EaseType.EaseOutSine, 0f);
        HOTween.To(middleMonsters.transform, 3f, "localPosition", new Vector3(middleMonsters.transform.localPosition.x, middleMonsters.transform.localPosition.y + 150f, middleMonsters.transform.localPosition.z), false, EaseType.EaseOutSine, 0f);

        yield return null;
    }

}
