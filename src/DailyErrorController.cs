/*
 * Shows a slide-in message for a failed daily request and removes itself when closed. Display
 * wires the close button, looks up the text and starts CoToggleMenu, whose hide branch destroys
 * the object.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class DailyErrorController : MonoBehaviour
{
    public enum DailyErrorType
    {
        nointernet,
        servererror
    }

    public tk2dUIItem closeButton;
    public tk2dTextMesh errorText;

    public GameObject MenuParticlePrefab;

    public void Close()
    {
        StartCoroutine(CoToggleMenu(false));
    }

    public void Display(DailyErrorType error)
    {
        this.name = "DailyErrorMenu";

        closeButton.sendMessageTarget = this.gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        // The key is built from the enum name, so servererror gives daily.error.servererror;
        // renaming an enum member needs a matching text key.
        errorText.SetText(LanguageManager.GetText("daily.error." + error.ToString()));

        StartCoroutine(CoToggleMenu(true));
    }

    public IEnumerator CoToggleMenu(bool display)
    {
        
        if (display)
        {
            AudioController.Play("menuAppear");

            float offset = 0f;
            // Tall screens, with a ratio of 2 or more, add an extra offset to the target height.
            if (UIUtility.GetScreenRatio() >= 2f)
            {
                offset = UIUtility.GetScreenOffset();
            }

            transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight() + offset) / 2), 0), 0.3f, false).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.3f);

            SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = this.transform;
            menuParticle.transform.localPosition = Vector3.zero;
            menuParticle.UpdateOrder(101);

        }
        else
        {
            transform.DOLocalMove(new Vector3(0, 2000, 0), 0.4f, false).SetEase(Ease.OutBack);

            // Waits a little longer than the 0.4 s tween so the move ends before the object is
            // destroyed.
            yield return new WaitForSeconds(0.5f);

            Destroy(gameObject);
        }
    }
}
