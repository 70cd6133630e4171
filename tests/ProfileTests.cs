/*
 * Checks behaviour that spans the profile: choosing between device saves and a server copy, the
 * saves JSON the game writes, resetting, the hidden cheats and rate-me windows, going to the
 * background, screen-size bands, calls made into the menu from outside, and the moving race
 * background and witch. The server copy is a file whose path comes from GAME_SERVER_SAVES.
 * ServerCopy writes it as a JSON object holding a time and a saves object, which the next
 * Play.Again reads. Race taps a path into a race and waits three seconds before asserting the
 * gameplay window.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	static string Server => Environment.GetEnvironmentVariable("GAME_SERVER_SAVES");
	static int Pref(string key) => Main.GET_SecurePlayersPrefs(key, 0);
	static void ServerCopy(string saves) => File.WriteAllText(Server, "{\"time\":\"2024-01-01 10:00:00\",\"saves\":" + saves + "}");
	static readonly Color highlight = new Color32(215, 245, 210, 255);

	static SceneBuilder Race(string[] taps, params (string, int)[] prefs)
	{
		var game = Play.WithProgress(prefs);
		game.Taps(taps);
		game.Wait(3);
		Assert.Equal("w_gameplay", Play.Window);
		return game;
	}

	[Fact]
	public void SaveSync()
	{
		Play.WithProgress(("l0", 100), ("co", 300), ("a1c", 5), ("isSound", 1), ("lang", 1), ("d3", 1));
		ServerCopy("{\"co\":5000,\"l0\":40,\"l1\":60,\"a1c\":50}");
		var game = Play.Again();
		// With a server copy present, start-up opens the saves window with device and server
		// columns.
		Assert.Equal("w_saves", Play.Window);
		Assert.Equal(("300", "100", "5"), (Menu.I.local_coins.text, Menu.I.local_grand_total.text, Menu.I.local_zombies_kill.text));
		// The server total is 40 + 60 = 100, the same as the device's 100 from l0.
		Assert.Equal(("5000", "100", "50"), (Menu.I.server_coins.text, Menu.I.server_grand_total.text, Menu.I.server_zombies_kill.text));
		Assert.Equal("2024-01-01 10:00:00", Menu.I.server_save_time.text);
		game.Taps("save_server", "saves_confirm_ok");
		Assert.Equal("w_main_menu", Play.Window);
		Assert.Equal((5000, 40, 60, 50), (Pref("co"), Pref("l0"), Pref("l1"), Pref("a1c")));
		// Keys the server copy lacks keep their device values: sound, language, the d3 purchase
		// and notifications.
		Assert.Equal((1, 1, 1, 1), (Pref("isSound"), Pref("lang"), Pref("d3"), Pref("is_notifications")));
		Assert.True(!Main.isSound && Translate.lang_id == 1);
		// Once a choice is made, the next start goes to the main menu.
		Play.Again();
		Assert.Equal("w_main_menu", Play.Window);
	}

	[Fact]
	public void SaveSyncFromTheDeviceUploadsGETSaves()
	{
		Play.WithProgress(("l0", 100), ("l5", 10), ("co", 300), ("d4", 1), ("pp4", 1));
		File.WriteAllText(Server, "not json");
		// A copy that is not JSON is ignored, and start-up goes to the main menu.
		Play.Again();
		Assert.Equal("w_main_menu", Play.Window);
		ServerCopy("{\"co\":5}");
		var game = Play.Again();
		string device = Menu.I.GETSaves();
		// Choosing the device writes GETSaves into the server file under "saves" and leaves local
		// values as they were.
		game.Taps("save_local", "saves_confirm_ok");
		Assert.Equal("w_main_menu", Play.Window);
		Assert.Contains("\"l5\":10", device);
		Assert.Contains("\"saves\":" + device + "}", File.ReadAllText(Server));
		Assert.Equal((300, 100, 1), (Pref("co"), Pref("l0"), Pref("d4")));
		Play.Again();
		Assert.Equal("w_main_menu", Play.Window);
	}

	[Fact]
	public void GETSavesWritesOnlyKeysThatAreSet()
	{
		Play.WithProgress();
		Assert.Equal("{}", Menu.I.GETSaves());
		Play.WithProgress(("co", 7), ("l1", 20), ("c1", 1), ("c1arm", 2), ("d2", 1), ("a1c", 3));
		string s = Menu.I.GETSaves();
		foreach (string kv in new[] { "\"co\":7", "\"l1\":20", "\"c1\":1", "\"c1arm\":2", "\"d2\":1", "\"a1c\":3" }) Assert.Contains(kv, s);
		// Only keys that were set appear, so c1sd is absent although c1 and c1arm are present.
		foreach (string k in new[] { "c1sd", "c0", "l1t", "gf", "d3", "rm", "is_notifications" }) Assert.DoesNotContain("\"" + k + "\"", s);
	}

	[Fact]
	public void CheckSaveWindowColumnsAndSuggestedButton()
	{
		Play.WithProgress(("a1c", 10), ("co", 30), ("l2", 7));
		Assert.False(Menu.I.CheckSaveWindow());
		(string json, Color server, Color local, string zombies, string coins, string total)[] cases =
		{
			("{\"a1c\":20,\"co\":5,\"l0\":1,\"l8\":2,\"l9\":50}", highlight, Color.white, "20", "5", "3"),
			("{\"a1c\":4,\"co\":500}", Color.white, highlight, "4", "500", "0"),
			("{\"a1c\":10,\"co\":1}", Color.white, Color.white, "10", "1", "0"),
			("{}", Color.white, highlight, "0", "0", "0"),
		};
		// The highlighted button follows the zombie count (a1c) alone. 20 over the device's 10
		// highlights the server, and 4 highlights the device despite 500 coins. An equal 10
		// highlights neither, and an empty copy reads as 0 and highlights the device. The first
		// case's total is 1 + 2 = 3, without the 50 under l9.
		foreach (var c in cases)
		{
			BridgePHP.save_json = c.json;
			BridgePHP.is_need_sync_save_progress = true;
			Assert.True(Menu.I.CheckSaveWindow());
			Assert.Equal("w_saves", Play.Window);
			Assert.Equal(("10", "30", "7"), (Menu.I.local_zombies_kill.text, Menu.I.local_coins.text, Menu.I.local_grand_total.text));
			Assert.Equal((c.zombies, c.coins, c.total), (Menu.I.server_zombies_kill.text, Menu.I.server_coins.text, Menu.I.server_grand_total.text));
			Assert.Equal((c.server, c.local), (Menu.I.server_button.material.color, Menu.I.local_button.material.color));
		}
	}

	[Fact]
	public void ResetProfile()
	{
		var game = Play.WithProgress(("l0", 100), ("l1", 50), ("co", 900), ("c1", 1), ("a1c", 9), ("gf", 1), ("isMusic", 1), ("rm", 3),
			("d2", 1), ("d4", 1), ("dis_adv", 33), ("amf", 2), ("pp4", 1));
		// Reset clears progress, coins, cars and achievements but keeps settings, the rate-me
		// state and purchases. Fuel becomes 7.
		game.Taps("main_reset", "reset_ok");
		Assert.Equal("w_main_menu", Play.Window);
		Assert.Equal((0, 0, 0, 0, 0), (Pref("l0"), Pref("l1"), Pref("co"), Pref("c1"), Pref("a1c")));
		Assert.Equal((1, 3, 1), (Pref("isMusic"), Pref("rm"), Pref("is_notifications")));
		Assert.Equal((1, 1, 33, 2, 1), (Pref("d2"), Pref("d4"), Pref("dis_adv"), Pref("amf"), Pref("pp4")));
		Assert.Equal(7, Fuel.GetGlobalFuel());
		game.Taps("main_play");
		Assert.Equal("0", Menu.I.grand_total_points_label.text);
	}

	[Fact]
	public void Cheats()
	{
		var game = Play.WithProgress(("isFPS", 1), ("l0", 100), ("c1", 1), ("d2", 1), ("dis_adv", 33), ("gf", 3));
		game.Taps("main_play");
		// Eight donate taps open only the donate shop while logs are off. After the about logo
		// turns logs on, the same eight open the cheats.
		for (int i = 0; i < 8; i++) game.Taps("donate_button");
		Assert.Equal("w_donate", Play.Window);
		game.Taps("donate_cancel", "butt_back", "map_back", "main_info", "about_main_logo", "main_play");
		Assert.True(Main.isLogs);
		for (int i = 0; i < 8; i++) game.Taps("donate_button");
		Assert.Equal("w_cheats", Play.Window);
		game.Taps("cheat_all_lvl", "cheat_1000_coins");
		// l1 and l8 become 999 while l9 stays 0, and the cheat flag is stored.
		Assert.Equal((999, 999, 0, 1000, 1), (Pref("l1"), Pref("l8"), Pref("l9"), Pref("co"), Pref("cheat")));
		game.Taps("cheat_0_coins", "cheat_increase_fuel");
		// Fuel goes from 3 to 4 on increase, then to 0 on decrease. The car unlocked next is the
		// current car, here 2.
		Assert.Equal((0, 4), (Pref("co"), Fuel.GetGlobalFuel()));
		game.Taps("cheat_decrease_fuel");
		Assert.Equal(0, Fuel.GetGlobalFuel());
		Main.current_car_id = 2;
		game.Taps("cheat_unlock_car");
		Assert.Equal(1, Pref("c2"));
		game.Taps("cheat_remove_car", "cheat_delete_in_app_purchase");
		// Removing the car and the in-app purchases deletes c2, d2 and dis_adv.
		Assert.False(Main.HAS_KeyPlayersPrefs("c2") || Main.HAS_KeyPlayersPrefs("d2") || Main.HAS_KeyPlayersPrefs("dis_adv"));
		PlayerPrefs.SetString("reward_time", "1");
		game.Taps("cheat_reset_rewarded", "cheat_disable_adv");
		Assert.False(PlayerPrefs.HasKey("reward_time") || Menu.is_adv_show_interstitial);
		game.Taps("cheat_delete_all_prefs");
		Assert.False(Main.HAS_KeyPlayersPrefs("l1") || Main.HAS_KeyPlayersPrefs("is_notifications"));
		game.Taps("cheat_cancel");
		Assert.Equal("w_donate", Play.Window);
	}

	[Fact]
	public void RateMe()
	{
		var game = Play.WithProgress(("isFPS", 1), ("isLogs", 1), ("rm", 5));
		game.Taps("main_play");
		for (int i = 0; i < 8; i++) game.Taps("donate_button");
		foreach (string answer in new[] { "rate_me_later", "rate_me_now", "rate_me_never" })
		{
			// "Now" sets rm to -1, so it is put back to 5 before "never" is tried. "Later" keeps
			// 5.
			if (answer == "rate_me_never") Main.SET_SecurePlayersPrefs("rm", 5);
			game.Taps("cheat_rate_me");
			Assert.Equal("w_rate_me", Play.Window);
			game.Taps(answer);
			Assert.Equal("w_cheats", Play.Window);
			Assert.Equal(answer == "rate_me_later" ? 5 : -1, Pref("rm"));
		}
	}

	[Fact]
	public void Background()
	{
		var game = Race(new[] { "main_play", "l1/lvl_1", "map_go", "butt_go" }, ("l0", 100));
		game.Pause();
		// Going to the background in a race pauses it, and coming back leaves it paused.
		Assert.Equal(("w_pause", 0f), (Play.Window, Time.timeScale));
		game.Resume();
		Assert.Equal("w_pause", Play.Window);
		game.Taps("pause_to_garage");
		foreach (var (gf, minutes, expected) in new[] { (1, 25, 3), (1, 120, 5) })
		{
			Fuel.I.SetGlobalFuel(gf);
			game.Pause();
			// fuel_time is stored as UTC ticks. Set back 25 minutes from 1 fuel, resuming gives 3,
			// and 120 minutes give 5, with gf matching.
			PlayerPrefs.SetString("fuel_time", DateTime.UtcNow.AddMinutes(-minutes).Ticks.ToString());
			// A notification already due is dropped on resume.
			MyNotifications.scheduled.Add(new MyNotifications.Item { time = DateTime.Now.AddMinutes(-1), tag = "3days", id = 1 });
			game.Resume();
			Assert.Equal((expected, expected), (Fuel.GetGlobalFuel(), Pref("gf")));
			Assert.DoesNotContain(MyNotifications.scheduled, n => n.time <= DateTime.Now);
		}
	}

	[Fact]
	public void ScreenSizeFollowsTheAspectBands()
	{
		var game = Play.WithProgress(("l0", 100));
		foreach (var (w, h, size, fov, min) in new[] { (1024, 768, 6.2f, 60, 7f), (1280, 800, 5.3f, 59, 5f), (1280, 720, 5f, 55, 5f), (2160, 1080, 4.8f, 55, 4.5f) })
		{
			game.Do("screen " + w + " " + h);
			// The 4:3, 16:10, 16:9 and 2:1 screens each set their own orthographic size, garage
			// field of view and min_dist.
			Assert.Equal((size, fov, min), (Menu.I.cam_menu.orthographicSize, (int)CameraGarage.field_of_view, CarController.min_dist));
		}
		Assert.Equal(-0.7f, CarController.camera_z_pos);
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Transform coins = Menu.I.coins_label.transform;
		// The coins label is offset by the extra half-width of the 2:1 screen over 16:9: 4.8 × 2 −
		// 5 × 16 / 9 ≈ 0.711. At 16:9 the offset is 0.
		Assert.Equal(4.8f * 2 - 5f * 16 / 9, coins.localPosition.x, 3);
		game.Do("screen 1280 720");
		Assert.Equal(0f, coins.localPosition.x, 3);
	}

	[Fact]
	public void PublicCalls()
	{
		var game = Play.WithProgress(("l0", 100), ("co", 10));
		Menu.I.ShowMultiplayerWindow(true);
		Assert.True(Play.Window == "w_multiplayer" && Menu.I.multiplayer_screen_1.activeSelf);
		Menu.I.DonateFinishVK(1);
		Menu.I.DonateFinishVK(2);
		// DonateFinishVK(1) adds 1000 coins, taking 10 to 1010, and DonateFinishVK(2) records d2.
		Assert.Equal((1010, 1), (Pref("co"), Pref("d2")));
		ServerCopy("{\"co\":99}");
		Menu.I.OnBalanceChangedVK();
		Assert.True(Menu.I.CheckSaveWindow());
		Menu.I.ShowRestorePurchasesWindow(false);
		// With the sync pending, the restore call leaves the saves window showing the server's 99
		// coins. From the garage it opens w_restore_purchases.
		Assert.Equal(("w_saves", "99"), (Play.Window, Menu.I.server_coins.text));
		Menu.I.w_main_menu.Show(false);
		Main.isJoystick = true;
		GameObject go = GameObject.Find("main_play");
		Menu.I.JoystickLoadBoxColliders(go);
		Assert.Equal(go, Menu.I.current_button);
		Menu.I.JoystickSetNextButton(GameObject.Find("main_settings"));
		// In joystick mode the first call selects the given button, and the second moves the
		// selection.
		Assert.Equal("main_settings", Menu.I.current_button.name);
		Main.isJoystick = false;
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Menu.I.ShowRestorePurchasesWindow(false);
		Assert.Equal("w_restore_purchases", Play.Window);
		game.Taps("restore_purchases_cancel");
		Menu.I.w_rating.Show(false);
		game.Taps("rating_filter_local");
		Assert.Equal(0, RatingController.I.segment);
		BridgePHP.player.country_id = 5;
		game.Taps("rating_filter_local");
		// The local rating filter picks segment 0 until the player has a country, then 1.
		Assert.Equal(1, RatingController.I.segment);
		Menu.I.StartRaceGo(3);
		game.Wait(3);
		// After the wait, StartRaceGo(3) has started level 3 with car 2.
		Assert.Equal((3, 2, "w_gameplay"), (Main.current_level.id, Main.current_car_id, Play.Window));
	}

	static MoveBackground[] Parts(MoveType type) => Engine.SceneObjects().Select(g => g.GetComponent<MoveBackground>())
		.Where(m => m != null && m.type == type).OrderBy(m => m.transform.position.z).ToArray();

	static void Drive(float z)
	{
		// Moves the car by hand and steps two frames so the background parts follow.
		CarController.I.transform.position = new Vector3(0, 0, z);
		Engine.Step(2);
	}

	[Fact]
	public void RaceBackground()
	{
		Race(new[] { "main_play", "l1/lvl_1", "map_go", "butt_go" }, ("l0", 100));
		Assert.Equal(new[] { -20f, 260f }, Parts(MoveType.ground).Select(p => p.transform.position.z));
		Assert.Equal(4, Parts(MoveType.mountain).Length);
		Drive(400);
		// Ground pieces are 280 apart. At z 400 the rear piece jumps 560 ahead, from -20 to 540,
		// and the skybox sits 9 ahead of the car.
		Assert.Equal(new[] { 260f, 540f }, Parts(MoveType.ground).Select(p => p.transform.position.z));
		Assert.Equal(409f, Parts(MoveType.skybox)[0].transform.position.z);
		Drive(0);
		Assert.Equal(new[] { -20f, 260f }, Parts(MoveType.ground).Select(p => p.transform.position.z));

		Race(new[] { "main_play", "l8/lvl_1", "map_go", "butt_go", "bad_car_go" }, ("l7", 100), ("l0", 100));
		Assert.Equal(FinishType.space_rocket, GameObject.Find("finish").GetComponent<Finish>().type);
		// Level 8 has a rocket finish. Driving on in steps of 100 reaches the final-scene stopper,
		// after which the ground stays put however far the car goes.
		for (int z = 0; z <= 2000 && !MoveBackground.is_final_scene_stopper; z += 100) Drive(z);
		Assert.True(MoveBackground.is_final_scene_stopper);
		float[] stopped = Parts(MoveType.ground).Select(p => p.transform.position.z).ToArray();
		Assert.Contains(stopped, z => z >= 1726.6f);
		Drive(5000);
		Assert.Equal(stopped, Parts(MoveType.ground).Select(p => p.transform.position.z));
	}

	[Fact]
	public void Witch()
	{
		var game = Race(new[] { "main_play", "l22/lvl_1", "map_go", "car_next", "butt_go" }, ("l21", 100), ("l0", 100), ("c1", 1));
		Transform witch = GameObject.Find("moon_witch").transform;
		float sx = witch.localPosition.x, x = sx, waited = 0;
		Assert.Contains(sx, new[] { -0.43f, 0.055f });
		var starts = new System.Collections.Generic.HashSet<float> { sx };
		for (int restarts = 0; restarts < 8; )
		{
			Engine.Step();
			waited += Engine.frame_time;
			// Caps the wait for each move at 10 seconds, so a stuck witch fails instead of looping
			// forever.
			Assert.True(waited < 10);
			float nx = witch.localPosition.x;
			if (nx == x) continue;
			bool right = sx == -0.43f;
			// While x keeps moving away from its start the walk continues. Any other change must
			// come after reaching the far end and land on a start position.
			if (right ? nx > x : nx < x) { x = nx; continue; }
			Assert.True(right ? x >= 0.055f : x <= -0.43f);
			Assert.Contains(nx, new[] { -0.43f, 0.055f });
			// From the second jump on, each cycle takes between 3 and 6.3 seconds.
			if (restarts++ > 0) Assert.InRange(waited, 3f, 6.3f);
			starts.Add(sx = x = nx);
			waited = 0;
		}
		// Over eight jumps, both start ends occur.
		Assert.Equal(2, starts.Count);
	}
}
