using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The texts in every language (on _MainData), from the table Resources/translations.txt: a
// header "key en ru ..." then one key a line, tab separated; an empty cell falls back to English,
// a missing key to the key itself. The language is the pref "lang". Scene texts that hold a key
// are translated when they appear, and again after the language changes.
public class Translate : MonoBehaviour
{
	public static Translate I;
	public static int lang_id = 0;
	public const string table_file = "translations.txt";

	public string[] langs = new string[0];
	Dictionary<string, string[]> table = new Dictionary<string, string[]>();
	// Each scene text that showed a key: the key, and the translation last put there (a text the
	// game has since changed is left alone).
	Dictionary<TextMesh, string[]> texts = new Dictionary<TextMesh, string[]>();

	void Awake()
	{
		I = this;
		LoadTable();
		lang_id = Main.GET_SecurePlayersPrefs("lang", 0);
		if (lang_id < 0 || lang_id >= langs.Length) lang_id = 0;
		SceneManager.sceneLoaded += OnSceneLoaded;
		TranslateTexts();
	}

	void LoadTable()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", table_file);
		if (!File.Exists(path))
		{
			Debug.LogError("Translate: no table at " + path);
			return;
		}
		string[] lines = File.ReadAllLines(path);
		if (lines.Length == 0) return;
		string[] header = lines[0].Split('\t');
		langs = new string[header.Length - 1];
		Array.Copy(header, 1, langs, 0, langs.Length);
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].Split('\t');
			if (cells[0].Length == 0) continue;
			string[] values = new string[langs.Length];
			for (int l = 0; l < langs.Length; l++) values[l] = l + 1 < cells.Length ? cells[l + 1].Replace("\\n", "\n") : string.Empty;
			table[cells[0]] = values;
		}
	}

	public string DoTranslate(string key)
	{
		string[] values;
		if (key == null || !table.TryGetValue(key, out values)) return key;
		if (lang_id < values.Length && values[lang_id].Length > 0) return values[lang_id];
		return values[0].Length > 0 ? values[0] : key;
	}

	public void SwitchLang()
	{
		lang_id = langs.Length > 0 ? (lang_id + 1) % langs.Length : 0;
		Main.SET_SecurePlayersPrefs("lang", lang_id);
		TranslateTexts();
		// The settings labels that the menu writes itself.
		if (Menu.I != null) Menu.I.ShowSettings(false);
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		TranslateTexts();
	}

	void TranslateTexts()
	{
		foreach (TextMesh tm in FindObjectsOfType<TextMesh>(true))
		{
			if (!texts.ContainsKey(tm) && tm.text != null && table.ContainsKey(tm.text)) texts[tm] = new string[] { tm.text, null };
		}
		List<TextMesh> gone = new List<TextMesh>();
		foreach (KeyValuePair<TextMesh, string[]> item in texts)
		{
			if (item.Key == null) { gone.Add(item.Key); continue; }
			if (item.Value[1] != null && item.Key.text != item.Value[1]) continue;
			item.Value[1] = item.Key.text = DoTranslate(item.Value[0]);
		}
		foreach (TextMesh tm in gone) texts.Remove(tm);
		if (Menu.I != null && Menu.I.setting_lang_text_mesh != null) Menu.I.setting_lang_text_mesh.text = DoTranslate("LANG_NAME");
	}
}
