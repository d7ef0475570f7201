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

	public static string Do(params string[] lines)
	{
		return string.Concat(lines.Select(Commands.Run));
	}

	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
