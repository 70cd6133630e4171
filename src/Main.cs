using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// The shared game data on the _MainData prefab: the cars, the global state flags, the prefs
// helpers, scene loading and the log/analytics output.
public class Main : MonoBehaviour
{
	public static Main I;

	public Car[] cars;

	public static int current_car_id = 0;
	public static Level current_level;
	public static int current_level_clicks = 0;
	public static GameObject instance_car;
	public static Transform instance_projector;

	public static bool isSound = true;
	public static bool isMusic = true;
	public static bool isFPS = false;
	public static bool isLogs = false;
	public static bool isTouch = true;
	public static bool isJoystick = false;
	public static bool isTiltWithButtons = false;
	public static bool isCaptureVideo = false;
	public static bool isBlockInputThenLoadingLevel = false;
	public static GFX GraphicsQuality = GFX.HIGH;
	public static float aspect_ratio = 16f / 9f;
	public static float start_realtime = 0;

	// Lines of the on-screen log (Menu.test_logs) kept while logs are on.
	const int max_log_lines = 12;
	const string hash_salt = "prefs_7f3a";

	void Awake()
	{
		I = this;
		current_car_id = Car.GetLastCarID();
		if (cars != null && (current_car_id < 0 || current_car_id >= cars.Length)) current_car_id = 0;
		UpdateAspectRatio();
	}

	#region PlayerPrefs
	// A secure int is kept readable under its own key, with a keyed hash of key and value under
	// key + "_h"; a value whose hash does not match (edited by hand) reads as the default.
	static string Hash(string key, int value)
	{
		byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(hash_salt + key + "=" + value));
		return Convert.ToHexString(h, 0, 8);
	}

	public static int GET_SecurePlayersPrefs(string key, int default_value = 0)
	{
		if (!PlayerPrefs.HasKey(key)) return default_value;
		int value = PlayerPrefs.GetInt(key, default_value);
		return PlayerPrefs.GetString(key + "_h", "") == Hash(key, value) ? value : default_value;
	}

	public static void SET_SecurePlayersPrefs(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.SetString(key + "_h", Hash(key, value));
	}

	public static bool HAS_KeyPlayersPrefs(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DELETE_KeyPlayerPrefs(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key + "_h");
	}

	public static void DELETE_ALLPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}

	public static int GET_NormalPlayersPrefsInt(string key, int default_value = 0)
	{
		return PlayerPrefs.GetInt(key, default_value);
	}

	public static void SET_NormalPlayersPrefsString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
	#endregion

	#region Scenes and screen
	// Input stays blocked until Menu.SceneLoaded clears the flag. A load back from a race
	// (is_clear_memory) also frees the race's garbage.
	public static void LoadLevel(string name, bool is_clear_memory = false)
	{
		isBlockInputThenLoadingLevel = true;
		if (is_clear_memory) GC.Collect();
		SceneManager.LoadScene(name);
	}

	public static void LoadLevel(int build_index, bool is_clear_memory = false)
	{
		isBlockInputThenLoadingLevel = true;
		if (is_clear_memory) GC.Collect();
		SceneManager.LoadScene(build_index);
	}

	public static void UpdateAspectRatio()
	{
		if (Screen.height > 0) aspect_ratio = (float)Screen.width / Screen.height;
	}

	// Wraps the words so that a line holds at most width * 4 characters (the menu's text size
	// gives about four characters per world unit); given line breaks are kept.
	public static void SetText(TextMesh tm, string text, float width)
	{
		if (tm == null) return;
		if (string.IsNullOrEmpty(text)) { tm.text = string.Empty; return; }
		int max_chars = Mathf.Max(1, (int)(width * 4));
		StringBuilder sb = new StringBuilder();
		string[] paragraphs = text.Replace("\r\n", "\n").Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0) sb.Append('\n');
			int line_len = 0;
			foreach (string word in paragraphs[p].Split(' '))
			{
				if (word.Length == 0) continue;
				if (line_len > 0 && line_len + 1 + word.Length > max_chars)
				{
					sb.Append('\n');
					line_len = 0;
				}
				else if (line_len > 0)
				{
					sb.Append(' ');
					line_len++;
				}
				sb.Append(word);
				line_len += word.Length;
			}
		}
		tm.text = sb.ToString();
	}
	#endregion

	#region Race start
	// A race scene may hold the winter decoration "DeadMoroz" (a zombie Father Frost); it stays
	// only on a winter track and is taken away on the others.
	public void CheckDeadMoroz()
	{
		GameObject moroz = GameObject.Find("DeadMoroz");
		if (moroz == null || current_level == null) return;
		LvlSetting setting = current_level.is_random_lvl ? (LvlSetting)current_level.GetRandomSetting() : current_level.lvl_setting;
		moroz.SetActive(setting == LvlSetting.LVL_WINTER);
	}
	#endregion

	#region Logs
	// Every message goes to the console; with logs on (cheats) it is also shown in the menu's
	// on-screen log.
	public static void DebugLog(string message)
	{
		Debug.Log(message);
		ShowOnScreen(message);
	}

	public static void DebugLogError(string message)
	{
		Debug.LogError(message);
		ShowOnScreen("ERROR: " + message);
	}

	static void ShowOnScreen(string message)
	{
		if (!isLogs || Menu.I == null) return;
		List<string> lines = Menu.I.test_logs_list;
		lines.Add(message);
		if (lines.Count > max_log_lines) lines.RemoveRange(0, lines.Count - max_log_lines);
		if (Menu.I.test_logs != null)
		{
			Menu.I.test_logs.gameObject.SetActive(true);
			Menu.I.test_logs.text = string.Join("\n", lines);
		}
	}
	#endregion

	#region Analytics (no analytics service: each event is written to the log)
	static void Analytics(string ev, string data)
	{
		Debug.Log("analytics: " + ev + (string.IsNullOrEmpty(data) ? string.Empty : " " + data));
	}

	public static void AnalyticsAddCoins(int value, string item_type, string item_id) { Analytics("AddCoins", value + " " + item_type + " " + item_id); }
	public static void AnalyticsDecreaseCoins(int value, string item_type, string item_id) { Analytics("DecreaseCoins", value + " " + item_type + " " + item_id); }
	public static void AnalyticsLevel(LevelStatus status, int value, bool is_ghost)
	{
		Analytics("Level" + status, "level " + (current_level != null ? current_level.id : -1) + " car " + current_car_id + " value " + value + " ghost " + is_ghost);
	}
	public static void AnalyticsShowSaveFuelWindow(int fuel_used_perc) { Analytics("ShowSaveFuelWindow", fuel_used_perc + "%"); }
	public static void AnalyticsResetProfile(int levels_with_points) { Analytics("ResetProfile", "levels " + levels_with_points); }
	public static void AnalyticsSyncProfile(string source) { Analytics("SyncProfile", source); }
	public static void AnalyticsPromo(string promo_name) { Analytics("Promo", promo_name); }
	public static void AnalyticsAdmobClick(string panel_name) { Analytics("AdmobClick", panel_name); }
	public static void AnalyticsDonateButtonClick() { Analytics("DonateButtonClick", null); }
	#endregion
}
