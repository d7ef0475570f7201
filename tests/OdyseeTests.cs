/*
 * Checks the seeded daily mode from the main menu: what its panel shows, that the same day always
 * builds the same floor, that only a clear reaching the goal advances the day and submits it, and
 * how quitting leaves the mode. Challenge reduces the current floor to one comparable string, so
 * "same day" and "next day" become plain string comparisons. Clear finishes a floor through the
 * game's own kill coroutine and hands control back to the turn loop. Every test starts with
 * Play.ToMenu, so the saved day number begins fresh each time.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// Odysee: one seeded floor a day with a kill chain goal.
public class OdyseeTests
{
	static GameController GC => GameController.Instance;

	/// What the seed draws: the tiles (runes, spike sides), the hero's tile, the enemies' count, kinds
	/// and tiles, and so the exit, the hearts and the goal.
	static string Challenge()
	{
		// Each tile adds its type, then its rune direction if it has one, then its four spike
		// flags if it carries a SpikeWall, followed by a space, in the grid's enumeration order.
		string tiles = string.Concat(GC.grid.Cast<Tile>().Select(t => t.type + (t.hasRune ? t.runeDir.ToString() : "")
			+ (t.GetComponent<SpikeWall>() is SpikeWall s ? "" + s.hasSpikesTop + s.hasSpikesBottom + s.hasSpikesLeft + s.hasSpikesRight : "") + " "));
		// Sorting the "kind x,y" entries keeps the string from depending on the order of the units
		// list.
		string kinds = string.Join(",", GC.units.Where(u => u.isEnemy).Select(u => u.unitType + " " + u.x + "," + u.y).OrderBy(k => k));
		return tiles + "| hero " + GC.player.x + "," + GC.player.y + " | exit " + GC.levelController.exit.x + "," + GC.levelController.exit.y + " | " + kinds + " | hearts " + GC.odyseeData.health + " | goal " + GC.odyseeData.goal;
	}

	/// Every enemy killed, with the given best chain, then the hero's turn ends and the game's own
	/// turn loop finds the floor cleared.
	static string Clear(int best)
	{
		// ToList snapshots the enemies first, so the loop does not enumerate GC.units while the
		// kills it starts may change it.
		foreach (Unit u in GC.units.Where(u => u.isEnemy).ToList()) GC.StartCoroutine(GC.CoKillUnit(u, Unit.DeathType.melee));
		// This best chain is what the day's goal is compared against: one below the goal replays
		// the day, and the goal itself advances it, as the third test shows.
		GC.maxChainedKill = best;
		// Clearing isBusy is what lets the hero's turn end, so the eight-second wait reaches the
		// turn loop's cleared-floor check.
		GC.player.isBusy = false;
		return Play.Do("wait 8", "show");
	}

	[Fact]
	public void ThePanelShowsDayGoalAndHeartsAndEmbarkStartsTheDay()
	{
		Play.ToMenu();
		string panel = Play.Do("tap odyseeButton", "wait 4", "show");
		// These are read while the panel is still up, before Embark starts play.
		int goal = GC.odyseeData.goal, hearts = GC.odyseeData.health;
		Assert.Contains("headerText: Odyssee Day 1\n", panel);
		Assert.Contains("goalText: " + goal + "\n", panel);
		OdyseeMenuController menu = Object.FindObjectOfType<OdyseeMenuController>();
		// The panel draws one full-heart icon per heart, and the run starts with that same number
		// as its health.
		Assert.Equal(hearts, menu.heartIcons.Count(h => h.CurrentSprite.name == "heartFull"));
		Assert.Equal(hearts, GC.playerHealth);
		Assert.Contains("depthText: Day 1\n", panel);
		Assert.Contains("killText: 0/" + goal + "\n", panel);
		string play = Play.Do("tap okButton", "show");
		Assert.DoesNotContain("okButtonText: Embark", play);
		Assert.Contains("(your move)", play);
		Assert.Contains("leapButton", play);
	}

	[Fact]
	public void TheSameDayIsTheSameChallenge()
	{
		Play.ToMenu();
		Play.Do("tap odyseeButton", "wait 4");
		string first = Challenge();
		Play.Do("tap closeButton", "wait 2");
		// Reseeding the global generator with a value other than Launch's 7 means equal strings
		// show the floor does not come from that generator's state when the panel opens.
		UnityEngine.Random.InitState(12345);
		Play.Do("tap odyseeButton", "wait 4");
		Assert.Equal(first, Challenge());
		// Opening and closing the panel does not advance the stored day.
		Assert.Equal(1, ObscuredPrefs.GetInt("odyseeLevel"));
	}

	[Fact]
	public void OnlyAClearAtTheGoalMovesOnAndIsSubmitted()
	{
		Play.ToMenu();
		// Logging in through the popup before opening the panel is what lets the day-2 result
		// reach the leaderboard further down.
		Play.Do("tap androidLogin", "tap GPButton", "tap closeButton", "tap odyseeButton", "wait 4", "tap okButton");
		string day1 = Challenge();
		// One kill short of the goal: the panel returns for Day 1 with an identical floor and an
		// unchanged stored level.
		Assert.Contains("headerText: Odyssee Day 1\n", Clear(GC.odyseeData.goal - 1));
		Assert.Equal(day1, Challenge());
		Assert.Equal(1, ObscuredPrefs.GetInt("odyseeLevel"));

		string day2 = Clear(GC.odyseeData.goal);
		Assert.Contains("headerText: Odyssee Day 2\n", day2);
		Assert.Contains("depthText: Day 2\n", day2);
		Assert.Equal(2, ObscuredPrefs.GetInt("odyseeLevel"));
		Assert.NotEqual(day1, Challenge());
		string board = HighscoreAchievementManager.GetBoardId(HighscoreAchievementManager.ScoreType.odysee);
		// The board answers asynchronously, hence the short engine run before reading it; the
		// single entry holds 2, the day just reached.
		GooglePlayManager.Instance.LoadTopScores(board, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 30);
		Engine.Run(0.1f);
		Assert.Equal(2, GooglePlayManager.Instance.GetLeaderBoard(board).GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).Single().LongScore);

		// Dying builds the same day again.
		day2 = Challenge();
		Play.Do("tap okButton");
		// The hero dies through the same kill coroutine used for enemies.
		GC.StartCoroutine(GC.CoKillUnit(GC.player, Unit.DeathType.melee));
		Assert.Contains("headerText: Odyssee Day 2\n", Play.Do("wait 8", "show"));
		Assert.Equal(day2, Challenge());
		Assert.Equal(2, ObscuredPrefs.GetInt("odyseeLevel"));
	}

	[Fact]
	public void QuitOnThePanelOrBackLeavesForTheMenuAndTheNextNormalGameIsNew()
	{
		Play.ToMenu();
		Play.Do("tap odyseeButton", "wait 4", "tap closeButton", "wait 2");
		Assert.Equal("MainScene", Play.Scene);
		// Leaving through the panel stores no run to resume.
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		string normal = Play.Do("tap normalButton", "wait 4", "show");
		// The normal game starts at its own first floor with 3 health, not the odysee hearts.
		Assert.Contains("depthText: 1/10\n", normal);
		Assert.Equal(3, GC.playerHealth);

		Play.Launch(false);
		// This time the panel is left with the back key rather than the close button.
		Play.Do("tap closeButton", "wait 2", "tap odyseeButton", "wait 4", "back", "wait 2");
		Assert.Equal("MainScene", Play.Scene);
		Play.Launch(false);
		Assert.Equal("MainScene", Play.Scene);
	}
}
