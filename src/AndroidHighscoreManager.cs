/*
 * Connects to Google Play and loads leaderboard top scores, handing each result to the
 * TrophyController on the same object. Init subscribes to the connection event before calling
 * Connect. Each handler unsubscribes itself on its first call, so one subscription answers exactly
 * one request. Results are acted on only while the current scene is "TrophyScene", so a callback
 * that arrives after leaving that scene does nothing.
 */
using UnityEngine;

public class AndroidHighscoreManager : MonoBehaviour{

	public TrophyController trophyController;

	void Awake () {
		trophyController = GetComponent<TrophyController>();
	}

	public void Init(){
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

		GooglePlayConnection.Instance.Connect();
	}
	
	private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		if(LoadManager.GetCurrentScene() == "TrophyScene"){
			if(result.IsSuccess){
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("authBefore", true);
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
				// On success the "authBefore" flag is saved first, and then the normal score board
				// is requested.
				trophyController.RequestHighscore(TrophyController.LeaderBoardType.scoreNormal);
				//start requesting leaderboards
			}else{
				//show error
				trophyController.DisplayErrorText(TrophyController.ErrorType.authFailed);
			}
		}
	}
	
	public void RequestHighscores(GPCollectionType reach, string selectedleaderBoardID){ 
		GPBoardTimeSpan span = GPBoardTimeSpan.ALL_TIME;
		GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;
		// Asks for at most 30 top entries over the all-time span, for the collection the caller
		// chose.
		GooglePlayManager.Instance.LoadTopScores(selectedleaderBoardID, span, reach, 30);
	}
	
	private void ActionScoreRequestReceived(GooglePlayResult result) { 
		GooglePlayManager.ActionScoresListLoaded -= ActionScoreRequestReceived;
		if(LoadManager.GetCurrentScene() == "TrophyScene"){
			// The flag is reset on success and on failure alike, so a further request can follow
			// either way.
			trophyController.canRequestLeaderBoard = true;
			if(result.IsSucceeded){
				trophyController.DisplayHighscore();
			}else{
				//show error
				trophyController.DisplayErrorText(TrophyController.ErrorType.leaderboardLoadFail);
			}	
		}
	} 
}
