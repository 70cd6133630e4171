using UnityEngine;

// A level's point on the map. Prefs: l{i} points, l{i}att attempts, l{i}d distance, l{i}t best
// time (1/100 s), l{i}t0..t2 tasks done, l{i}p pumpkins. A point is open when the level before it
// has points (level 0 always); its stars are its done tasks; the cursor marks an open level not
// yet scored.
public class Level : MonoBehaviour
{
	public static int last_finished = -1;

	public int id;
	public int scene_id;
	public bool is_random_lvl;
	public bool is_random_lvl_test;
	public bool is_survive;
	public bool is_extreme;
	public bool is_halloween;
	public bool is_low_gravity;
	public bool is_playable_with_ghost;
	public LvlSetting lvl_setting;
	public Renderer[] stars = new Renderer[0];
	public string[] tasks = new string[0];
	// The tappable point (the child "lvl_1").
	public Renderer point_ren;
	public Transform cursor_trans;
	public int pumpkins_max = 30;
	// The level's points, read from the prefs each time (the map may not have woken the level yet).
	public int current_points { get { return GetCurrentPoints(); } }

	// A random level's car and track are drawn once per session.
	int random_car = -1;
	int random_setting = -1;

	string Key(string suffix = "")
	{
		return "l" + id + suffix;
	}

	public int GetCurrentPoints()
	{
		return Main.GET_SecurePlayersPrefs(Key(), 0);
	}

	public void SetPoints(int points)
	{
		Main.SET_SecurePlayersPrefs(Key(), points);
	}

	public int GetRaceTime() { return Main.GET_SecurePlayersPrefs(Key("t"), 0); }
	public int GetDistance() { return Main.GET_SecurePlayersPrefs(Key("d"), 0); }
	public int GetPumpkins() { return Main.GET_SecurePlayersPrefs(Key("p"), 0); }
	public int GetPumkinsMAX() { return pumpkins_max; }
	public int GetAttempts() { return Main.GET_SecurePlayersPrefs(Key("att"), 0); }
	bool IsTaskDone(int task) { return Main.GET_SecurePlayersPrefs(Key("t" + task), 0) == 1; }

	public string GetLevelName()
	{
		return Translate.I.DoTranslate("LEVEL_NAME_" + id);
	}

	// One of the cars 0..8 (the tutorial car is not drawn).
	public int GetRandomCar()
	{
		if (random_car < 0) random_car = Random.Range(0, Mathf.Max(1, Main.I.cars.Length - 1));
		return random_car;
	}

	public int GetRandomSetting()
	{
		if (random_setting < 0) random_setting = Random.Range(0, System.Enum.GetValues(typeof(LvlSetting)).Length);
		return random_setting;
	}

	bool IsOpen()
	{
		if (id == 0 || Menu.is_all_avaiable) return true;
		foreach (Level lvl in Menu.I.levels)
		{
			if (lvl.id == id - 1) return lvl.GetCurrentPoints() > 0;
		}
		return false;
	}

	public void UpdateParams()
	{
		bool is_open = IsOpen();
		int points = GetCurrentPoints();
		if (point_ren != null) point_ren.gameObject.SetActive(is_open);
		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] != null) stars[i].enabled = is_open && IsTaskDone(i);
		}
		if (cursor_trans != null) cursor_trans.gameObject.SetActive(is_open && points == 0);
	}

	// The tap on the point: it becomes the current level and the map shows its panel (with a
	// gamepad the first click only selects, the second opens the panel).
	public void Select()
	{
		if (Main.current_level != this)
		{
			Main.current_level = this;
			Main.current_level_clicks = 0;
		}
		if (Main.current_level_clicks < 2) Main.current_level_clicks++;
		Menu.I.UpdateMap();
	}

	// The sum of the points of the table levels 0..8. Points are always read from the prefs, so
	// is_refresh (which its callers pass) changes nothing.
	public static int GrandTotalPoints(bool is_refresh = false)
	{
		int total = 0;
		foreach (Level lvl in Menu.I.levels)
		{
			if (lvl.id < 0 || lvl.id > 8) continue;
			total += lvl.GetCurrentPoints();
		}
		return total;
	}
}
