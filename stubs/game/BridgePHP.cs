// Stand-in for the game's server connection (the server is not here): the server copy of the saves is a local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class BridgePHP : MonoBehaviour
{
	public class Player { public int country_id; }

	public static BridgePHP I;
	static SN_PLATFORM? store;
	// The store build: GAME_STORE (an SN_PLATFORM name), read on first use; a test may set it.
	public static SN_PLATFORM sn
	{
		get => store ??= Enum.Parse<SN_PLATFORM>(Environment.GetEnvironmentVariable("GAME_STORE") ?? "GOOGLE_PLAY", true);
		set => store = value;
	}
	public static string sid, auth_key, save_json, save_time;
	public static bool is_loading, is_need_sync_save_progress, is_can_save_lower_progress_to_server;
	public static Dictionary<string, int> save_keys_and_values;
	public static Player player;

	public Transform www_global_loading;
	bool is_started;

	static string SavesFile() { return Environment.GetEnvironmentVariable("GAME_SERVER_SAVES") ?? "server_saves.json"; }

	// No session with the server: nobody is signed in to it.
	void Awake()
	{
		I = this;
		sid = auth_key = save_json = save_time = string.Empty;
		is_loading = is_need_sync_save_progress = is_can_save_lower_progress_to_server = false;
		save_keys_and_values = new Dictionary<string, int>();
		player = new Player();
	}

	// The server copy is compared once the main menu is up (the menu has read its prefs by then).
	void Update()
	{
		if (is_started || Menu.I == null || WindowGUI.current != Menu.I.w_main_menu) return;
		is_started = true;
		StartUser(WWW_MODE.REFRESH_PROFILE);
		if (is_need_sync_save_progress) Menu.I.CheckSaveWindow();
	}

	public void StartUser(WWW_MODE mode)
	{
		string file = SavesFile();
		if (mode == WWW_MODE.SAVE_RESULTS)
		{
			string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			File.WriteAllText(file, "{\"time\":\"" + time + "\",\"saves\":" + Menu.I.GETSaves() + "}");
			Main.DebugLog("BridgePHP: saves stored on the server at " + time);
		}
		else
		{
			save_json = save_time = string.Empty;
			is_need_sync_save_progress = false;
			if (!File.Exists(file)) return;
			string text = File.ReadAllText(file);
			JsonDocument doc = null;
			try { doc = JsonDocument.Parse(text); } catch (JsonException) { }
			using (doc)
			{
				// A copy that is not JSON differs; the whole text is its saves (they do not parse).
				string json = doc != null ? doc.RootElement.GetProperty("saves").GetRawText() : text;
				if (SameSaves(json, Menu.I.GETSaves())) return;
				save_json = json;
				save_time = doc != null ? doc.RootElement.GetProperty("time").GetString() : string.Empty;
				is_need_sync_save_progress = true;
			}
		}
	}

	// The server copy's keys are compared (the device may hold more: settings and purchases kept by a
	// sync); a key missing counts as 0; a copy that does not parse differs (CheckSaveWindow then shows no window).
	static bool SameSaves(string server_json, string device_json)
	{
		Dictionary<string, int> server;
		try { server = JsonSerializer.Deserialize<Dictionary<string, int>>(server_json); } catch (JsonException) { return false; }
		var device = JsonSerializer.Deserialize<Dictionary<string, int>>(device_json);
		foreach (string key in server.Keys)
			if (server.GetValueOrDefault(key) != device.GetValueOrDefault(key)) return false;
		return true;
	}

	public void SocialLogin()
	{
		Social.localUser.Authenticate(success =>
		{
			Main.DebugLog("BridgePHP: Google Play sign-in " + (success ? "done" : "failed"));
			if (Menu.I != null) Menu.I.GooglePlayServiceToggle(false);
		});
	}

	public void GooglePlaySignOut()
	{
		Social.localUser.SignOut();
		if (Menu.I != null) Menu.I.GooglePlayServiceToggle(false);
	}

	public void SyncAchievements() { Main.DebugLog("BridgePHP: achievements sent"); }
}
