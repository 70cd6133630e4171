/*
 * Checks the menus outside the garage by tapping named buttons: the first start and its
 * notifications prompt, the main menu and exit prompt, settings and their persistence,
 * achievements, help pages, the info and about screens, the level map, stored preferences,
 * back-navigation and the translation fallback. Play.Fresh with no preferences opens on the
 * notifications prompt and Play.WithProgress on the main menu. Play.Again restarts on the same
 * stored data, which is how the tests check what survives a restart. Pref reads a secure
 * preference with -5 as its default.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static bool Loaded(string name) => Engine.SceneObjects().Exists(g => g.name == name);
	static int Pref(string key) => Main.GET_SecurePlayersPrefs(key, -5);

	[Fact]
	public void Start()
	{
		var game = Play.Fresh();
		Assert.True(Loaded("garage_camera"));
		Assert.Equal("w_notifications", Play.Window);
		// The logos were the current window until the garage showed its first window.
		Assert.Same(Menu.I.w_logos, WindowGUI.last_window);
		Assert.False(Menu.I.w_logos.gameObject.activeSelf);
		game.Taps("notif_ok");
		Assert.Equal("w_main_menu", Play.Window);
		// Accepting stores is_notifications as 1, so after a restart the prompt is skipped and the
		// menu music plays.
		Assert.Equal(1, Pref("is_notifications"));
		Assert.Contains("music: menu", Play.Again().Render());
		Assert.Equal("w_main_menu", Play.Window);
	}

	[Fact]
	public void MainMenuAndBack()
	{
		var game = Play.WithProgress();
		game.Taps("main_play");
		Assert.Equal("w_map", Play.Window);
		game.Taps("map_back");
		Assert.Equal("w_main_menu", Play.Window);
		game.Taps("key Escape");
		Assert.Equal("w_exit", Play.Window);
		game.Taps("exit_cancel");
		Assert.Equal("w_main_menu", Play.Window);
		Assert.False(Engine.quit_requested);
		game.Taps("key Escape", "exit_ok");
		Assert.True(Engine.quit_requested);
	}

	[Fact]
	public void SettingsKeptAcrossARestart()
	{
		var game = Play.Fresh();
		string s = game.Taps("notif_ok", "main_settings");
		// A fresh profile starts on High graphics, with FPS off and accelerometer tilt.
		Assert.Contains("graphics_quality_label: High", s);
		Assert.Contains("fps_toggle_lamp: notification_toggle_mat_na", s);
		Assert.Contains("tilt_icon: tilt_accelerometer", s);
		Assert.Equal(GFX.HIGH, Main.GraphicsQuality);
		// The graphics toggle cycles High, Ultra, Low and back to High.
		Assert.Contains("graphics_quality_label: Ultra", game.Taps("graphics_toggle"));
		Assert.Equal(GFX.ULTRA, Main.GraphicsQuality);
		Assert.Contains("graphics_quality_label: Low", game.Taps("graphics_toggle"));
		Assert.Equal(GFX.LOW, Main.GraphicsQuality);
		Assert.Contains("graphics_quality_label: High", game.Taps("graphics_toggle"));
		// These eight taps set graphics to Ultra, FPS on, vibration off, tilt to buttons,
		// notifications off, the next language, music off and sound off.
		s = game.Taps("graphics_toggle", "fps_toggle", "vibration_toggle", "tilt_toggle", "notification_toggle", "lang_selector", "main_music", "main_sound");
		Assert.Contains("fps_toggle_lamp: notification_toggle_mat_a", s);
		Assert.Contains("vibration_toggle_lamp: notification_toggle_mat_na", s);
		Assert.Contains("notification_toggle_lamp: notification_toggle_mat_na", s);
		Assert.Contains("tilt_icon: tilt_buttons", s);
		Assert.Contains("title: Настройки", s);
		Assert.Contains("graphics_quality_label: Ультра", s);
		game.Taps("settings_close");
		Assert.Equal("w_main_menu", Play.Window);
		// Sound, music and vibration are kept inverted: 1 is off.
		Assert.Equal(new[] { 1, 1, 1, 2, 1, 1, 0, 1 }, new[] { "isSound", "isMusic", "is_vibro_enabled", "GFX", "isFPS", "isTiltWithButtons", "is_notifications", "lang" }.Select(Pref));

		// Every setting comes back after a restart, and the next graphics tap continues the cycle
		// from Ultra to Low.
		s = Play.Again().Taps("main_settings");
		Assert.Contains("music: off", s);
		Assert.False(Main.isSound);
		Assert.False(TouchSense.is_vibro_enabled);
		Assert.Contains("graphics_quality_label: Ультра", s);
		Assert.Contains("fps_toggle_lamp: notification_toggle_mat_a", s);
		Assert.Contains("vibration_toggle_lamp: notification_toggle_mat_na", s);
		Assert.Contains("tilt_icon: tilt_buttons", s);
		Assert.Contains("notification_toggle_lamp: notification_toggle_mat_na", s);
		Assert.Contains("title: Настройки", s);
		Assert.Contains("graphics_quality_label: Низкое", game.Taps("graphics_toggle"));
		Assert.Contains("music: menu", game.Taps("main_music", "main_sound", "vibration_toggle"));
		Assert.True(Main.isSound && TouchSense.is_vibro_enabled);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { "isSound", "isMusic", "is_vibro_enabled" }.Select(Pref));
	}

	[Fact]
	public void Achievements()
	{
		var game = Play.WithProgress(("a0", 1), ("a2", 1), ("a5", 1), ("a3", 0));
		// a3 is stored as 0, so only three of the eight achievements count.
		Assert.Contains("achievements_count_label: 3/8", game.Taps("main_achievements"));
		Assert.Equal("w_achiements", Play.Window);
		// The bar's x scale is 230 times the fraction done: 230 × 3 / 8 = 86.25.
		Assert.Equal(230f * 3 / 8, Menu.I.achievements_progress.localScale.x, 3);
		game.Taps("achiev_back");
		Assert.Equal("w_main_menu", Play.Window);
	}

	[Fact]
	public void HelpPages()
	{
		var game = Play.WithProgress(("h1", 1));
		string s = game.Taps("help");
		Assert.Equal("w_help", Play.Window);
		Assert.Contains("help_text_0: Hold the gas to drive forward", s);
		// The first page has no previous-page button.
		Assert.DoesNotContain("help_page_prev", s);
		Assert.Equal(6, Menu.I.help_points_container.transform.Cast<Transform>().Count());
		Assert.Contains("help_text_1: ", game.Taps("help_page_next"));
		// Page 2 is not completed yet: the page stays.
		Assert.Contains("help_text_1: ", game.Taps("help_page_next"));
		Assert.Contains("help_text_0: ", game.Taps("help_page_prev"));
		// Back on the first page, a further prev tap finds no button.
		Assert.NotNull(game.Do("help_page_prev"));
		game.Taps("help_close");
		Assert.Equal("w_main_menu", Play.Window);
	}

	[Fact]
	public void InfoAndAbout()
	{
		var game = Play.WithProgress(("isFPS", 1));
		game.Taps("main_info");
		Assert.All(Menu.I.childs_in_info, g => Assert.True(g.activeSelf));
		// The first logo tap turns logs on and stores isLogs as 1.
		game.Taps("about_main_logo");
		Assert.True(Main.isLogs);
		Assert.Equal(1, Pref("isLogs"));
		var egg = Menu.I.w_about.GetComponent<AboutEasterEgg>();
		// Counting the earlier tap, 24 taps leave the easter egg off, and the 25th enables it.
		for (int i = 1; i < 24; i++) game.Taps("about_main_logo");
		Assert.False(egg.enabled);
		game.Taps("about_main_logo");
		Assert.True(egg.enabled);
		// A second tap on main_info hides the info children again.
		game.Taps("main_info");
		Assert.All(Menu.I.childs_in_info, g => Assert.False(g.activeSelf));
	}

	[Fact]
	public void Map()
	{
		var game = Play.Fresh();
		game.Taps("notif_ok", "main_play");
		Assert.Equal("w_map", Play.Window);
		// Level 1 is still locked on a fresh profile, and level 0 shows the training panel.
		Assert.NotNull(game.Do("l1/lvl_1"));
		string s = game.Taps("l0/lvl_1");
		Assert.Contains("lvl_name: Training", s);
		Assert.Contains("tutorial_or_extreme_lvl_label: Learn how", s);
		Assert.DoesNotContain("lvl_name", game.Taps("panel_hide"));
		// With the panel hidden there is no go button. Level 0 then goes straight into the race.
		Assert.Equal("no such button: map_go", game.Do("map_go"));
		game.Taps("l0/lvl_1", "map_go");
		Assert.True(Loaded("race_camera"));
		Assert.Equal("w_gameplay", Play.Window);

		game = Play.WithProgress(("l0", 500), ("l1", 1200));
		s = game.Taps("main_play", "l1/lvl_1");
		Assert.Contains("lvl_points: 1200", s);
		// Level 1 leads to the garage rather than straight into a race.
		game.Taps("map_go");
		Assert.Equal("w_garage", Play.Window);
		Assert.True(Loaded("garage_camera"));
	}

	[Fact]
	public void OpenLevelsAndGrandTotalPoints()
	{
		var game = Play.WithProgress(("l0", 500), ("l1", 1200), ("l8", 5), ("l9", 1000), ("l1t2", 1), ("l3t0", 1));
		string screen = game.Taps("main_play");
		// 500 + 1200 + 5 = 1705, and the 1000 stored under l9 does not add to it.
		Assert.Contains("grand_total_points_label: 1705", screen);
		// Only l1t2 produces a stars line, named after its value 2. l3t0 produces none.
		Assert.Equal(new[] { "l1/stars_2" }, screen.Split('\n').Where(l => l.Contains("stars_")).Select(l => l.Split(':')[0]));
		Assert.Equal(1705, Level.GrandTotalPoints());
		var open = Menu.I.levels.Where(l => l.point_ren.gameObject.activeSelf).Select(l => l.id);
		// Level 0 is open, and so is each level after one with points: 1 after l0, 2 after l1, 9
		// after l8 and 10 after l9.
		Assert.Equal(new[] { 0, 1, 2, 9, 10 }, open);
	}

	[Fact]
	public void SecurePrefs()
	{
		Play.Fresh("GOOGLE_PLAY", ("is_notifications", 1), ("l0", 900), ("co", 1234));
		// Secure prefs are still readable as plain ints.
		Assert.Equal(900, PlayerPrefs.GetInt("l0"));
		Assert.Equal(1234, Menu.GetCoins());
		// Hand-edited values (no matching hash) read as the default.
		PlayerPrefs.SetInt("co", 99999);
		PlayerPrefs.SetInt("l1", 700);
		PlayerPrefs.Save();
		var game = Play.Again();
		Assert.Equal(0, Menu.GetCoins());
		Assert.Equal(0, Main.GET_SecurePlayersPrefs("l1", 0));
		game.Taps("main_play", "l1/lvl_1");
		// The hand-set l1 does not open level 2, so its tap is refused.
		Assert.NotNull(game.Do("l2/lvl_1"));
	}

	[Fact]
	public void WindowNavigation()
	{
		Play.WithProgress();
		Menu m = Menu.I;
		// Before any window change there is no last window, so GoToBackWindow reports false and
		// stays on the main menu.
		Assert.Null(WindowGUI.last_window);
		Assert.False(m.GoToBackWindow());
		Assert.Equal("w_main_menu", Play.Window);
		// back_window goes before last_window.
		m.w_saves_confirm.Show(false);
		Assert.Same(m.w_main_menu, WindowGUI.last_window);
		Assert.True(m.GoToBackWindow());
		// Back from the confirm window goes to w_saves, not to the main menu it was opened from,
		// and hides the confirm window.
		Assert.Equal("w_saves", Play.Window);
		Assert.False(m.w_saves_confirm.gameObject.activeSelf);
		// A child opens over the current window; back closes it.
		m.w_map.Show(false);
		m.w_unlock_full_game.Show();
		Assert.Equal("w_map", Play.Window);
		Assert.Equal("w_unlock_full_game", Play.Child);
		Assert.True(m.w_map.gameObject.activeSelf);
		Assert.True(m.GoToBackWindow());
		Assert.Null(Play.Child);
		Assert.False(m.w_unlock_full_game.gameObject.activeSelf);
		Assert.Equal("w_map", Play.Window);
	}

	[Fact]
	public void TranslationFallsBackToEnglishThenToTheKey()
	{
		var game = Play.WithProgress(("lang", 2));
		string s = game.Taps("main_settings");
		// German is chosen, yet the title shows in English. An unknown key comes back unchanged.
		Assert.Contains("setting_lang_text_mesh: Deutsch", s);
		Assert.Contains("title: Settings", s);
		Assert.Equal("NO_SUCH_KEY", Translate.I.DoTranslate("NO_SUCH_KEY"));
	}
}
