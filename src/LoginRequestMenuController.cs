using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Offered after a normal or expert result to a player who never signed in: a login submits the
/// result's score to the mode's board.
/// </summary>
public class LoginRequestMenuController : MonoBehaviour
{
	public tk2dUIItem closeButton;
	public tk2dUIItem loginButton;
	public tk2dTextMesh loginButtonText;
	public tk2dTextMesh descText;

	public GameObject MenuParticlePrefab;

	int score;

	public void Display (int score)
	{
		this.score = score;

		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";
		loginButton.sendMessageTarget = gameObject;
		loginButton.SendMessageOnClickMethodName = "Login";

		loginButtonText.SetText(LanguageManager.GetText("loginrequest.login"));
		descText.SetText(LanguageManager.GetText("loginrequest.desc"));

		StartCoroutine(CoToggleMenu(true));
	}

	private void Close ()
	{
		StartCoroutine(CoToggleMenu(false));
	}

	private void Login ()
	{
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		Singleton<GooglePlayConnection>.Instance.Connect();
	}

	void ActionConnectionResultReceived (GooglePlayConnectionResult result)
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		// The popup lives on the result screen; once the player has left GameScene it is gone.
		if(LoadManager.GetCurrentScene() == "GameScene" && this != null)
		{
			if(result.IsSuccess)
			{
				ObscuredPrefs.SetBool("authBefore", true);
				ObscuredPrefs.SetBool("androidDisableAutoLogin", false);
				ObscuredPrefs.Save();

				if(ObscuredPrefs.GetString("gameMode") == "normal")
				{
					HighscoreAchievementManager.Instance.SubmitScore(score, HighscoreAchievementManager.ScoreType.normal);
				}
				if(ObscuredPrefs.GetString("gameMode") == "expert")
				{
					HighscoreAchievementManager.Instance.SubmitScore(score, HighscoreAchievementManager.ScoreType.expert);
				}

				Close();
			}
			else
			{
				descText.SetText(LanguageManager.GetText("loginrequest.desc.error"));
			}
		}
	}

	// The result screen under the popup keeps its buttons, so none are toggled here.
	private IEnumerator CoToggleMenu (bool display)
	{
		if(display)
		{
			AudioController.Play("menuAppear");

			transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), transform.localPosition.z), 0.3f, false).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(0.3f);

			SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			menuParticle.transform.parent = transform;
			menuParticle.transform.localPosition = Vector3.zero;
			menuParticle.UpdateOrder(101);
		}
		else
		{
			transform.DOLocalMove(new Vector3(0f, 2000f, transform.localPosition.z), 0.4f, false).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(0.5f);

			Destroy(gameObject);
		}
	}
}
