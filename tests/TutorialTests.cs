/*
 * Checks the tutorial by replaying moves recorded in data/tutorial.txt, one command per line,
 * through Play.Do. PlayTo launches a new player and feeds those moves until the tutorial's step
 * counter reaches the wanted step, so each gate test begins exactly at its step and then tries
 * wrong and right inputs. Other tests play the whole file, reopen the tutorial from settings, and
 * spawn the pooled arrow directly to check that it bounces again after reuse.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// The tutorial: its steps, each kind of gate, and its end in a normal run.
public class TutorialTests
{
	/// <summary>
	/// Read once when the class is first used, from the data folder beside the test binaries.
	/// </summary>
	static readonly string[] Moves = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "tutorial.txt"));

	static int Step => GameController.Instance.tutorialController.tutorialStep;

	/// Plays the moves of a whole tutorial until the given step is reached.
	static void PlayTo(int step)
	{
		Play.Launch();
		foreach (string move in Moves)
		{
			// The step is checked before each move, so playing stops as soon as the step is
			// reached and never runs past it.
			if (Step == step) return;
			Play.Do(move);
		}
		// This fails if the file's moves run out before the step is reached.
		Assert.Equal(step, Step);
	}

	[Fact]
	public void TheWholeTutorialEndsInANormalRun()
	{
		string first = Play.Launch();
		Assert.Contains("Welcome", first);
		string seen = Play.Do(Moves.Take(4).Concat(new[] { "show" }).ToArray());
		Assert.Contains("arrow: points at", seen);
		Play.Do(Moves);
		Assert.Equal("normal", ObscuredPrefs.GetString("gameMode"));
		Assert.Equal(1, GameController.Instance.depth);
		// The tutorial hands over to the first normal floor with four enemies.
		Assert.Equal(4, GameController.Instance.units.Count(u => u.isEnemy));
		Play.Launch(false);
		// A relaunch after the tutorial shows the splash scene, which the close button leaves for
		// the menu.
		Assert.Equal("Splash", Play.Scene);
		Play.Do("tap closeButton", "wait 3");
		Assert.Equal("MainScene", Play.Scene);
	}

	[Fact]
	public void SettingsReplaysTheTutorial()
	{
		Play.ToMenu();
		Play.Do("tap settingsButton", "tap tutorialButton", "wait 4");
		Assert.Equal("GameScene", Play.Scene);
		Assert.Contains("Welcome", Play.Do("show"));
	}

	[Fact]
	public void AButtonStepTakesOnlyItsButton()
	{
		PlayTo(2);
		Assert.Contains("arrow: points at shieldButton", Play.Do("show"));
		Play.Do("tap hookButton");
		Assert.Equal(2, Step);
		Play.Do("tap shieldButton");
		Assert.Equal(3, Step);
	}

	[Fact]
	public void AnArrowTakenAgainFromThePoolBouncesAnewJustAboveItsNewPlace()
	{
		Play.Launch();
		PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["Pool"];
		TutorialArrow arrow = pool.Spawn("TutorialArrow").GetComponent<TutorialArrow>();
		arrow.PointTo();
		// Put back in the pool halfway up its first bounce, and taken out again elsewhere as the next step does.
		Play.Do("wait 0.3");
		pool.Despawn(arrow.transform, pool.transform);
		Assert.Same(arrow, pool.Spawn("TutorialArrow").GetComponent<TutorialArrow>());
		arrow.transform.position = new Vector3(0f, -500f, 0f);
		arrow.PointTo();
		for (int i = 0; i < 12; i++)
		{
			Play.Do("wait 0.25");
			// Each sample over three seconds keeps the arrow between its new base and 50 units
			// above it, so the bounce starts from the new place, not the old one.
			Assert.InRange(arrow.transform.position.y, -500.01f, -449.99f);
		}
	}

	[Fact]
	public void ADragStepTakesOnlyItsDirectionAndLength()
	{
		PlayTo(6);
		Play.Do("drag right 3", "wait 1");
		Assert.Equal(6, Step);
		// A drag that is too long or in the wrong direction leaves step 6 unchanged; only two
		// tiles to the right passes it.
		Play.Do("drag left 2", "wait 1");
		Assert.Equal(6, Step);
		Play.Do("drag right 2", "wait 3");
		Assert.True(Step > 6);
	}

	[Fact]
	public void ALeapStepTakesOnlyItsTileAndAKillStepWaitsForTheKill()
	{
		PlayTo(8);
		// Waiting alone does not pass step 8.
		Play.Do("wait 5");
		Assert.Equal(8, Step);
		PlayTo(22);
		// Tile 7,6 is not the step's tile, so the step stays at 22; 8,6 passes it.
		Play.Do("tap 7 6", "wait 1");
		Assert.Equal(22, Step);
		Play.Do("tap 8 6", "wait 2");
		Assert.True(Step > 22);
	}
}
