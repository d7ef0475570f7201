/*
 * Drives the daily run end to end against a local game server, checking the name prompt, the mimic
 * floor, score upload and listing, the once-a-day rule and the error popups. The server's clock
 * reads the mutable `now` field, so a test can move the server's time by assigning `now` before it
 * opens the menu. Scores can be seeded by encrypting an info string through the game's own upload
 * method and posting it straight to the server. `Menu` points the game's requests at this server
 * after the menu loads, and the `Nowhere` and `Answering` helpers swap in a dead or canned
 * endpoint when a test needs one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// The daily run against the test's own stand-in server, whose clock is set to noon of a fixed day.
public class DailyTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the server take any free port, which is read back through `Port`; xUnit builds a
	/// new instance per test, so each test gets its own server and clock.
	/// </summary>
	readonly GameServer.Server server = new GameServer.Server(0);
	DateTime now = new DateTime(2024, 5, 22, 12, 0, 0);

	/// <summary>
	/// The clock is a lambda over the field rather than a copied value, so later assignments to
	/// `now` (as in the theory below) reach the running server.
	/// </summary>
	public DailyTests() { server.Clock = () => now; server.Start(); }
	public void Dispose() { server.Stop(); }

	string Url => "http://127.0.0.1:" + server.Port;

	/// The main menu of a new player (or of the last one), with the game's requests sent to the test's server.
	string Menu(bool newPlayer = true)
	{
		string menu = newPlayer ? Play.ToMenu() : Play.Launch(false);
		// Set after the menu has loaded, so the requests made from here on go to this test's
		// server.
		Engine.ServerBase = Url;
		return menu;
	}

	/// <summary>
	/// Keeps the text from "board" up to just before "legend", so two screens can be compared by
	/// layout alone.
	/// </summary>
	static string Board(string show) { int i = show.IndexOf("board"); return show.Substring(i, show.IndexOf("legend") - i); }

	/// A free port with nothing listening on it.
	static string Nowhere()
	{
		// The server takes a free port and gives it up again, so the returned address refuses
		// connections and the game sees an unreachable host.
		var gone = new GameServer.Server(0);
		gone.Start();
		gone.Stop();
		return "http://127.0.0.1:" + gone.Port;
	}

	/// A server whose every answer is the given text.
	static string Answering(string text)
	{
		string url = Nowhere();
		var listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		// The loop answers every request with the same body and never stops; as a background
		// thread it does not keep the test process alive.
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				byte[] body = Encoding.UTF8.GetBytes(text);
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return url;
	}

	/// Sends a score the way ResultMenuController does: the info string, its Rijndael-256 and the escaped Base64.
	void Upload(string info)
	{
		// An uninitialized instance is enough to call the private encryption method through
		// reflection without creating the controller as a component.
		object result = FormatterServices.GetUninitializedObject(typeof(ResultMenuController));
		string sealedInfo = (string)typeof(ResultMenuController).GetMethod("EncryptRJ256", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(result, new object[] { "YOUR_32_CHARACTER_ENCRYPTION_KEY", "YOUR_32_CHARACTER_ENCRYPTION_IV_", info });
		new WebClient().DownloadString(Url + "/Hook/Daily/uploadDailyScore.php?info=" + WWW.EscapeURL(sealedInfo));
	}

	/// <summary>
	/// Asks the server for one calendar day's scores; it answers with JSON.
	/// </summary>
	string Scores(DateTime day) { return new WebClient().DownloadString(Url + "/Hook/Daily/displayDailyScores.php?year=" + day.Year + "&month=" + day.Month + "&day=" + day.Day); }

	[Fact]
	public void FirstDailyAsksANameThenStartsTheDaysMimicRun()
	{
		Menu();
		// Pressing OK with nothing typed leaves the name prompt open, which is what this screen
		// captures.
		string prompt = Play.Do("tap dailyButton", "tap okButton", "show");
		Assert.Contains("descText: Choose a name for the daily leaderboard.", prompt);
		Assert.Contains("buttons: okButton closeButton", prompt);
		string first = Play.Do("type Ann a-1!", "tap okButton", "wait 3", "show");
		Assert.Equal("GameScene", Play.Scene);
		Assert.Equal("daily", ObscuredPrefs.GetString("gameMode"));
		// The first player this server has seen is given ID 1.
		Assert.Equal("1", ObscuredPrefs.GetString("ID"));
		// Every enemy is spawned a mimic; one with a single ability takes that ability's plain kind.
		var plain = new[] { Unit.UnitType.enemyMelee, Unit.UnitType.enemyArcher, Unit.UnitType.enemyBomb, Unit.UnitType.enemyRam, Unit.UnitType.enemyHook, Unit.UnitType.enemyFlying };
		List<Unit> enemies = GameController.Instance.units.Where(u => u.isEnemy).ToList();
		Assert.All(enemies, u => Assert.True(u.unitType == Unit.UnitType.enemyMimic ? u.abilityTypes.Count == 2 : plain.Contains(u.unitType)));
		Assert.Contains(enemies, u => u.unitType == Unit.UnitType.enemyMimic);
		Play.Do("tap shieldButton", "drag left 1", "wait 2");
		Assert.True(GameController.Instance.isPlayerTurn);
		// After a full turn the saved state is still "empty", so a daily run is not written to the
		// continue slot.
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));

		// Another player the same day, with the engine's random numbers elsewhere, gets the same first floor.
		Menu();
		// Reseeding Unity's random generator before the second player starts shows that the daily
		// floor does not depend on that generator's state, because the two boards must still
		// match.
		UnityEngine.Random.InitState(99);
		Assert.Equal(Board(first), Board(Play.Do("tap dailyButton", "type Bob", "tap okButton", "wait 3", "show")));
	}

	[Fact]
	public void TheEndOfTheDailyUploadsTheRunAndListsTheDaysScores()
	{
		// The info fields are an ID, the result, depth, score, combined score, death type, player
		// name and day; Zoe's 210012 ranks above Ann's later loss on depth 1.
		Upload("7,2,10,12,210012,none,Zoe,2024-5-22");
		Menu();
		Play.Do("tap dailyButton", "type Ann", "tap okButton", "wait 3");
		GameController.Instance.playerHealth = 1;
		// With one heart left the hero alternates left and right for up to 20 turns until the
		// result menu appears.
		for (int i = 0; i < 20 && GameObject.Find("ResultMenu") == null; i++)
			Play.Do("tap shieldButton", "drag " + (i % 2 == 0 ? "left" : "right") + " 1", "wait 2");
		string result = Play.Do("wait 2", "show");
		Assert.Contains("resultHeaderText: You died", result);
		// The daily result offers no retry.
		Assert.DoesNotContain("retryButton", result);
		string rows = result.Substring(result.IndexOf("rankText: 1."));
		Assert.Contains("playerText: Zoe", rows);
		Assert.Contains("rankText: 2.", rows);
		Assert.Contains("playerText: Ann", rows);
		Assert.Contains("{\"result\":1,\"depth\":1,", Scores(now));
		Assert.Contains("\"playername\":\"Ann\"", Scores(now));
	}

	[Fact]
	public void DailyAgainTheSameDayCountsDownToMidnightAndListsTheDaysScores()
	{
		Menu();
		Play.Do("tap dailyButton", "type Ann", "tap okButton", "wait 3");
		// The run is never finished here, so the day's score is posted directly before the game is
		// relaunched for the same player.
		Upload("1,1,3,4,13004,melee,Ann,2024-5-22");
		Menu(false);
		string done = Play.Do("tap dailyButton", "wait 1", "show");
		Assert.Equal("MainScene", Play.Scene);
		// With the server clock at noon, the countdown to midnight is 12 hours less one second.
		Assert.Contains("descText: You have played today's daily. The next one starts in / 11h 59m 59s", done);
		Assert.Contains("playerText: Ann", done);
		Assert.Contains("buttons: closeButton\n", done);
		Assert.Contains("buttons: normalButton expertButton dailyButton", Play.Do("tap closeButton", "show"));
	}

	[Fact]
	public void WithoutTheServerDailyShowsNoInternetAndTheMenuStaysUsable()
	{
		Menu();
		Engine.ServerBase = Nowhere();
		string error = Play.Do("tap dailyButton", "wait 1", "show");
		Assert.Contains("errorText: The daily run needs an internet connection.", error);
		Assert.Contains("buttons: normalButton expertButton dailyButton", error);
		Assert.DoesNotContain("errorText", Play.Do("tap closeButton", "show"));
		Assert.Contains("helpButton", Play.Do("tap settingsButton", "show"));
	}

	[Fact]
	public void AFailedTimeOrIdRequestShowsTheServerError()
	{
		Menu();
		// A throwing clock makes the server fail the time request, which the game reports as the
		// server error, not as a lost connection.
		server.Clock = () => throw new InvalidOperationException("clock down");
		string error = Play.Do("tap dailyButton", "wait 1", "show");
		Assert.Contains("errorText: The server cannot be reached.", error);
		Assert.Contains("buttons: normalButton expertButton dailyButton", error);

		server.Clock = () => now;
		Play.Do("tap closeButton", "tap dailyButton", "wait 1");
		// The name prompt has opened with the time already fetched; stopping the server now makes
		// the ID request fail instead.
		server.Stop();
		error = Play.Do("type Ann", "tap okButton", "wait 1", "show");
		Assert.Equal("MainScene", Play.Scene);
		Assert.Contains("errorText: The server cannot be reached.", error);
		Assert.Contains("buttons: normalButton expertButton dailyButton", error);
		// Nothing is stored for the day when the ID request fails, so the daily is not marked as
		// played.
		Assert.Equal("", ObscuredPrefs.GetString("fixedDailyTime"));
	}

	[Fact]
	public void TheServerTimeMayEndInALineBreakAndAnyOtherAnswerIsTheServerError()
	{
		Menu();
		// A time ending in a line break is accepted and leads to the name prompt, while the HTML
		// body below is rejected as a server error.
		Engine.ServerBase = Answering("22052024120000\n");
		Assert.Contains("descText: Choose a name for the daily leaderboard.", Play.Do("tap dailyButton", "wait 1", "show"));
		Menu();
		Engine.ServerBase = Answering("<html>busy</html>");
		string error = Play.Do("tap dailyButton", "wait 1", "show");
		Assert.Contains("errorText: The server cannot be reached.", error);
		Assert.Contains("buttons: normalButton expertButton dailyButton", error);
	}

	[Fact]
	public void BackOnTheMenuClosesTheDailyErrorAndResultPopups()
	{
		Menu();
		Engine.ServerBase = Nowhere();
		Play.Do("tap dailyButton", "wait 1");
		Assert.NotNull(GameObject.Find("DailyErrorMenu"));
		Play.Do("back", "wait 1");
		Assert.Null(GameObject.Find("DailyErrorMenu"));
		Engine.ServerBase = Url;
		Play.Do("tap dailyButton", "type Ann", "tap okButton", "wait 3");
		Menu(false);
		Play.Do("tap dailyButton", "wait 1");
		Assert.NotNull(GameObject.Find("DailyResultMenu"));
		string menu = Play.Do("back", "wait 1", "show");
		Assert.Null(GameObject.Find("DailyResultMenu"));
		Assert.Contains("buttons: normalButton expertButton dailyButton", menu);
		// Back on these popups closes them and does not ask the app to quit.
		Assert.False(Engine.QuitRequested);
	}

	[Theory]
	[InlineData(0, 5, 23, 50, false, "0h 9m 59s")]
	[InlineData(-1, 23 * 60 + 50, 0, 5, true, null)]
	public void OnlyTheServersCalendarDayDecidesWhetherTheDailyIsDone(int storedDay, int storedMinutes, int hour, int minute, bool newRun, string left)
	{
		now = new DateTime(2024, 5, 22, hour, minute, 0);
		Menu();
		ObscuredPrefs.SetString("ID", "5");
		ObscuredPrefs.SetString("fixedDailyTime", new DateTime(2024, 5, 22).AddDays(storedDay).AddMinutes(storedMinutes).ToString());
		string seen = Play.Do("tap dailyButton", "wait 3", "show");
		Assert.Equal(newRun ? "GameScene" : "MainScene", Play.Scene);
		if (left != null) Assert.Contains("The next one starts in / " + left, seen);
		// Either way the stored time ends up on the server's current day.
		Assert.Equal(now.Date, Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime")).Date);
	}

	[Theory]
	[InlineData("Ann a-1!", "Anna1")]
	[InlineData("Jörg_ 2", "Jrg2")]
	[InlineData("!?", "")]
	public void TheNameIsCleanedToLettersAndDigits(string typed, string saved)
	{
		Menu();
		Play.Do("tap dailyButton", "type " + typed, "tap okButton");
		Assert.Equal(saved, ObscuredPrefs.GetString("username"));
	}

	[Fact]
	public void TheUploadInfoRoundTripsThroughTheServer()
	{
		Upload("3,1,4,7,14007,ranged,Ann,2024-5-22");
		Upload("4,2,10,15,210015,none,Bob,2024-5-22");
		// This score is for a different day and is left out of today's list, which is sorted by
		// combined score from highest down and omits the info's first field.
		Upload("5,1,2,0,12000,lava,Cy,2024-5-21");
		Assert.Equal("{\"scores\":[{\"result\":2,\"depth\":10,\"score\":15,\"combinedScore\":210015,\"deathtype\":\"none\",\"playername\":\"Bob\"},"
			+ "{\"result\":1,\"depth\":4,\"score\":7,\"combinedScore\":14007,\"deathtype\":\"ranged\",\"playername\":\"Ann\"}]}", Scores(now));
	}

	[Fact]
	public void AMimicSwitchesBetweenItsTwoAbilitiesEveryThirdTurnAndStabs()
	{
		Menu();
		Play.Do("tap dailyButton", "type Ann", "tap okButton", "wait 3");
		GameController gc = GameController.Instance;
		Unit mimic = gc.units.Single(u => u.unitType == Unit.UnitType.enemyMimic);
		Assert.Equal(new[] { Unit.AbilityType.meele, Unit.AbilityType.hook }, mimic.abilityTypes.ToArray());
		var next = new List<Unit.AbilityType>();
		string[] moves = { "left", "left", "left", "right", "left", "right", "left", "right", "left", "left", "left" };
		foreach (string dir in moves)
		{
			// Recording stops if the hero dies early; the comparison below then checks only the
			// turns that were recorded.
			if (gc.player.isDead) break;
			next.Add(mimic.GetComponent<AI>().nextAbilityType);
			Play.Do("tap shieldButton", "drag " + dir + " 1", "wait 2");
			// Waits up to ten half-second steps for the board to accept input again before the
			// next move.
			for (int i = 0; i < 10 && !gc.canTap; i++) Play.Do("wait 0.5");
		}
		var m = Unit.AbilityType.meele; var h = Unit.AbilityType.hook;
		// The ability is read before each move, so three melee turns, three hook turns and three
		// melee turns show a switch every third turn; at least seven readings are required so both
		// switches are covered.
		Assert.Equal(new[] { m, m, m, h, h, h, m, m, m }.Take(next.Count), next);
		Assert.True(next.Count >= 7);
		Assert.Contains("resultText: Stabbed to death", Play.Do("wait 3", "show"));
	}
}
