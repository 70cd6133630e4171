/*
 * Menu logic for the settings toggles (graphics, FPS counter, vibration), race and garage
 * transitions, profile reset, save syncing with the server, and purchase and reward-video
 * callbacks. Most settings are written through Main.SET_SecurePlayersPrefs and shown on lamps or
 * labels by the same method that flips them. Save sync works in steps: GETSaves turns local
 * progress into a flat JSON object of int values; CheckSaveWindow parses the server copy in
 * BridgePHP.save_json into BridgePHP.save_keys_and_values and opens the compare window;
 * ConfirmSaves records the choice; SETSaves then either writes the server values into prefs or
 * uploads the local ones. PayCallBack maps store purchase ids to coin grants, pack flags and
 * upgrades.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using JsonFx.Json;
using Colorful;

public partial class Menu : MonoBehaviour
{
	/// <summary>
	/// With is_toggle false, nothing is changed and only the label and icon are refreshed from the
	/// current quality, so this also serves to redraw the GUI.
	/// </summary>
	public void GraphicsToggle(bool is_toggle = false)
	{
		if (is_toggle)
		{
			// Cycles LOW, HIGH, ULTRA, then back to LOW.
			if (Main.GraphicsQuality < GFX.ULTRA)
			{
				Main.GraphicsQuality++;

				// On this one device model ULTRA is skipped: stepping up from HIGH lands on LOW
				// instead.
				if (SystemInfo.deviceModel.Contains("Galaxy Nexus") && Main.GraphicsQuality == GFX.ULTRA)
				{
					Main.GraphicsQuality = GFX.LOW;
				}
			}
			else
			{
				Main.GraphicsQuality = GFX.LOW;
			}
			Main.SET_SecurePlayersPrefs("GFX", (int)Main.GraphicsQuality);

			// Passing true also respawns the car, so the garage car is rebuilt under the new
			// settings.
			SetGraphicsSettings(true);

			Camera cam = Camera.main;
			if (cam != null)
			{
				VintageFast vint_fx = cam.GetComponent<VintageFast>();
				// The post effect is enabled only at ULTRA, and the menu camera then clears depth.
				// At lower levels it clears nothing.
				if (Main.GraphicsQuality == GFX.ULTRA)
				{
					if (vint_fx != null)
					{
						vint_fx.enabled = true;
					}
					cam_menu.clearFlags = CameraClearFlags.Depth;
				}
				else
				{
					if (vint_fx != null)
					{
						vint_fx.enabled = false;
					}
					cam_menu.clearFlags = CameraClearFlags.Nothing;
				}
			}
		}

		graphics_quality_label.text = Translate.I.DoTranslate("GFX_" + Main.GraphicsQuality.ToString());
		// The icon is changed only when a material exists for this quality index; otherwise the
		// old icon stays.
		if ((int)Main.GraphicsQuality < graphics_quality_mats.Length)
		{
			graphics_quality_icon.material = graphics_quality_mats[(int)Main.GraphicsQuality];
		}
	}

	private void SetGraphicsSettings(bool is_respawn_car_in_garage)
	{
		switch (Main.GraphicsQuality)
		{
			// LOW caps the frame rate at 30, while HIGH and ULTRA both use 60.
			case GFX.LOW: Application.targetFrameRate = 30; break;
			case GFX.HIGH: Application.targetFrameRate = 60; break;
			case GFX.ULTRA: Application.targetFrameRate = 60; break;
		}

		if (is_respawn_car_in_garage)
		{
			RespawnCar();
		}
	}

	private void FPSToggle(bool is_toggle = false)
	{
		if (is_toggle)
		{
			Main.isFPS = !Main.isFPS;
			Main.SET_SecurePlayersPrefs("isFPS", (Main.isFPS ? 1 : 0));

			// The log display depends on the FPS counter, so turning FPS off also turns logs off,
			// saves that, and hides an open log panel.
			if (Main.isLogs && !Main.isFPS)
			{
				Main.isLogs = false;
				Main.SET_SecurePlayersPrefs("isLogs", 0);
				if (test_logs != null && test_logs.gameObject.activeSelf)
				{
					test_logs.gameObject.SetActive(false);
				}
			}
		}

		if (fps_counter != null)
		{
			fps_counter.SetActive(Main.isFPS);
		}

		if (fps_toggle_lamp != null)
		{
			fps_toggle_lamp.material = (Main.isFPS ? notification_toggle_mat_a : notification_toggle_mat_na);
		}
	}

	public void VibrationToggle(bool is_toggle = false)
	{
		if (is_toggle)
		{
			TouchSense.is_vibro_enabled = !TouchSense.is_vibro_enabled;
			Main.SET_SecurePlayersPrefs("is_vibro_enabled", (TouchSense.is_vibro_enabled ? 0 : 1));
		}
		vibration_toggle_lamp.material = (TouchSense.is_vibro_enabled ? notification_toggle_mat_a : notification_toggle_mat_na);
	}

	private void ExitToGarage()
	{
		// The ad is hidden and the pause lifted before the garage scene loads, so neither carries
		// over into it.
		adv_contoller.AdMobHide();
		ResumePause(false);

		if (Screenshoter.I != null)
		{
			Screenshoter.I.StopAnimateElement();
		}

		loader_panel_tasks_block.SetActive(false);
		w_loader.Show(false);
		Main.LoadLevel("garage", true);
	}

	public void StartRaceGo(short lvl_for_multiplayer = -1)
	{
		// Only values above zero select a level, so both the default -1 and 0 keep the current
		// level and car. Otherwise the car id is the level id minus one, e.g. level id 3 gives car
		// 2.
		if (lvl_for_multiplayer > 0)
		{
			Main.current_level = levels[lvl_for_multiplayer];
			Main.current_car_id = Main.current_level.id - 1;
		}

		StartCoroutine (GoToRace());
	}

	IEnumerator StartRace()
	{
		w_loader.Show(false);
		// The loader stays up for show_logos_time seconds before Init runs.
		yield return new WaitForSeconds(show_logos_time);
		Init();
	}

	void CheckGravity()
	{
		if (Main.current_level.is_low_gravity)
		{
			Physics.gravity = new Vector3(0f, -6f, 0f);
		}
		else
		{
			// Normal gravity is restored only when the current value is weaker than -9, for
			// example the -6 left by a low-gravity level. A stronger value such as -12 is left
			// unchanged.
			if (Physics.gravity.y > -9f)
			{
				Physics.gravity = new Vector3(0f, -9.81f, 0f);
			}
		}
	}

	public void LoadingCircle(bool is_enabled, bool with_block_screen = false)
	{
		if (loading_circle != null)
		{
			loading_circle.SetActive(is_enabled);
		}

		if (block_screen_bg != null)
		{
			// The blocking background is shown only when the circle is on and blocking was asked
			// for. Every other call hides it.
			if (is_enabled && with_block_screen)
			{
				block_screen_bg.SetActive(true);
			}
			else
			{
				block_screen_bg.SetActive(false);
			}
		}
	}

	public void ResetProfile(bool is_save_settings, bool is_send_analytics)
	{
		// These values are read before every pref is deleted, so they can be written back
		// afterward when settings are kept.
		int tmp_rm = Main.GET_SecurePlayersPrefs("rm");
		int tmp_isSound = Main.GET_SecurePlayersPrefs("isSound");
		int tmp_isMusic = Main.GET_SecurePlayersPrefs("isMusic");
		int tmp_d2 = Main.GET_SecurePlayersPrefs("d2");
		int tmp_3 = Main.GET_SecurePlayersPrefs("d3");
		int tmp_4 = Main.GET_SecurePlayersPrefs("d4");
		int tmp_6 = Main.GET_SecurePlayersPrefs("d6");
		int tmp_7 = Main.GET_SecurePlayersPrefs("d7");
		int tmp_8 = Main.GET_SecurePlayersPrefs("d8");
		int tmp_pp4 = Main.GET_SecurePlayersPrefs("pp4");
		int tmp_dis_adv = Main.GET_SecurePlayersPrefs("dis_adv");
		// Extra max fuel is kept only when the Fuel instance exists; otherwise 0 is restored.
		int tmp_extra_fuel = (Fuel.I != null) ? Fuel.I.GetAdditionalMaxFuel() : 0;

		if (is_send_analytics)
		{
			// Analytics counts the non-random levels that have nonzero points, read before the
			// prefs are wiped.
			int count = 0;
			foreach (Level lvl in levels)
			{
				if (!lvl.is_random_lvl && lvl.GetCurrentPoints() != 0)
				{
					count++;
				}
			}

			Main.AnalyticsResetProfile(count);
		}

		Main.DELETE_ALLPlayerPrefs();

		if (is_save_settings)
		{
			Main.SET_SecurePlayersPrefs("rm", tmp_rm);
			Main.SET_SecurePlayersPrefs("isSound", tmp_isSound);
			Main.SET_SecurePlayersPrefs("isMusic", tmp_isMusic);
			// These four settings come from live fields, not from the saved values read above.
			Main.SET_SecurePlayersPrefs("isTiltWithButtons", (Main.isTiltWithButtons ? 1 : 0));
			Main.SET_SecurePlayersPrefs("lang", Translate.lang_id);
			Main.SET_SecurePlayersPrefs("is_notifications", MyNotifications.is_active);

			// Levels
			Main.SET_SecurePlayersPrefs("d2", tmp_d2);
			Main.SET_SecurePlayersPrefs("d3", tmp_3);
			Main.SET_SecurePlayersPrefs("d4", tmp_4);
			Main.SET_SecurePlayersPrefs("d6", tmp_6);
			Main.SET_SecurePlayersPrefs("d7", tmp_7);
			Main.SET_SecurePlayersPrefs("d8", tmp_8);
			Main.SET_SecurePlayersPrefs("pp4", tmp_pp4);
			Main.SET_SecurePlayersPrefs("dis_adv", tmp_dis_adv);
			Main.SET_SecurePlayersPrefs("amf", tmp_extra_fuel);
		}

		// Clearing the current level forces it to be chosen again after the reset.
		Main.current_level = null;
	}

	public string GETSaves()
	{
		// First every key that could hold progress is collected; then only the keys that actually
		// exist in prefs are written out.
		List<string> items = new List<string>();

		// Achievements
		for (int i=0;i<achievements.Length;i++)
		{
			string tag = "a" + i;

			if (achievements[i].status)
			{
				items.Add(tag);
			}

			// Key "a<i>" marks an achievement's status and "a<i>c" its count; each is added only
			// when set or nonzero.
			if (achievements[i].count != 0)
			{
				items.Add(tag + "c");
			}
		}

		// Cars
		for (int i=0;i<Main.I.cars.Length;i++)
		{
			string tag = "c" + i;

			// Every upgrade and decal key of a car is listed only when the car's own key exists.
			if (Main.HAS_KeyPlayersPrefs(tag))
			{
				items.Add(tag);
				items.Add(tag + "sd");
				items.Add(tag + "hp");
				items.Add(tag + "arm");
				items.Add(tag + "fuel");
				items.Add(tag + "gun");
				items.Add(tag + "nit");
				items.Add(tag + "wh");
				items.Add(tag + "d_0");
				items.Add(tag + "d_1");
				items.Add(tag + "d_2");
				items.Add(tag + "d_3");
			}
		}

		// Levels
		for (int i=0;i<levels.Length;i++)
		{
			string tag = "l" + i;

			if (!levels[i].is_random_lvl)
			{
				if (levels[i].current_points > 0)
				{
					items.Add(tag);
				}

				if (!levels[i].is_survive)
				{
					items.Add(tag + "att");
				}

				// Level index 0 never gets the "d" or the time keys "t", "t0" to "t2"; the time
				// keys need a non-survival level with points.
				if (i != 0)
				{
					items.Add(tag + "d");

					if (!levels[i].is_survive && levels[i].current_points > 0)
					{
						items.Add(tag + "t");
						items.Add(tag + "t0");
						items.Add(tag + "t1");
						items.Add(tag + "t2");
					}

					if (levels[i].is_halloween)
					{
						items.Add(tag + "p");
					}
				}
			}
		}

		// Help Items
		for (int i=0;i<help_items.Length;i++)
		{
			if (help_items[i].is_completed)
			{
				items.Add("h" + i);
			}
		}

		// Buy Pack
		for (int i=0;i<donate_items.Length;i++)
		{
			// Each donate item is listed under its GameObject name.
			string tag = donate_items[i].gameObject.name;
			items.Add(tag);
		}

		// Big Stock
		items.Add("gf");

		// Coins
		items.Add("co");

		// Remove Advs
		items.Add("rm");

		// Cheat used
		items.Add("cheat");

		// Disable adv from cheats
		items.Add("dis_adv");

		// Additional max fuel
		items.Add("amf");

		// Pumpkin_Pack_4
		items.Add("pp4");

		// The output is a flat JSON object, e.g. with only "a0" at 1 and "co" at 250 present it is
		// {"a0":1,"co":250}. Keys are not escaped and every value is an int.
		StringBuilder sb = new StringBuilder("{");

		int count = 0;
		for (int i=0;i<items.Count;i++)
		{
			string s_key = items[i];

			if (Main.HAS_KeyPlayersPrefs(s_key))
			{
				int i_value = Main.GET_NormalPlayersPrefsInt(s_key, 0);

				if (count > 0)
				{
					sb.Append(",");
				}

				sb.Append("\"");
				sb.Append(s_key);
				sb.Append("\"");
				sb.Append(":");
				sb.Append(i_value);
				count++;
			}
		}

		sb.Append("}");
		return sb.ToString();
	}

	public void SETSaves(bool is_server)
	{
		if (is_server)
		{
			// Server saves replace local progress: the profile is wiped while settings and pack
			// flags are kept, then every server key is written over it.
			ResetProfile(true, false);

			foreach (KeyValuePair<string, int> keyValue in BridgePHP.save_keys_and_values)
			{
				Main.SET_SecurePlayersPrefs(keyValue.Key, keyValue.Value);
			}

			// The achievement, help item and donate displays are refreshed from the newly written
			// prefs.
			UpdateAchievements();
			UpdateHelpItemsStatus();
			CheckDonateItems();

			if (Fuel.I != null)
			{
				if (!Fuel.is_unlimit)
				{
					Fuel.I.FuelUpdate();
				}
			}

			if (MyNotifications.is_init)
			{
				MyNotifications.ClearAll(true);
			}

			Main.AnalyticsSyncProfile("Server");
		}
		else
		{
			// Choosing the device save uploads local progress and allows it to overwrite a server
			// save that has more progress.
			BridgePHP.is_can_save_lower_progress_to_server = true;
			BridgePHP.I.StartUser(WWW_MODE.SAVE_RESULTS);
		}

		// Both branches clear the pending sync data and mark the first sync as done, so the
		// compare window does not open again for this data.
		BridgePHP.save_keys_and_values.Clear();
		BridgePHP.save_json = BridgePHP.save_time = string.Empty;
		BridgePHP.is_need_sync_save_progress = false;
		Main.SET_SecurePlayersPrefs("is_first_sync", 1);

		if (WindowGUI.current != w_logos)
		{
			w_main_menu.Show(false);
		}
	}

	void ConfirmSaves(bool is_server)
	{
		is_selected_server_save = is_server;
		Main.SetText(save_confirm_label, Translate.I.DoTranslate(is_server ? "SERVER_CONFIRM" : "DEVICE_CONFIRM"), 7f);
		w_saves_confirm.Show(false);
	}

	public bool CheckSaveWindow()
	{
		if (BridgePHP.is_need_sync_save_progress)
		{
			// Zombie kills, stored in the server save under "a1c", decide which side gets
			// highlighted.
			int zombies_in_local = Achievement.GetCount();
			int zombies_in_server = 0;

			local_zombies_kill.text = zombies_in_local.ToString();
			local_coins.text = GetCoins().ToString();
			local_grand_total.text = Level.GrandTotalPoints().ToString();

			// Server values stay "0" when there is no usable server JSON; five characters or fewer
			// counts as none.
			server_zombies_kill.text = server_grand_total.text = server_coins.text = "0";

			if (!string.IsNullOrEmpty(BridgePHP.save_json) && BridgePHP.save_json.Length > 5)
			{
				try
				{
					// This replaces the dictionary that SETSaves(true) later writes into prefs, so
					// the window is shown only after a successful parse.
					BridgePHP.save_keys_and_values = JsonReader.Deserialize<Dictionary<string, int>>(BridgePHP.save_json);

					if (BridgePHP.save_keys_and_values.ContainsKey("a1c"))
					{
						zombies_in_server = BridgePHP.save_keys_and_values["a1c"];
						server_zombies_kill.text = zombies_in_server.ToString();
					}

					if (BridgePHP.save_keys_and_values.ContainsKey("co"))
					{
						server_coins.text = BridgePHP.save_keys_and_values["co"].ToString();
					}

					server_save_time.text = BridgePHP.save_time;

					int grand_total = 0;
					// The server grand total sums only the level keys "l0" to "l8", nine in all,
					// e.g. l0=100 and l3=50 give 150.
					for (int i=0;i<=8;i++)
					{
						if (BridgePHP.save_keys_and_values.ContainsKey("l" + i))
						{
							grand_total += BridgePHP.save_keys_and_values["l" + i];
						}
					}

					server_grand_total.text = grand_total.ToString();
				}
				catch (Exception ex)
				{
					Main.DebugLogError("Error in SETSaves: " + ex.Message);
					// When parsing fails, the window is not shown and false is returned, so the
					// caller carries on as if no sync were needed.
					return false;
				}
			}

			// The side with more kills is tinted green and, with a gamepad, gets the focus. On a
			// tie both stay white and focus is not moved.
			if (zombies_in_local != zombies_in_server)
			{
				Color32 highlight_color = new Color32(215, 245, 210, 255);
				if (zombies_in_server > zombies_in_local)
				{
					server_button.material.color = highlight_color;
					local_button.material.color = Color.white;

					if (IsGamepadAvailable())
					{
						JoystickSetNextButton(server_button.gameObject);
					}
				}
				else
				{
					local_button.material.color = highlight_color;
					server_button.material.color = Color.white;

					if (IsGamepadAvailable())
					{
						JoystickSetNextButton(local_button.gameObject);
					}
				}
			}
			else
			{
				local_button.material.color = server_button.material.color = Color.white;
			}

			// Menu music is stopped while the compare window is open over the main menu.
			if (WindowGUI.current == w_main_menu && SoundScript.MenuMusic.isPlaying)
			{
				SoundScript.MenuMusic.Stop();
			}

			w_saves.Show(false);
			return true;
		}

		return false;
	}

	void UseCheat()
	{
		is_cheat_used = true;
		// The flag is saved as "cheat" and is one of the keys GETSaves sends.
		Main.SET_SecurePlayersPrefs("cheat", 1);
	}

	void UpdateCaptureVideoButton()
	{
		Renderer r = capture_video.GetComponent<Renderer>();
		if (r != null)
		{
			r.material = (Main.isCaptureVideo ? capture_video_on : capture_video_off);
		}
	}

	void EnableLogs()
	{
		Main.isLogs = true;
		Main.SET_SecurePlayersPrefs("isLogs", 1);
		Main.DebugLog("isLogs enabled.");
		if (CarController.I != null)
		{
			CarController.I.ShowHint("isLogs enabled!");
		}
	}

	public void ShowRestorePurchasesWindow(bool success)
	{
		// The result is shown only in the garage, and never over either save window.
		if (!w_saves.gameObject.activeSelf && !w_saves_confirm.gameObject.activeSelf)
		{
			if (is_garage)
			{
				string message = Translate.I.DoTranslate(success ? "RESTORE_PURCHASES_OK" : "RESTORE_PURCHASES_FAIL");
				Main.SetText(w_restore_purchases_label, message, 8f);

				w_restore_purchases.Show(false);
			}
		}
	}

	public void ShowMultiplayerWindow(bool is_first_screen)
	{
		multiplayer_screen_1.SetActive(is_first_screen);
		multiplayer_screen_levels.SetActive(false);

		if (!is_first_screen)
		{
			// The second screen shows a waiting-for-players message.
			multiplayer_logs.text = "Очікування гравців...";
		}

		// Show is skipped when this window is already current.
		if (WindowGUI.current != w_multiplayer)
		{
			w_multiplayer.Show(false);
		}
	}

	public void CheckForSpecialPacks()
	{
		foreach(Level lvl in levels)
		{
			// The starter pack is offered after three or more attempts on level 1 without points,
			// unless pack "d6" was bought.
			if (lvl.id == 1)
			{
				if (lvl.GetCurrentPoints() == 0 &&
				    !Main.HAS_KeyPlayersPrefs("d6") && lvl.GetAttempts() >= 3)
				{
					is_starter_pack = true;
				}
			}
			else if (lvl.id == 3)
			{
				if (lvl.GetCurrentPoints() == 0 &&
					lvl.GetAttempts() >= 2 && !Main.HAS_KeyPlayersPrefs("d7"))
				{
					is_special_pack_2 = true;
				}
				// The loop stops at level id 3, so level id 1 is checked only when it comes
				// earlier in the levels array.
				break;
			}
		}
	}

	public void FullUpgradeCar(CarName value)
	{
		foreach(ShopItem item in I.shop_items)
		{
			if (!item.is_decal)
			{
				// Every non-decal shop item is bought at its max level for the given car.
				item.Buy(item.MaxLvl(), (int)value);
			}
		}
	}

	public void UnlockAllDecals()
	{
		foreach(ShopItem item in I.decals_items)
		{
			// k stops one short of the car count, so the last car index gets no decals.
			for(int k=0;k<(Main.I.cars.Length - 1);k++)
			{
				item.Buy(item.MaxLvl(), k);
			}
		}
	}

	public void RestoreFuelAndAdditionalMax(int value)
	{
		if (Fuel.I != null)
		{
			Fuel.I.IncreaseAdditionalMaxFuel(value);
			// Current fuel is raised by 99 after the max is increased. A pending fuel notification
			// is then cancelled, but only when the notifications value is 1.
			Fuel.I.IncreaseFuel(99);

			Fuel.I.UpdateFuelValueGUI();
			if (MyNotifications.is_active == 1)
			{
				Debug.Log("+++ Notifications_is_active");
				MyNotifications.PushLocalDelete("fuel", is_force_cancel:true);
			}
		}
	}

	#region PAY & FREE Callbacks & Events

	public void PayCallBack(int payId)
	{
		switch (payId)
		{
			// Coin packs return at once, so they skip the ad-disable step and the buy sound below.
			case 0: I.AddCoins(1000, "Purchase", "donate_pack_1"); return;
			case 1: I.AddCoins(2000, "Purchase", "donate_pack_10"); return;
			case 2: I.AddCoins(3000, "Purchase", "donate_pack_11"); return;
			case 3: I.AddCoins(7500, "Purchase", "donate_pack_12"); return;
			case 4: I.AddCoins(10000, "Purchase", "donate_pack_13"); return;
			case 5: I.AddCoins(5000, "Purchase", "donate_pack_5"); return;
			case 6:
				Main.SET_SecurePlayersPrefs("d2", 1);
				I.CheckDonateItems();
				return;
			case 7:
				Main.SET_SecurePlayersPrefs("d3", 1);
				I.CheckDonateItems();
				return;
			case 8:
				Main.SET_SecurePlayersPrefs("d4", 1);
				I.CheckDonateItems();
				return;
			// The starter pack grants coins, fully upgrades the Veteran and unlocks all decals.
			// When bought from its own window it returns to the garage and skips the steps below.
			case 9: // Starter Pack
				I.AddCoins(5000, "Purchase", "donate_pack_6");
				Main.SET_SecurePlayersPrefs("d6", 1);

				FullUpgradeCar(CarName.Veteran);
				UnlockAllDecals();

				is_starter_pack = is_starter_pack_show_popup = false;
				if (WindowGUI.current == I.w_starter_pack)
				{
					I.w_garage.Show(false);
					return;
				}
				break;
			// This pack always returns, so it never reaches the ad-disable step or the sound.
			case 10: // Special Pack #2
				I.AddCoins(15000, "Purchase", "donate_pack_7");
				Main.SET_SecurePlayersPrefs("d7", 1);
				FullUpgradeCar(CarName.Slogger);

				is_special_pack_2 = is_special_pack_2_show_popup = false;
				if (WindowGUI.current == I.w_special_pack_2)
				{
					I.w_garage.Show(false);
				}
				I.CheckDonateItems();
				return;
			case 11:
				I.AddCoins(1000, "Purchase", "donate_pack_8");
				Main.SET_SecurePlayersPrefs("d8", 1);
				I.CheckDonateItems();
				if (WindowGUI.current == I.w_halloween_pack)
				{
					I.GoToBackWindow();
					return;
				}
				break;
			case 12:
				RestoreFuelAndAdditionalMax(1);
				break;
			default:
				return;
		}

		// The cases that reach here (9, 11 and 12) disable ads on this platform. When
		// interstitials are on, they first set "first_donate_and_attempts" to 0 if it is missing.
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY)
		{
			if (is_adv_show_interstitial)
			{
				if (!Main.HAS_KeyPlayersPrefs("first_donate_and_attempts"))
				{
					Main.SET_SecurePlayersPrefs("first_donate_and_attempts", 0);
					Main.DebugLog("first_donate_and_attempts: 0");
				}
			}

			I.DisableAdv();
		}

		SoundScript.PlaySound(SoundScript.Buy);
	}

	public void VideoCallBack()
	{
		// The 500 coins are granted before going back and showing the reward dialog.
		AddCoins(500, "Commercial", "CommercialShown");
		GoToBackWindow();
		Adunion4Unity.Instance.ShowVideoRewardDlg(500);
	}

	public void VideoCallBack_Car()
	{
		Adunion4Unity.Instance.HiddenVideoIcon();
		// The unlock is written with plain PlayerPrefs, not through the secure pref helpers used
		// elsewhere in this file.
		UnityEngine.PlayerPrefs.SetInt("car" + Main.current_car_id, 1);
		Adunion4Unity.Instance.Toast("Congratulation!You can buy it now!");
		RefreshGarage();
	}

	public void VideoCallBack_Add500()
	{
		AddCoins(500, "Commercial", "CommercialShown");
		Adunion4Unity.Instance.ShowVideoRewardDlg(500);
	}
	#endregion
}
