using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host's scene builder, on a profile of its own.
public static class Play
{
	static readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	// A fresh profile (empty PlayerPrefs, no server copy), with the given secure prefs saved first as a
	// saved game would have them, then the game started on the given store build.
	public static SceneBuilder Fresh(string store = "GOOGLE_PLAY", params (string key, int value)[] prefs)
	{
		Directory.CreateDirectory(dir);
		PlayerPrefs.file_path = Path.Combine(dir, "prefs.json");
		Environment.SetEnvironmentVariable("GAME_SERVER_SAVES", Path.Combine(dir, "server.json"));
		File.Delete(PlayerPrefs.file_path);
		File.Delete(Path.Combine(dir, "server.json"));
		Engine.Reset();
		foreach (var (key, value) in prefs) Main.SET_SecurePlayersPrefs(key, value);
		PlayerPrefs.Save();
		return Again(store);
	}

	// A profile with progress: the notifications question answered, then the given prefs.
	public static SceneBuilder WithProgress(params (string key, int value)[] prefs)
	{
		var all = new (string, int)[prefs.Length + 1];
		all[0] = ("is_notifications", 1);
		prefs.CopyTo(all, 1);
		return Fresh("GOOGLE_PLAY", all);
	}

	// The game started again on the same profile.
	public static SceneBuilder Again(string store = "GOOGLE_PLAY")
	{
		Environment.SetEnvironmentVariable("GAME_STORE", store);
		return SceneBuilder.Boot();
	}

	// Taps each button in turn; a missing button fails the test.
	public static string Taps(this SceneBuilder game, params string[] commands)
	{
		foreach (string c in commands) Assert.Null(game.Do(c));
		return game.Render();
	}

	public static string Window => WindowGUI.current != null ? WindowGUI.current.name : null;
	public static string Child => WindowGUI.current_child != null ? WindowGUI.current_child.name : null;
}
