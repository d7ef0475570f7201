using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the game as start/ does, in a data folder of its own, and types commands into it.
public static class Play
{
	public static string Data;

	/// A first launch in a new data folder, or the next launch in the same one.
	public static string Launch(bool newPlayer = true, string lang = "en_US.UTF-8")
	{
		if (newPlayer) Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("LANG", lang);
		Engine.Reset();
		Engine.DataFolder = Data;
		Engine.ServerBase = null;
		UnityEngine.Random.InitState(7);
		Scenes.Register();
		Engine.LoadScene("Splash");
		return Do("wait 4", "show");
	}

	/// A launch past the tutorial, to the main menu.
	public static string ToMenu()
	{
		Launch();
		Do("wait 4");
		return Launch(false);
	}

	/// A normal (or expert) run from the main menu, at its first player turn.
	public static string NewRun(string mode = "normal")
	{
		ToMenu();
		AndroidNative.AndroidSocialGate.LastShareText = null;
		AndroidNative.AndroidRateUsPopUp.Current = null;
		return Do("tap " + mode + "Button", "wait 4", "show");
	}

	/// Every enemy falls by the game's own kill, then the hero makes a move and the turn loop finds him alone.
	public static string ClearFloor()
	{
		GameController gc = GameController.Instance;
		foreach (Unit u in gc.units.Where(u => u.isEnemy).ToList()) gc.StartCoroutine(gc.CoKillUnit(u, Unit.DeathType.melee));
		Do("tap hookButton");
		foreach (string d in new[] { "left", "right", "up", "down" })
			if (gc.canTap) Do("drag " + d + " 1");
		return Do("wait 6", "show");
	}

	public static string Do(params string[] lines)
	{
		return string.Concat(lines.Select(Commands.Run));
	}

	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
