using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Starter of TrophyScene: signs in through AndroidHighscoreManager (on the same object) and lists
/// the normal board's top scores.
/// </summary>
public class TrophyController : MonoBehaviour {

	public enum LeaderBoardType {
		scoreNormal
	}

	// The member names are part of the text keys, e.g. "trophy.error.authFailed".
	public enum ErrorType {
		authFailed,
		leaderboardLoadFail
	}

	public tk2dTextMesh headerText;
	public tk2dTextMesh errorText;
	public tk2dUIScrollableArea scrollUI;
	public Transform content;
	public GameObject resultItemPrefab;
	public tk2dUIItem closeButton;
	public OverlayController overlayController;

	public bool canRequestLeaderBoard = true;

	AndroidHighscoreManager highscoreManager;
	string boardId;

	void Start () {
		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";

		headerText.SetText(LanguageManager.GetText("trophy.header"));
		errorText.SetText(LanguageManager.GetText("trophy.connecting"));

		StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));

		highscoreManager = GetComponent<AndroidHighscoreManager>();
		highscoreManager.Init();
	}

	// The only board listed here is the normal one. A request waits until the last one answered.
	public void RequestHighscore (LeaderBoardType type) {
		if (canRequestLeaderBoard) {
			canRequestLeaderBoard = false;
			boardId = HighscoreAchievementManager.GetBoardId(HighscoreAchievementManager.ScoreType.normal);
			errorText.SetText(LanguageManager.GetText("error.loading"));
			highscoreManager.RequestHighscores(GPCollectionType.GLOBAL, boardId);
		}
	}

	public void DisplayHighscore () {
		List<GPScore> scores = GooglePlayManager.Instance.GetLeaderBoard(boardId).GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);

		// Rows as on the result screens: from (640, -100), 180 apart.
		int x = 640;
		int y = -100;
		for (int i = 0; i < scores.Count; i++) {
			ResultItemController row = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
			row.transform.parent = content;
			row.transform.localPosition = new Vector3(x, y, 12f);
			row.MoveToLayer(headerText.SortingOrder);

			// A board score is the combined score: result digit, depth, kill chain in three
			// digits; 210015 is a win at depth 10 with a chain of 15.
			long combined = scores[i].LongScore;
			row.rankText.SetText(scores[i].Rank + ".");
			row.playerText.SetText(scores[i].PlayerId);
			row.scoreText.SetText((combined % 1000).ToString());
			row.depthText.SetText((combined / 1000).ToString().Substring(1));

			y -= 180;
		}

		if (scores.Count > 0) {
			scrollUI.CalculateContentLength(20);
			errorText.SetText(string.Empty);
		} else {
			errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
		}
	}

	public void DisplayErrorText (ErrorType type) {
		errorText.SetText(LanguageManager.GetText("trophy.error." + type.ToString()));
	}

	void Close () {
		StartCoroutine(CoChangeScene());
	}

	IEnumerator CoChangeScene () {
		overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		yield return new WaitForSeconds(1f);
		LoadManager.LoadScene("MainScene");
	}
}
