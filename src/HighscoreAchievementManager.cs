using UnityEngine;

public class HighscoreAchievementManager : MonoBehaviour {

	public enum AchievementType {
		completeNormal,
		completeExpert,
		completeDaily,
		flyingLeap,
		lure,
		killChain
	}

	public enum ScoreType {
		normal,
		expert,
		odysee
	}

	public static HighscoreAchievementManager Instance;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Auto-login: a player who signed in before and did not log out is signed in again at launch,
	// so the result screen's upload (authBefore set, auto-login on) reaches the board.
	void Start () {
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("authBefore") && !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("androidDisableAutoLogin")) {
			GooglePlayConnection.Instance.Connect();
		}
	}

	// TrophyScene reads the normal board by this id too.
	public static string GetBoardId (ScoreType type) {
		return "leaderboard_" + type.ToString();
	}

	// Nothing is kept while signed out.
	public void ReportAchievement (AchievementType type) {
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			GooglePlayManager.Instance.UnlockAchievement("achievement_" + type.ToString());
		}
	}

	public void SubmitScore (int score, ScoreType type) {
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			GooglePlayManager.Instance.SubmitScore(GetBoardId(type), score);
		}
	}
}
