/*
 * Exercises the Google Play side through the emulated GooglePlayManager and connection: the trophy
 * scene's leaderboard listing, the login popup, automatic submission after a login, three
 * achievements reported during play, and the gate on repeated board requests. WinNormalRun,
 * Unlocked and Place are shared helpers. WinNormalRun puts the run on its last floor before
 * clearing it, so the clear counts as a win. Login state lives in prefs and the connection state,
 * so several tests log in or out, relaunch in the same data folder and check what the next result
 * does. Achievement unlocks are read right after the triggering kill or leap.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// Trophies and Google Play: the trophy scene, login and logout, achievements, the board request.
public class TrophyTests
{
	static GameController GC => GameController.Instance;

	/// <summary>
	/// An achievement's id is "achievement_" followed by the enum member's name.
	/// </summary>
	static bool Unlocked(HighscoreAchievementManager.AchievementType type) => GooglePlayManager.Instance.IsAchievementUnlocked("achievement_" + type);

	/// A normal run won on its last floor: every enemy killed, then the player's turn ends and the
	/// game's own turn loop finds the floor cleared and shows the result.
	static string WinNormalRun()
	{
		Play.Do("tap normalButton", "wait 4");
		// Jumping to maxDepth makes this clear the final floor, so it ends the run as a win.
		GC.depth = GC.maxDepth;
		foreach (Unit u in GC.units.Where(u => u.isEnemy).ToList()) GC.StartCoroutine(GC.CoKillUnit(u, Unit.DeathType.melee));
		GC.player.isBusy = false;
		return Play.Do("wait 6", "show");
	}

	[Fact]
	public void TheTrophySceneListsTheSubmittedScoreAndClosesToTheMenu()
	{
		Play.ToMenu();
		// Without a login, the win result offers a login button; tapping it then submits the
		// score, which the trophy list shows.
		Assert.Contains("loginButton", WinNormalRun());
		Play.Do("tap loginButton", "tap closeButton", "wait 2");
		string trophies = Play.Do("tap trophyButton", "wait 2", "show");
		Assert.Equal("TrophyScene", Play.Scene);
		// 210001: a win at depth 10 with a best chain of 1.
		Assert.Contains("rankText: 1.\n  scoreText: 1\n  playerText: player\n  depthText: 10", trophies);
		Play.Do("tap closeButton", "wait 2");
		Assert.Equal("MainScene", Play.Scene);
	}

	[Fact]
	public void AfterALoginTheNextLaunchSubmitsTheResultWithoutAsking()
	{
		Play.ToMenu();
		Play.Do("tap androidLogin", "tap GPButton", "tap closeButton");
		Play.Launch(false);
		// With the earlier login kept, the win is submitted without a login button, and the
		// normal-mode completion is unlocked.
		Assert.DoesNotContain("loginButton", WinNormalRun());
		Assert.True(Unlocked(HighscoreAchievementManager.AchievementType.completeNormal));
		Play.Do("tap closeButton", "wait 2");
		Assert.Contains("playerText: player", Play.Do("tap trophyButton", "wait 2", "show"));
	}

	[Fact]
	public void TheLoginPopupLogsInAndOutAndALogoutKeepsTheNextResultOffTheBoard()
	{
		Play.ToMenu();
		Assert.Contains("GPButtonText: Login", Play.Do("tap androidLogin", "show"));
		Assert.Contains("GPButtonText: Logout", Play.Do("tap GPButton", "show"));
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Assert.Contains("GPButtonText: Login", Play.Do("tap GPButton", "show"));
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
		// Logging out sets this flag, so the next launch stays disconnected; its win neither asks
		// to log in nor reaches the board.
		Assert.True(ObscuredPrefs.GetBool("androidDisableAutoLogin"));
		Play.Do("tap closeButton");
		Play.Launch(false);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
		Assert.DoesNotContain("loginButton", WinNormalRun());
		Play.Do("tap closeButton", "wait 2");
		Assert.Contains("No highscores yet", Play.Do("tap trophyButton", "wait 2", "show"));
	}

	[Fact]
	public void TheFlyingLeapTheLureAndAChainOfTenAreReported()
	{
		Play.ToMenu();
		Play.Do("tap androidLogin", "tap GPButton", "tap closeButton", "tap expertButton", "wait 4");
		// A flyer over lava next to a tile two rows above the player: the stun leap there grounds it.
		Tile[] floor = GC.grid.Cast<Tile>().Where(t => t.type == Tile.Type.floor && !t.hasRune && t.unit == null).ToArray();
		// t is the leap target, p the tile two rows above it where the player will stand, and l a
		// free lava tile touching t, diagonals included; First throws if the seeded expert floor
		// has no such trio.
		var spot = (from t in floor
					from p in floor.Where(p => p.x == t.x && p.y == t.y + 2)
					from l in GC.grid.Cast<Tile>().Where(l => l.type == Tile.Type.lava && l.unit == null && Mathf.Abs(l.x - t.x) <= 1 && Mathf.Abs(l.y - t.y) <= 1)
					select new { t, p, l }).First();
		Place(GC.player, spot.p);
		Place(GC.units.First(u => u.unitType == Unit.UnitType.enemyFlying), spot.l);
		// The leap lands on t next to the flyer placed over lava.
		Play.Do("tap leapButton", "tap " + spot.t.x + " " + spot.t.y, "wait 3");
		Assert.True(Unlocked(HighscoreAchievementManager.AchievementType.flyingLeap));
		// A ram killed while the enemies act.
		while (GC.isPlayerTurn) Engine.Run(0.1f);
		Unit ram = GC.units.First(u => u.unitType == Unit.UnitType.enemyRam);
		GC.StartCoroutine(GC.CoKillUnit(ram, Unit.DeathType.spike));
		Assert.True(Unlocked(HighscoreAchievementManager.AchievementType.lure));
		Assert.False(Unlocked(HighscoreAchievementManager.AchievementType.killChain));
		// The tenth chained kill (three kills fill the meter first).
		GC.killChain = 3;
		GC.chainedKills = 9;
		// Any living enemy serves; the kill kind is spike, as for the ram.
		GC.StartCoroutine(GC.CoKillUnit(GC.units.First(u => u.isEnemy && !u.isDead), Unit.DeathType.spike));
		Assert.True(Unlocked(HighscoreAchievementManager.AchievementType.killChain));
	}

	/// <summary>
	/// Moves a unit only in the grid's bookkeeping: its old tile is emptied, the new tile takes it
	/// and its coordinates follow; the transform is left as it is.
	/// </summary>
	static void Place(Unit u, Tile t)
	{
		GC.grid[u.x, u.y].unit = null;
		t.unit = u;
		u.x = t.x;
		u.y = t.y;
	}

	[Fact]
	public void AConnectionResultOutsideTheTrophySceneIsIgnored()
	{
		Play.ToMenu();
		AndroidHighscoreManager manager = new GameObject().AddComponent<AndroidHighscoreManager>();
		// Connecting while the menu is the active scene changes the connection state but does not
		// set authBefore.
		manager.Init();
		Engine.Run(0.1f);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Assert.False(ObscuredPrefs.GetBool("authBefore"));
	}

	[Fact]
	public void TheBoardMayBeRequestedAgainAfterEachAnswer()
	{
		Play.ToMenu();
		Play.Do("tap trophyButton", "wait 2");
		TrophyController trophy = Object.FindObjectOfType<TrophyController>();
		trophy.RequestHighscore(TrophyController.LeaderBoardType.scoreNormal);
		// A request blocks further requests until its answer arrives, which the short engine run
		// delivers.
		Assert.False(trophy.canRequestLeaderBoard);
		Engine.Run(0.1f);
		Assert.True(trophy.canRequestLeaderBoard);
		GooglePlayConnection.Instance.Disconnect();
		// After a disconnect the request fails, yet the gate still reopens and the scene shows the
		// error text.
		trophy.RequestHighscore(TrophyController.LeaderBoardType.scoreNormal);
		Engine.Run(0.1f);
		Assert.True(trophy.canRequestLeaderBoard);
		Assert.Contains("errorText: The leaderboard could not be loaded.", Play.Do("show"));
	}
}
