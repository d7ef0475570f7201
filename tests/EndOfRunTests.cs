/*
 * Plays runs to their end and checks what follows: the one retry after a first death, the result
 * screen and its scores, the Google Play login and leaderboard upload, sharing, the rate prompt,
 * pause, the back key and continuing or discarding a saved run. Each test starts a run through
 * `Play`, then drives it by taps, drags and waits or by setting `GameController` fields and
 * calling `DisplayResultMenu` directly. Local highscores are read back from the per-mode JSON in
 * `ObscuredPrefs`, and leaderboard scores from `GooglePlayManager`. Setting
 * `androidDisableAutoLogin` before a result keeps the login request out of the way in tests that
 * do not check it.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidNative;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

/// The end of a run (retry offer, result screen, login request, share, rate prompt), pause, the back key and continuing a saved run.
public class EndOfRunTests
{
	static GameController GC => GameController.Instance;

	/// The board, health, depth and chain as the start prints them.
	static string Board(string shown) { return shown.Substring(shown.IndexOf("board")); }

	/// Plays on with one heart left until the hero falls, then shows the screen.
	static string Die()
	{
		GC.playerHealth = 1;
		string[] moves = { "drag down 2", "drag left 2", "drag left 1", "drag right 1" };
		// The move index is Min(i, 3 - i % 2): turns 0, 1 and 2 play down 2, left 2 and left 1,
		// then left 1, right 1, left 1 and so on, for at most 30 turns.
		for (int i = 0; i < 30 && !GC.player.isDead; i++) Play.Do("tap shieldButton", moves[System.Math.Min(i, 3 - i % 2)], "wait 2");
		Assert.True(GC.player.isDead);
		return Play.Do("wait 3", "show");
	}

	static List<Score> Highscores(string mode)
	{
		// Local scores are stored per mode under "highscores" plus the mode name, as a JSON
		// `Highscores` object.
		return JsonConvert.DeserializeObject<Highscores>(ObscuredPrefs.GetString("highscores" + mode)).scores;
	}

	static long BoardScore(HighscoreAchievementManager.ScoreType type)
	{
		GooglePlayManager.Instance.LoadTopScores(HighscoreAchievementManager.GetBoardId(type), GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 10);
		// Gives the leaderboard request a tenth of a second to complete before the list is read.
		Engine.Run(0.1f);
		// Returns the first all-time global score, or 0 if the list is empty.
		return GooglePlayManager.Instance.GetLeaderBoard(HighscoreAchievementManager.GetBoardId(type)).GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).Select(s => s.LongScore).FirstOrDefault();
	}

	/// <summary>
	/// Counts the live objects carrying a component of type T, used to check that a popup is opened
	/// only once.
	/// </summary>
	static int Count<T>() where T : Component { return Engine.Objects.Count(o => o.GetComponent<T>() != null); }

	[Fact]
	public void DeathOffersOneRetryThatRestoresTheFloor()
	{
		string start = Board(Play.NewRun());
		string offer = Die();
		Assert.Contains("headerText: Fallen!", offer);
		Assert.Contains("okButton noButton", offer);
		// The save is already cleared when the offer appears, so quitting here leaves no run to
		// continue.
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		string again = Play.Do("tap okButton", "wait 2", "show");
		Assert.Equal(start, Board(again));
		Assert.True(GC.hasRetried);
		// The retry has been used, so this death goes straight to the result screen without the
		// offer.
		string end = Die();
		Assert.DoesNotContain("Fallen!", end);
		Assert.Contains("resultHeaderText: You died", end);
	}

	[Fact]
	public void TheRetryIsKeptWithTheSavedRun()
	{
		Play.NewRun();
		Die();
		Play.Do("tap okButton", "wait 2");
		// Relaunching and pressing OK continues the saved run, which keeps the used retry with it.
		Play.Launch(false);
		Play.Do("tap okButton", "wait 2");
		Assert.True(GC.hasRetried);
		Assert.Contains("resultHeaderText: You died", Die());
	}

	[Fact]
	public void NoShowsTheResultWhoseRetryAndQuitWork()
	{
		Play.NewRun();
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		Die();
		string result = Play.Do("tap noButton", "wait 2", "show");
		Assert.Contains("resultHeaderText: You died", result);
		Assert.Contains("rankText: 1.", result);
		Assert.Contains("closeButton retryButton shareButton", result);
		Score s = Highscores("normal").Single();
		Assert.Contains("resultText: " + LanguageManager.GetText("result.desc.lose." + s.deathtype), result);
		// The combined score joins the result (1 for a loss), the depth and the chain padded to
		// three digits: a loss on depth 1 with chain 7 gives 11007.
		Assert.Equal(int.Parse("11" + GC.maxChainedKill.ToString("000")), s.combinedScore);

		string retried = Play.Do("tap retryButton", "wait 2", "show");
		Assert.DoesNotContain("resultHeaderText", retried);
		Assert.Contains("health 3  depth 1/10  chain 0", retried);
		// Retrying from the result screen starts a fresh run, so the single retry is available
		// again.
		Assert.False(GC.hasRetried);
		Assert.Contains("Fallen!", Die());

		// Left alone, the offer counts down and says No itself.
		Assert.Contains("resultHeaderText: You died", Play.Do("wait 9", "show"));
		Play.Do("tap closeButton", "wait 2");
		Assert.Equal("MainScene", Play.Scene);
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		// Both results were recorded, one for each run.
		Assert.Equal(2, Highscores("normal").Count);
	}

	[Fact]
	public void ClearingTheLastDepthWins()
	{
		Play.NewRun();
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		// One floor short of the end: the first clear reaches 10/10 and shows the chest, and the
		// second ends the run in victory.
		GC.depth = GC.maxDepth - 1;
		Assert.Contains("health 3  depth 10/10", Play.ClearFloor());
		Assert.NotNull(GC.chest);
		string result = Play.ClearFloor();
		Assert.Contains("resultHeaderText: Victory!", result);
		Assert.Contains("resultText: You fought through every floor and found the Golden Fleece.", result);
		Assert.Contains("playerText: Found the Golden Fleece", result);
		// Victory writes result 2 and depth 10, so chain 7 would give 210007.
		Assert.Equal(int.Parse("210" + GC.maxChainedKill.ToString("000")), Highscores("normal").Single().combinedScore);
	}

	[Fact]
	public void CombinedScoreAndTheLocalTopTenPerMode()
	{
		Play.NewRun();
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		// Ten scores for depths 1 to 10 with chain 3, for example depth 4 gives 14003 and depth 10
		// gives 110003.
		var old = new Highscores { scores = Enumerable.Range(1, 10).Select(d => new Score(1, d, 3, int.Parse("1" + d + "003"), "melee")).ToList() };
		ObscuredPrefs.SetString("highscoresnormal", JsonConvert.SerializeObject(old));
		GC.depth = 5;
		GC.maxChainedKill = 7;
		GC.DisplayResultMenu(false);
		Engine.Run(1);
		List<Score> top = Highscores("normal");
		Assert.Equal(10, top.Count);
		// The new loss at depth 5 with chain 7 scores 15007 and takes sixth place, and the lowest
		// old score, 11003, drops out to keep ten; sorting is by number, so 110003 outranks 19003.
		Assert.Equal(new[] { 110003, 19003, 18003, 17003, 16003, 15007, 15003, 14003, 13003, 12003 }, top.Select(s => s.combinedScore));
		string shown = Play.Do("show");
		Assert.Contains("rankText: 10.", shown);
		Assert.DoesNotContain("rankText: 11.", shown);
		// Normal results leave the expert list untouched.
		Assert.Equal("", ObscuredPrefs.GetString("highscoresexpert"));

		ObscuredPrefs.SetString("gameMode", "expert");
		GC.depth = 11;
		GC.maxChainedKill = 123;
		GC.DisplayResultMenu(true);
		// A victory at depth 11 with chain 123 gives 2, 11 and 123, that is 211123, and it goes
		// only to the expert list.
		Assert.Equal(211123, Highscores("expert").Single().combinedScore);
		Assert.Equal(10, Highscores("normal").Count);
	}

	[Fact]
	public void AfterAResultTheScoreIsUploadedOrALoginAsked()
	{
		Play.NewRun();
		GC.depth = 3;
		GC.DisplayResultMenu(false);
		// Without the auto-login flag and without a connection, the result asks for a Google Play
		// login.
		Assert.Equal(1, Count<LoginRequestMenuController>());

		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		GC.DisplayResultMenu(false);
		// With the flag set, or once connected below, no further login request is opened; the
		// count stays at the first one.
		Assert.Equal(1, Count<LoginRequestMenuController>());

		Singleton<GooglePlayConnection>.Instance.Connect();
		Engine.Run(0.1f);
		GC.DisplayResultMenu(false);
		Assert.Equal(1, Count<LoginRequestMenuController>());
		// Once connected the score is uploaded: a loss at depth 3 with chain 0 gives 13000.
		Assert.Equal(13000, BoardScore(HighscoreAchievementManager.ScoreType.normal));
	}

	[Fact]
	public void TheLoginRequestCanBeClosedOrSubmitTheScore()
	{
		Play.NewRun();
		Die();
		string asked = Play.Do("tap noButton", "wait 2", "show");
		Assert.Contains("descText: Sign in to Google Play to put this score on the leaderboard.", asked);
		Assert.Contains("loginButton", asked);
		string closed = Play.Do("tap closeButton", "wait 1", "show");
		Assert.DoesNotContain("loginButton", closed);
		Assert.Contains("closeButton retryButton shareButton", closed);
		Assert.Equal("GameScene", Play.Scene);

		Play.Do("tap retryButton", "wait 2");
		Die();
		Play.Do("tap noButton", "wait 2", "tap loginButton", "wait 1");
		Assert.DoesNotContain("loginButton", Play.Do("show"));
		Assert.True(ObscuredPrefs.GetBool("authBefore"));
		// Signing in from the request also submits the best local score to the leaderboard.
		Assert.Equal(Highscores("normal").Max(s => s.combinedScore), BoardScore(HighscoreAchievementManager.ScoreType.normal));
	}

	[Fact]
	public void ShareHandsTheResultAndItsPictureToTheShareSheet()
	{
		var server = new GameServer.Server(0);
		server.Start();
		try
		{
			Play.NewRun();
			// The share flow runs against a local game server started for this test and stopped in
			// the finally block.
			Engine.ServerBase = "http://127.0.0.1:" + server.Port;
			ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
			Die();
			string shared = Play.Do("tap noButton", "wait 2", "tap shareButton", "wait 2", "show");
			// The text names the death, the depth and the score, and the share carries a picture.
			Assert.Matches("share sheet: I (was stabbed|exploded|drowned in lava|was pierced by an arrow|was impaled by a spike) on depth 1 and scored 0 in .* \\(with a picture\\)", shared);
			Assert.Contains("closeButton retryButton shareButton", shared);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void TheRatePromptComesOnTheThirtiethResult()
	{
		Play.NewRun();
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		// This result raises the counter to 30, which brings up the prompt.
		ObscuredPrefs.SetInt("rateCounter", 29);
		Die();
		string asked = Play.Do("tap noButton", "wait 2", "show");
		Assert.Contains("dialog: Rate the game - Enjoying the game? Please take a moment to rate it.", asked);
		Play.Do("tap remind");
		// Choosing "remind" resets the counter to 0 and closes the dialog.
		Assert.Equal(0, ObscuredPrefs.GetInt("rateCounter"));
		Assert.DoesNotContain("dialog:", Play.Do("show"));

		ObscuredPrefs.SetInt("rateCounter", 29);
		GC.DisplayResultMenu(false);
		Play.Do("tap decline");
		Assert.True(ObscuredPrefs.GetBool("hasRated"));
		GC.DisplayResultMenu(false);
		// Declining sets `hasRated`; later results still raise the counter, from 30 to 31, but no
		// prompt is shown.
		Assert.Equal(31, ObscuredPrefs.GetInt("rateCounter"));
		Assert.Null(AndroidRateUsPopUp.Current);
	}

	[Fact]
	public void PauseBlocksActionsAndItsTogglesStopTheGameMusic()
	{
		Play.NewRun();
		// The restart button opens the pause menu.
		string paused = Play.Do("tap restartButton", "show");
		Assert.True(GC.isPause);
		Assert.Contains("quitButtonText: Quit", paused);
		Assert.Contains("musicButtonText: Music on", paused);
		Play.Do("tap shieldButton", "drag down 2");
		// While paused the drag starts no action.
		Assert.Equal(GameController.ActiveAction.idle, GC.activeAction);

		Assert.Contains("musicButtonText: Music off", Play.Do("tap musicButton", "tap soundButton", "show"));
		Assert.False(AudioController.IsPlaying("gameMusic") || AudioController.IsPlaying("desertAmbient"));
		// The sound toggle sets the Sound category volume to 0, while the music toggle stops both
		// the game music and the desert ambience.
		Assert.Equal(0f, AudioController.GetCategoryVolume("Sound"));
		Play.Do("tap musicButton");
		Assert.True(AudioController.IsPlaying("gameMusic") && AudioController.IsPlaying("desertAmbient"));
		// Both toggles are saved, so music is back on while sound stays off.
		Assert.True(ObscuredPrefs.GetBool("music") && !ObscuredPrefs.GetBool("sound"));

		Play.Do("tap resumeButton");
		Assert.False(GC.isPause);
		Assert.Contains("action shield", Play.Do("tap shieldButton", "show"));

		Play.Do("tap restartButton", "tap quitButton", "wait 1");
		Assert.Equal("MainScene", Play.Scene);
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
	}

	[Fact]
	public void BackClosesPauseElseOpensItElseQuitsFromAResultOrTheOdyseePanel()
	{
		Play.NewRun();
		Play.Do("back");
		Assert.True(GC.isPause);
		Play.Do("back");
		Assert.False(GC.isPause);
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		Die();
		// On the result screen the back key returns to the main menu.
		Play.Do("tap noButton", "wait 2", "back", "wait 1");
		Assert.Equal("MainScene", Play.Scene);

		Play.Do("tap odyseeButton", "wait 4");
		Assert.NotNull(GameObject.Find("OdysseeMenu"));
		Play.Do("back", "wait 1");
		Assert.Equal("MainScene", Play.Scene);
	}

	[Fact]
	public void ContinueResumesTheSavedRunOrDeletesIt()
	{
		Play.NewRun("expert");
		string played = Play.Do("tap shieldButton", "drag down 2", "wait 3", "show");
		Assert.Contains("depthText: 1/10", played);
		string offer = Play.Launch(false);
		Assert.Contains("descText: You have an unfinished run. Continue where you left off?", offer);
		string resumed = Play.Do("tap okButton", "wait 2", "show");
		Assert.Equal("GameScene", Play.Scene);
		// The resumed board equals the saved one except for the pending action, which comes back
		// as idle.
		Assert.Equal(Board(played).Replace("action shield", "action idle"), Board(resumed));
		Assert.Equal("expert", ObscuredPrefs.GetString("gameMode"));
		// The resumed run keeps the expert mode and its 17 depths.
		Assert.Equal(17, GC.maxDepth);

		Play.Launch(false);
		// Closing the continue offer deletes the save, so the next launch shows the plain menu.
		Play.Do("tap closeButton", "wait 1");
		Assert.Equal("MainScene", Play.Scene);
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		Assert.Contains("buttons: normalButton", Play.Launch(false));
	}

	[Fact]
	public void EveryUnitKindComesBackFromASavedRun()
	{
		Play.NewRun();
		Play.Do("tap shieldButton", "drag down 2", "wait 3");
		GameState state = JsonConvert.DeserializeObject<GameState>(ObscuredPrefs.GetString("gameState"));
		// Every unit is removed from the saved floor before each kind is placed by hand.
		foreach (TileData t in state.tiles) t.hasUnit = false;
		// Only plain floor tiles are used, without an exit, rune or crack.
		TileData[] floor = state.tiles.Where(t => t.tileType == (int)Tile.Type.floor && !t.isExit && !t.hasRune && !t.isCracked).ToArray();
		// Every kind a saved run can hold (mimics come only in the daily, which is never saved), and a bomb thrown by the bomber.
		Unit.UnitType[] kinds = System.Enum.GetValues(typeof(Unit.UnitType)).Cast<Unit.UnitType>().Where(k => k != Unit.UnitType.enemyMimic).ToArray();
		for (int i = 0; i < kinds.Length; i++)
		{
			// Each kind goes on every second free floor tile, with IDs from 50 up, so the floor
			// needs at least twice as many such tiles as kinds, minus one.
			TileData t = floor[i * 2];
			t.hasUnit = true;
			t.unitType = (int)kinds[i];
			t.unitID = 50 + i;
			if (kinds[i] == Unit.UnitType.bomb)
			{
				// The placed bomb points back at the tile given to the bomber kind and has a timer
				// of 1.
				TileData bomber = floor[2 * System.Array.IndexOf(kinds, Unit.UnitType.enemyBomb)];
				t.bombUnitTimer = 1;
				t.bombThrownByX = bomber.x;
				t.bombThrownByY = bomber.y;
			}
		}
		state.playerData.hasShield = false;
		ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(state));
		ObscuredPrefs.Save();

		Play.Launch(false);
		string shown = Play.Do("tap okButton", "wait 2", "show");
		// Keeps only the printed grid rows, those starting with a space, a digit and a space, so
		// each kind's symbol is searched only on the board.
		string rows = string.Concat(shown.Split('\n').Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^ [0-9] ")));
		foreach (char c in "@S*Bmabrhwfkol") Assert.Contains(c.ToString(), rows);
		// The save the restored board makes at its first turn.
		GameState again = JsonConvert.DeserializeObject<GameState>(SaveStateManager.Instance.saveJson);
		// Lists each unit as position, kind and ID, adding the timer and thrower for kind 2, so
		// the restored save can be compared with the written one.
		string Units(GameState g) => string.Join(" ", g.tiles.Where(t => t.hasUnit).Select(t => t.x + "," + t.y + ":" + t.unitType + "#" + t.unitID + (t.unitType == 2 ? " timer " + t.bombUnitTimer + " by " + t.bombThrownByX + "," + t.bombThrownByY : "")));
		Assert.Equal(Units(state), Units(again));
		Assert.False(again.playerData.hasShield);
	}
}
