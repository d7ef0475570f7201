using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// A normal or expert run on the board: its floors, the hero's actions, the enemy turn, death and the
/// save each turn, and the rules they rest on.
public class BoardTests
{
	static GameController GC => GameController.Instance;

	/// The board's ten rows as `show` prints them.
	static string[] Rows(string shown)
	{
		return shown.Split('\n').Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^ [0-9] ")).Select(l => l.Substring(3)).ToArray();
	}

	static char At(string shown, int x, int y) { return Rows(shown)[y][x]; }

	static int Count(string shown, string letters) { return string.Concat(Rows(shown)).Count(letters.Contains); }

	/// Plays the commands, then waits until it is the hero's move again.
	static string Turn(params string[] commands)
	{
		string shown = Play.Do(commands.Concat(new[] { "show" }).ToArray());
		for (int i = 0; i < 20 && !shown.Contains("(your move)"); i++) shown = Play.Do("wait 0.5", "show");
		return shown;
	}

	const string Kinds = "@player Sshield *bomb menemyMelee aenemyArcher benemyBomb renemyRam henemyHook wenemyWaller fenemyFlying kenemyBlocker oenemyObstructor lenemyLeaper";

	/// A saved run of one floor, drawn as `show` draws the board (. floor  # wall  H hook wall  % spike wall
	/// with spikes on every side  ~ lava  ^v<> rune  X exit, the unit letters, and F a flyer over lava; the
	/// hero has his shield unless an S lies on the board; a bomb * has the given timer and was thrown by the
	/// bomber b), continued at the next launch as a player does, so the game's own GameStateCreator lays it out.
	static string Load(string[] rows, int health = 3, int bombTimer = 1)
	{
		Play.Launch();
		var state = new GameState();
		state.gameData.playerHealth = health; state.gameData.depth = 1; state.gameData.maxDepth = 10;
		state.gameData.canLeapStun = true; state.gameData.ID = 500; state.gameData.retryJson = "empty";
		state.playerData.hasShield = !rows.Any(r => r.Contains('S'));
		int bomber = string.Concat(rows).IndexOf('b');
		for (int y = 0; y < 10; y++)
			for (int x = 0; x < 10; x++)
			{
				char c = rows[y][x];
				var t = new TileData { ID = y * 10 + x + 1, x = x, y = y, tileType = (int)("#H%".Contains(c) ? Tile.Type.wall : c == '~' ? Tile.Type.lava : Tile.Type.floor) };
				t.isHookWall = c == 'H';
				t.isSpikeWall = t.hasSpikesTop = t.hasSpikesBottom = t.hasSpikesLeft = t.hasSpikesRight = c == '%';
				t.hasRune = "^v<>".Contains(c);
				t.runeDir = "^v<>".IndexOf(c);
				t.isExit = c == 'X';
				// F: a flyer over lava.
				if (c == 'F') { t.tileType = (int)Tile.Type.lava; c = 'f'; }
				string kind = Kinds.Split(' ').FirstOrDefault(k => k[0] == c);
				if (kind == null) { state.tiles.Add(t); continue; }
				t.hasUnit = true;
				t.unitType = (int)System.Enum.Parse(typeof(Unit.UnitType), kind.Substring(1));
				t.unitID = 100 + t.ID;
				if (c == '*') { t.bombUnitTimer = bombTimer; t.bombThrownByX = bomber % 10; t.bombThrownByY = bomber / 10; }
				state.tiles.Add(t);
			}
		ObscuredPrefs.SetString("gameMode", "normal");
		ObscuredPrefs.SetString("gameState", JsonConvert.SerializeObject(state));
		ObscuredPrefs.Save();
		Play.Launch(false);
		return Play.Do("tap okButton", "wait 2", "show");
	}

	static Unit UnitAt(int x, int y) { return GC.grid[x, y].unit; }

	// ---- A run, as it is played ----

	[Fact]
	public void ANormalRunStartsOnDepthOneOfTenWithThreeHeartsFourRoomPartsAndALockedExit()
	{
		string shown = Play.NewRun();
		Assert.Contains("depthText: 1/10", shown);
		Assert.Contains("health 3  depth 1/10", shown);
		Assert.Contains("(your move)", shown);
		Assert.Equal(1, Count(shown, "@"));
		Assert.Equal(1 + 3, Count(shown, "mabrhwfklo"));
		Assert.Equal(1, Count(shown, "X"));
		Assert.Equal(0, Count(shown, "O"));
		// The exit is the plain floor farthest from the hero.
		Unit hero = GC.player;
		int Far(Tile t) { return (t.x - hero.x) * (t.x - hero.x) + (t.y - hero.y) * (t.y - hero.y); }
		Assert.Equal(GC.grid.Cast<Tile>().Where(t => t.type == Tile.Type.floor && !t.hasRune).Max(Far), Far(GC.levelController.exit));
		// Each 5x5 quarter of the board is one of the level parts, four different ones.
		var parts = GC.levelController.levelParts.levelParts;
		int Code(Tile t) { return t.isSpikeWall ? 3 : t.type == Tile.Type.wall ? 1 : t.type == Tile.Type.lava ? 2 : t.hasRune ? 4 : 0; }
		int[] used = new int[4];
		for (int q = 0; q < 4; q++)
			used[q] = parts.FindIndex(p => Enumerable.Range(0, 25).All(i => p[i / 5, i % 5] == Code(GC.grid[q % 2 * 5 + i % 5, q / 2 * 5 + i / 5])));
		Assert.DoesNotContain(-1, used);
		Assert.Equal(4, used.Distinct().Count());
	}

	[Fact]
	public void AnExpertRunHasOneHeartAndCountsItsDepthsSevenToSeventeenAsOneToEleven()
	{
		string shown = Play.NewRun("expert");
		Assert.Contains("depthText: 1/10", shown);
		Assert.Contains("health 1  depth 7/17", shown);
		Assert.Equal(7 + 3, Count(shown, "mabrhwfklo"));
		string next = Play.ClearFloor();
		Assert.Contains("depthText: 2/10", next);
		Assert.Contains("health 1  depth 8/17", next);
		Assert.Equal(8 + 3, Count(next, "mabrhwfklo"));
		// No enemy is placed beside the hero.
		Assert.DoesNotContain(GC.units, u => u.isEnemy && System.Math.Abs(u.x - GC.player.x) <= 1 && System.Math.Abs(u.y - GC.player.y) <= 1);
		GC.depth = 16;
		string last = Play.ClearFloor();
		Assert.Contains("depthText: 11/10", last);
		Assert.Contains("health 1  depth 17/17", last);
		Assert.NotNull(GC.chest);
	}

	[Fact]
	public void TheHudChoosesEachActionAndARefusedOneDoesNothing()
	{
		string start = Play.NewRun();
		// The seeded first floor: the hero at 8,6 above a spike wall, a ram at 7,3, a bomber at 3,2.
		Assert.Equal('@', At(start, 8, 6));
		Vector3 shieldButtonAt = GC.uiController.shieldButton.transform.localPosition;
		string refused = Play.Do("tap shieldButton", "drag down 1", "show");
		Assert.Contains("action shield  (your move)", refused);
		Assert.Equal(Rows(start), Rows(refused));

		string ring = Play.Do("tap leapButton", "show");
		// Chosen and left again, the shield button is back in its place.
		Assert.Equal(shieldButtonAt, GC.uiController.shieldButton.transform.localPosition);
		Assert.Equal(new[] { "7,4", "8,4", "6,5", "6,6", "7,8", "8,8", "9,8" }, Enumerable.Range(0, 100).Where(i => At(ring, i % 10, i / 10) == '+').Select(i => i % 10 + "," + i / 10));
		Assert.Equal(Rows(ring), Rows(Play.Do("tap 0 0", "show")));
		// The leap lands on 8,4 and stuns the ram beside it, which then lets its turn go by.
		string leapt = Turn("tap 8 4");
		Assert.Equal('@', At(leapt, 8, 4));
		Assert.Equal('r', At(leapt, 7, 3));
		Assert.Contains("chain 1", leapt);

		string thrown = Turn("tap throwButton", "drag up 2");
		Assert.Equal('S', At(thrown, 8, 2));
		Assert.Contains("buttons: restartButton hookButton throwButton dashButton leapButton", thrown);
		Assert.False(GC.player.hasShield);

		string dashed = Turn("tap dashButton", "drag up 2");
		Assert.Equal('@', At(dashed, 8, 2));
		Assert.Equal(0, Count(dashed, "S"));
		Assert.Contains("buttons: restartButton shieldButton hookButton throwButton leapButton", dashed);
		Assert.True(GC.player.hasShield);

		// The hook pulls the bomber, three tiles to the left, next to the hero.
		string hooked = Play.Do("tap hookButton", "drag left 3", "show");
		Assert.Equal('b', At(hooked, 7, 2));
		Assert.Contains("chain 2", hooked);
	}

	[Theory]
	[InlineData('m', 3, "...m@.....", 2)] [InlineData('k', 3, "...k@.....", 2)] [InlineData('a', 1, ".a..@.....", 2)]
	[InlineData('l', 3, "......l..@", 3)] [InlineData('r', 1, "........r@", 3)] [InlineData('h', 1, ".h@.......", 3)]
	[InlineData('f', 1, ".@..f.....", 3)] [InlineData('o', 1, ".oB.@.....", 3)] [InlineData('b', 2, "..b.@.....", 3)] [InlineData('w', 3, "....@.....", 3)]
	public void EachEnemyKindAttacksWhenItsCheckSaysSo(char kind, int y, string column, int health)
	{
		// The kind stands in the hero's column, y = 3 next to him; the same kind stands behind a wall in his row.
		string[] rows = {
			"..........",
			"..........",
			"..........",
			"..........",
			"....@.#.n.",
			"..........",
			"..........",
			"..........",
			"..........",
			".........X" };
		rows[y] = rows[y].Remove(4, 1).Insert(4, kind.ToString());
		Load(rows.Select(l => l.Replace('n', kind)).ToArray());
		Assert.Equal(kind != 'w', UnitAt(4, y).GetComponent<AI>().CheckIfUnitCanAttack(false));
		Assert.False(UnitAt(8, 4).GetComponent<AI>().CheckIfUnitCanAttack(false));
		// The hero's hook finds nothing to his left: his turn ends and the enemies have theirs. Melee,
		// blocker and archer wound him, the leaper and the ram knock him to the edge, the hooker pulls him
		// close, the flyer swaps places with him, the obstructor drops a barrel, the bomber throws a bomb
		// beside him, the waller only walks.
		string after = Turn("tap hookButton", "drag left 2");
		Assert.Equal(column, string.Concat(Rows(after).Select(l => l[4])));
		Assert.Equal(health, GC.playerHealth);
		Assert.Equal(kind == 'b' ? 1 : 0, Count(after, "*"));
	}

	[Fact]
	public void ClearingAFloorOpensTheExitAndBuildsTheNextDepthWithMoreEnemies()
	{
		Load(new[] {
			"..........",
			".@m~......",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			".........X" }, health: 2);
		// The last enemy is bashed into the lava: the enemy turn finds the hero alone and the exit opens.
		string kill = Play.Do("tap shieldButton", "drag right 1", "wait 1", "show");
		Assert.Equal('O', At(kill, 9, 9));
		Assert.Contains("chain 2", kill);
		string next = Play.Do("wait 5", "show");
		Assert.Contains("health 2  depth 2/10", next);
		Assert.Equal(2 + 3, Count(next, "mabrhwfklo"));
		Assert.Equal(1, Count(next, "X"));
		Assert.Contains("\"depth\":2", ObscuredPrefs.GetString("gameState"));
	}

	[Fact]
	public void EachPlayerTurnIsSaved()
	{
		Play.Launch();
		Assert.Equal("tutorial", ObscuredPrefs.GetString("gameMode"));
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		Play.NewRun();
		string first = ObscuredPrefs.GetString("gameState");
		int Hero(string json) { return JsonConvert.DeserializeObject<GameState>(json).tiles.FindIndex(t => t.hasUnit && t.unitType == (int)Unit.UnitType.player); }
		Assert.Equal(GC.player.y * 10 + GC.player.x, Hero(first));
		Turn("tap shieldButton", "drag right 1");
		string second = ObscuredPrefs.GetString("gameState");
		Assert.Equal(GC.player.y * 10 + GC.player.x, Hero(second));
		Assert.Equal(Hero(first) + 1, Hero(second));
		// The floor's first save is its retry point.
		Assert.Equal(first, GC.retryJson);
	}

	[Theory]
	[InlineData("r..@~", Unit.DeathType.lava)]
	[InlineData("r..@%", Unit.DeathType.spike)]
	[InlineData("..m@.", Unit.DeathType.melee)]
	public void TheHeroDiesAndTheRunEnds(string row, Unit.DeathType death)
	{
		Load(new[] {
			"..........",
			row + ".....",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			"..........",
			".........X" }, health: 1);
		string end = Turn("tap hookButton", "drag down 2");
		Assert.True(GC.player.isDead);
		Assert.Equal("empty", ObscuredPrefs.GetString("gameState"));
		Assert.Contains("headerText: Fallen!", end);
		ObscuredPrefs.SetBool("androidDisableAutoLogin", true);
		Assert.Contains("resultText: " + LanguageManager.GetText("result.desc.lose." + death), Play.Do("tap noButton", "wait 2", "show"));
	}

	// ---- The rules ----

	static string[] Board(string row1, string row2 = "..........")
	{
		return new[] { "..........", row1, row2, "..........", "..........", "..........", "..........", "..........", "........w.", ".........X" };
	}

	[Fact]
	public void PushChains()
	{
		// Two in a row move together: the front one with the push's whole power, the other into its place.
		Load(Board(".@mm......"));
		string pushed = Play.Do("tap shieldButton", "drag right 2", "show");
		Assert.Equal("..@m.m....", Rows(pushed)[1]);
		Assert.Contains("chain 1", pushed);
		// Against a wall the chain holds, and its last unit is stunned and lets its turn go by.
		Load(Board(".@.mm#...."));
		Assert.Equal("..@mM#....", Rows(Play.Do("tap shieldButton", "drag right 3", "show"))[1]);
		string after = Turn();
		Assert.Equal("..@mm#....", Rows(after)[1]);
		Assert.Equal(2, GC.playerHealth);
		// An unstunned blocker turns the push back: the hero is stunned and loses his next turn.
		Load(Board(".@k......."));
		Play.Do("tap shieldButton", "drag right 2");
		Assert.True(GC.player.isStunned);
		Assert.Equal(".@k.......", Rows(Turn())[1]);
		Assert.Equal(1, GC.playerHealth);
	}

	[Fact]
	public void StunAndSpikes()
	{
		// Pushed into a spike wall, an enemy dies: the push and the kill each raise the chain.
		Load(Board(".@m%......"));
		string spiked = Play.Do("tap shieldButton", "drag right 2", "show");
		Assert.Equal("..@%......", Rows(spiked)[1]);
		Assert.Contains("chain 2", spiked);
		// The thrown shield stuns what it hits and pushes it on; the stunned one lets its turn go by.
		Load(Board(".@..m....."));
		Assert.Equal(".@..SM....", Rows(Play.Do("tap throwButton", "drag right 3", "show"))[1]);
		Assert.Equal(".@..Sm....", Rows(Turn())[1]);
		Assert.Equal(3, GC.playerHealth);
	}

	[Fact]
	public void RunesSendAUnitOnAndTurn()
	{
		// Over > the push goes on with its power doubled; over v it turns down; each rune turns a quarter.
		Load(Board("@m.>.v...."));
		string shown = Play.Do("tap shieldButton", "drag right 4", "show");
		Assert.Equal(".@.v.<....", Rows(shown)[1]);
		Assert.Equal('m', At(shown, 5, 3));
		// Sent down by the rune into a unit against a wall, it still pushes with the bash's strength:
		// that unit is stunned.
		Load(Board(".@mv......", "...m......").Select((r, y) => y == 3 ? "...#......" : r).ToArray());
		Assert.Equal('M', At(Play.Do("tap shieldButton", "drag right 2", "show"), 3, 2));
	}

	[Fact]
	public void LavaKillsWhatIsNotFlying()
	{
		// Hooked across lava, an enemy drowns.
		Load(Board(".@.~m....."));
		string hooked = Play.Do("tap hookButton", "drag right 3", "show");
		Assert.Equal(".@.~......", Rows(hooked)[1]);
		Assert.Contains("chain 2", hooked);
		// A flyer over lava, stunned by the leap beside it, falls in.
		Load(Board(".@........", "....F....."));
		string leapt = Play.Do("tap leapButton", "tap 3 2", "show");
		Assert.Equal("...@~.....", Rows(leapt)[2]);
	}

	[Fact]
	public void TheHookPullsTheFirstUnitOrTheHeroToAHookWall()
	{
		Load(new[] { "..........", ".@...m....", "..........", "..........", ".H........", "..........", "..........", "..........", "..........", ".........X" });
		string pulled = Play.Do("tap hookButton", "drag right 4", "show");
		Assert.Equal(".@m.......", Rows(pulled)[1]);
		Assert.Contains("chain 1", pulled);
		Turn();
		// Down the column, the hook wall three tiles off pulls the hero to the tile before it.
		Assert.Equal('@', At(Play.Do("drag down 3", "show"), 1, 3));
		// The thrown shield is hooked back.
		Load(Board(".@..S....."));
		Play.Do("tap hookButton", "drag right 3");
		Assert.True(GC.player.hasShield);
		Assert.Equal(0, Count(Play.Do("show"), "S"));
		Assert.DoesNotContain(GC.units, u => u.unitType == Unit.UnitType.shield && !u.isDead);
	}

	[Theory]
	[InlineData(4, 7, 9)] // the ram knocks the hero onto his shield
	[InlineData(5, 2, 7)] // the ram knocks the shield into the hero
	public void AShieldThatMeetsTheHeroIsHisAgainAndLeavesTheUnits(int heroY, int shieldY, int bomberY)
	{
		string[] rows = Enumerable.Repeat("..........", 10).ToArray();
		rows[0] = "....r.....";
		rows[heroY] = "....@.....";
		rows[shieldY] = "....S.....";
		rows[bomberY] = "..b......X";
		Load(rows);
		// The bomb thrown later in the same enemy turn is the shield's pooled object again: it is
		// listed once.
		string after = Turn("tap hookButton", "drag left 2");
		Assert.True(GC.player.hasShield);
		Assert.Equal(1, Count(after, "*"));
		Assert.DoesNotContain(GC.units, u => u.unitType == Unit.UnitType.shield);
		Assert.Equal(GC.units.Count, GC.units.Distinct().Count());
	}

	[Fact]
	public void TheBombTicksEachEnemyTurnAndExplodesOnItsNeighbours()
	{
		Load(new[] { "..#m#.....", ".@*.......", "..........", "..........", "..........", "..........", "..........", "..........", "b.........", ".........X" }, bombTimer: 2);
		Unit bomber = UnitAt(0, 8);
		Assert.False(bomber.canThrowBomb);
		Turn("tap hookButton", "drag down 2");
		Assert.Equal(1, UnitAt(2, 1).GetComponent<Bomb>().bombTimer);
		string blown = Turn("drag down 2");
		Assert.Equal(2, GC.playerHealth);
		Assert.Equal("..#.#.....", Rows(blown)[0]);
		Assert.Equal('.', At(blown, 2, 1));
		Assert.True(bomber.canThrowBomb);
		// Pushed into spikes, a bomb goes off at once.
		Load(Board(".@*%......", "........b."), bombTimer: 2);
		Play.Do("tap shieldButton", "drag right 1");
		Assert.Equal(2, GC.playerHealth);
		Assert.Equal(0, Count(Play.Do("show"), "*"));
	}

	[Fact]
	public void TheChainMeterFillsToThreeThenCountsChainedKills()
	{
		Play.NewRun();
		for (int i = 0; i < 5; i++) GC.AddChainMeter(true, Vector3.zero);
		Assert.Equal(3, GC.killChain);
		Assert.Equal(2, GC.chainedKills);
		Assert.Contains("killText: 2", Play.Do("show"));
		GC.AddChainMeter(false, Vector3.zero);
		Assert.Equal(2, GC.chainedKills);
		GC.RemoveChainMeter(false);
		GC.RemoveChainMeter(false);
		Assert.Equal(1, GC.killChain);
		Assert.Equal(2, GC.chainedKills);
		GC.RemoveChainMeter(false);
		Assert.Equal(0, GC.chainedKills);
		Assert.Equal(2, GC.maxChainedKill);
		GC.AddChainMeter(true, Vector3.zero);
		GC.RemoveChainMeter(true);
		Assert.Equal(0, GC.killChain);
	}
}
