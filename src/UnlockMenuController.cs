/*
 * Shows a sliding panel with a description and a watch button. The description depends on which
 * unlock type is passed in. Display wires the close and watch buttons by method name and picks the
 * description key from the enum name. For the daily, odyssey and expert types it hides the watch
 * button and centres the text. CoToggleMenu slides the panel in with a particle, or slides it out
 * and destroys it. Close re-enables the UI buttons before the slide-out starts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class UnlockMenuController : MonoBehaviour
{
	public enum UnlockType
	{
		expert,
		daily,
		normal,
		odysee
	}

	public tk2dUIItem closeButton;
	public tk2dTextMesh descText;
	public tk2dUIItem watchButton;
	public tk2dTextMesh watchButtonText;

	public GameObject MenuParticlePrefab;

	public void Display (UnlockType type)
	{
		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";

		watchButton.sendMessageTarget = gameObject;
		watchButton.SendMessageOnClickMethodName = "Watch";

		watchButtonText.SetText(LanguageManager.GetText("button.watch"));

		// The key is built from the enum name. For example, UnlockType.daily reads
		// "unlock.desc.daily", so renaming a member changes which text is shown.
		descText.SetText(LanguageManager.GetText("unlock.desc." + type.ToString()));
		// Only the normal type keeps the watch button, and the description moves to the panel
		// centre to fill the space.
		if(type == UnlockType.daily || type == UnlockType.odysee || type == UnlockType.expert)
		{
			watchButton.gameObject.SetActive(false);
			descText.transform.localPosition = Vector3.zero;
		}

		StartCoroutine(CoToggleMenu(true));
	}

	private void Close ()
	{
		// Buttons are re-enabled here, before the slide-out, because this class's CoToggleMenu
		// does not re-enable them on the way out.
		UIUtility.ToggleButtons(true);

		StartCoroutine(CoToggleMenu(false));
	}

	public IEnumerator CoToggleMenu (bool display)
	{		
		if(display)
		{
			AudioController.Play("menuAppear");

			float offset = 0f;
			// With a ratio of 2 or more, the slide-in target drops by half the screen offset as
			// well as half the screen height.
			if(UIUtility.GetScreenRatio() >= 2f)
				offset = UIUtility.GetScreenOffset();

			transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight () + offset) / 2), 0), 0.3f, false).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(0.3f);

			SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			menuParticle.transform.parent = transform;
			menuParticle.transform.localPosition = Vector3.zero;
			menuParticle.UpdateOrder(101);
		}
		else
		{
			transform.DOLocalMove(new Vector3(0f, 2000f, 0f), 0.4f, false).SetEase(Ease.OutBack);

			// The wait of 0.5 seconds outlasts the 0.4 second slide-out, so the panel is off
			// screen when it is destroyed.
			yield return new WaitForSeconds(0.5f);

			Destroy(gameObject);
		}
	}
}
