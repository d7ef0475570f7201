// The start: plays the host's part for the game's scripts. It builds the first scene, runs the frame loop
// of the stand-in engine, reads typed commands from stdin (one a line) and prints the screen as text.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadScene("Splash");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try { Console.Write(Commands.Run(line)); }
			catch (Exception e) { Console.WriteLine("error: " + e); }
		}
		return 0;
	}
}

public static class Commands
{
	/// Runs one typed command and returns what it prints.
	public static string Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		string said = "";
		switch (w[0])
		{
			case "show": return View.Show();
			case "wait": Engine.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); return "";
			case "quit": Application.Quit(); return "";
			case "tap":
				said = w.Length == 3 && int.TryParse(w[1], out int x) && int.TryParse(w[2], out int y) ? Finger.TapTile(x, y) : Finger.TapButton(string.Join(" ", w.Skip(1)));
				break;
			case "drag": said = Finger.Drag(w[1], int.Parse(w[2])); break;
			case "type": said = Finger.Type(line.Trim().Substring(4).Trim()); break;
			case "back": Engine.PressKey(KeyCode.Escape); break;
			default: return "unknown command: " + w[0] + " (show, tap NAME, tap X Y, drag DIR N, type TEXT, back, wait S, quit)\n";
		}
		Engine.Run(1f);
		return said;
	}
}
