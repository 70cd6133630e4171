using System;
using UnityEngine;

// The start: settings from the environment, the game started, then one command a line on standard
// input, the screen printed after each. GAME_STORE and GAME_SERVER_SAVES are read by BridgePHP.
public static class Program
{
	public static int Main()
	{
		PlayerPrefs.file_path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.json";
		SceneBuilder game = new SceneBuilder();
		game.Start();
		Console.WriteLine(game.Render());
		string line;
		while (!Engine.quit_requested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			if (line == "quit") break;
			Console.WriteLine("> " + line);
			string error = game.Do(line);
			if (error != null) Console.WriteLine(error);
			Console.WriteLine(game.Render());
		}
		// Unity writes the prefs when the application quits; so does the host.
		PlayerPrefs.Save();
		return 0;
	}
}
