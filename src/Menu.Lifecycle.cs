/*
 * Runs the menu object's lifecycle. Start reads the saved sound, music, graphics, vibration,
 * notification and debug flags, sets per-platform UI and ads, and sizes the cameras to the aspect
 * ratio. It then loads the garage scene, either at once or after a short coroutine delay.
 * SceneLoaded then picks the window to show: build index 1 is the garage, where a return from a
 * race chooses among promos, the rate prompt, ads and pack popups, and any other index above 0 is
 * a race. Pause and ResumePause share is_paused, Time.timeScale, last_volume and
 * is_tutorial_paused, and ResumePause acts only while timeScale is below 1. Escape and the
 * application pause and focus callbacks send back-navigation and auto-pause through these same
 * methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine.SceneManagement;

public partial class Menu : MonoBehaviour 
{
	// Use this for initialization
	void Start() 
	{
		Adunion4Unity.Instance.PrintChild(donate_coins_rewarded.transform);
		// Escape ignores input unless isNullClick is true.
		isNullClick = true;
		Main.isTouch = true;
		Main.isJoystick = false;
		// Passing false only loads the saved sound flag and syncs the cross icons; nothing is
		// toggled or written.
		ChangeSound(false);
		
		// Both branches end in Init, which loads the garage scene; the coroutine only delays that
		// load.
		if (is_show_logos && !Application.isEditor)
		{
			StartCoroutine(ShowCompanyLogos());
		}
		else
		{
			Init();
		}
			
		// The stored GFX pref wins; the default only applies when no value is saved (HIGH on
		// devices, ULTRA in the editor).
		GFX gfx_default = GFX.HIGH;
		if (Application.isEditor) gfx_default = GFX.ULTRA;
		int gfx_quality = Main.GET_SecurePlayersPrefs("GFX", (int)gfx_default);
		// On Steam the quality level comes from QualitySettings instead of the pref. Any level
		// above ULTRA is replaced by the default.
		if (BridgePHP.sn == SN_PLATFORM.PC_STEAM) 
		{
			gfx_quality = QualitySettings.GetQualityLevel();
			if (gfx_quality > (int)GFX.ULTRA) gfx_quality = (int)gfx_default;
		}
		// Values above ULTRA are not applied, so Main.GraphicsQuality keeps its current value before
		// SetGraphicsSettings runs.
		if (gfx_quality <= (int)GFX.ULTRA) Main.GraphicsQuality = (GFX)gfx_quality;
		SetGraphicsSettings(false);
		
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.AMAZON) 
		{
			// A default of -1 marks the choice as not yet made; on the first garage load
			// SceneLoaded sees -1 and opens w_notifications before any other window.
			MyNotifications.is_active = Main.GET_SecurePlayersPrefs("is_notifications", -1);
		}
		else 
		{
			// Zero here means the notifications window is never offered on these platforms.
			MyNotifications.is_active = 0;
		}
		
		if (BridgePHP.sn != SN_PLATFORM.GOOGLE_PLAY)
		{
			replay_tab_friends.SetActive(false);
		}
		
		if (UnityEngine.SystemInfo.supportsVibration)
		{
			// The pref is stored inverted: the default 0 means vibration is on, and any non-zero
			// value turns it off.
			TouchSense.is_vibro_enabled = Main.GET_SecurePlayersPrefs("is_vibro_enabled", 0) == 0;
		}
		else
		{
			TouchSense.is_vibro_enabled = false;
		}
		
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.AMAZON)
		{
			CheckForSpecialPacks();
		}
		
		// The vibration section of the About screen is visible only on Google Play, and the footer
		// layout shifts to fit it.
		AboutTactileEffects(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY);

		// These debug flags use 1 for on, the opposite of the sound, music and vibration prefs.
		Main.isTiltWithButtons = Main.GET_SecurePlayersPrefs("isTiltWithButtons", 0) == 1;
		Main.isFPS = Main.GET_SecurePlayersPrefs("isFPS", 0) == 1;
		Main.isLogs = Main.GET_SecurePlayersPrefs("isLogs", 0) == 1;
		if (fps_counter != null) fps_counter.SetActive(Main.isFPS);
		
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON) 
		{
			// SceneLoaded shows the rate window only when counter_rate_me is positive and a
			// multiple of 10, such as 10 or 20; with -1 that test fails.
			counter_rate_me = -1;
			RewardsInitOnStart();
		}
		else if (BridgePHP.sn == SN_PLATFORM.TIZEN) 
		{
			counter_rate_me = -1;
		}
		
		is_cheat_used = Main.GET_SecurePlayersPrefs("cheat", 0) == 1;
		
		// ChangePosers, reached through the next call, writes these same two fields again after
		// repositioning.
		last_screen_height = Screen.height;
		last_screen_width = Screen.width;
		// Sets the menu camera size, the garage field of view and the CarController camera
		// distances from the current aspect ratio.
		ChangeScreenOrthographicSize();
		SetStartScaleForButtons();
		
		UpdateAchievements();
		UpdateHelpItemsStatus();
		CheckDonateItems();
		
		arrow_car_prev_ren = arrow_car_prev.GetComponent<Renderer>();
		arrow_car_next_ren = arrow_car_next.GetComponent<Renderer>();
		map_go_with_ghost_ren = map_go_with_ghost.GetComponent<Renderer>();
		car_buy_renderer = car_buy.GetComponent<Renderer>();
		replay_title_textmesh = replay_title.GetComponent<TextMesh>();
		
		donate_button_trans = donate_button.transform;
		
		coins_rewarded_button_start_scale = coins_rewarded_button.localScale;
		
		complete_hp_block_start_local_scale_x = complete_hp_block.localScale.x;
		
		// Plain white at 30% alpha.
		inactive_color = Color.white;
		inactive_color.a = 0.3f;
		LoadingCircle(false);
		
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE) 
		{
			if (facebook_controller != null) 
				facebook_controller.gameObject.SetActive(true);
			if (twitter_controller != null) 
				twitter_controller.gameObject.SetActive(true);
		}
		
		//Адвертузинг
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON || 
		    BridgePHP.sn == SN_PLATFORM.WINDOWS || BridgePHP.sn == SN_PLATFORM.TIZEN || BridgePHP.sn == SN_PLATFORM.WEBGL_PORTALS)
		{
			if (adv_contoller != null) adv_contoller.Init();
		} 
		else
		{
			if (adv_contoller != null) adv_contoller.enabled = false;
		}
		
		// On these platforms the back button and large achievements panel are always shown;
		// elsewhere the back and bottom-right map controls are hidden when a gamepad is available.
		if (BridgePHP.sn == SN_PLATFORM.PREMIUM_NO_WWW || BridgePHP.sn == SN_PLATFORM.WEBGL_PORTALS || BridgePHP.sn == SN_PLATFORM.PC_STEAM)
		{
			map_back.SetActive(true);
			map_right_bottom.SetActive(false);
			main_info.SetActive(false);
			main_achievements_big.SetActive(true);
		}
		else
		{
			main_info.SetActive(true);
			map_back.SetActive(!IsGamepadAvailable());
			map_right_bottom.SetActive(!IsGamepadAvailable());
			main_achievements_big.SetActive(false);
		}
	}
	
	/// <summary>
	/// Showing the vibration block moves the footer and end point down by 1.4 units each: -12
	/// becomes -13.4, and -14.6 becomes -16.
	/// </summary>
	private void AboutTactileEffects(bool is_show)
	{
		about_vibration.SetActive(is_show);
		Vector3 temp = about_footer.localPosition;
		temp.y = is_show ? -13.4f : -12f;
		about_footer.localPosition = temp;
		
		temp = about_end_point.localPosition;
		temp.y = is_show ? -16f : -14.6f;	
		about_end_point.localPosition = temp;
	}
	
	private void SetStartScaleForButtons()
	{
		butt_accel.SetScale();
		butt_fire.SetScale();
		butt_nitro.SetScale();
		butt_pause.SetScale();
		butt_tilt_left.SetScale();
		butt_tilt_right.SetScale();
	}
	

	/// <summary>
	/// Sound is saved inverted (0 on, 1 off). When toggling, the engine audio restarts only outside
	/// the garage but is stopped anywhere; both paths then sync the two cross icons with the final
	/// flag.
	/// </summary>
	private void ChangeSound(bool is_change)
	{
		if (is_change)
		{
			Main.isSound = !Main.isSound;
			if (Main.isSound) Main.SET_SecurePlayersPrefs("isSound", 0);
			else Main.SET_SecurePlayersPrefs("isSound", 1);
			
			if (CarController.I != null && CarController.I.myaudio != null)
			{
				if (Main.isSound)
				{
					if (!is_garage) CarController.I.myaudio.Play();
				}
				else
				{
					CarController.I.myaudio.Stop();
				}
			}
		}
		else
		{
			Main.isSound = Main.GET_SecurePlayersPrefs("isSound", 0) == 0;
		}
		
		cross_sound.SetActive(!Main.isSound);
		pause_cross_sound.SetActive(!Main.isSound);
	}
	
	/// <summary>
	/// Static, so music can be read without a Menu instance; 0 or a missing key means music is on.
	/// </summary>
	public static void LoadMusicPrefs()
	{
		Main.isMusic = Main.GET_SecurePlayersPrefs("isMusic", 0) == 0;
	}
	
	/// <summary>
	/// When music is turned on, the garage starts menu music, and a race starts race music only if
	/// it is not paused. Turning music off stops both tracks.
	/// </summary>
	private void ChangeMusic(bool is_change)
	{
		if (is_change)
		{
			Main.isMusic = !Main.isMusic;
			
			if (Main.isMusic)
			{
				Main.SET_SecurePlayersPrefs("isMusic", 0);
			}
			else 
			{
				Main.SET_SecurePlayersPrefs("isMusic", 1);
			}
			
			if (Main.isMusic)
			{
				if (is_garage && !SoundScript.MenuMusic.isPlaying)
				{
					SoundScript.PlayMusic(SoundScript.MenuMusic, true);
				}
				else if (!is_garage && !is_paused && !SoundScript.RaceMusic.isPlaying)
				{
					SoundScript.PlayMusic(SoundScript.RaceMusic, false);
				}
			}
			else
			{
				SoundScript.MenuMusic.Stop();
				SoundScript.RaceMusic.Stop();
			}
		}
		else
		{
			LoadMusicPrefs();
		}
		
		cross_music.SetActive(!Main.isMusic);
		pause_cross_music.SetActive(!Main.isMusic);

	}
	
	#region Логотипы компаний
	IEnumerator ShowCompanyLogos()
	{
		// WaitForSeconds uses scaled time, so this delay would stall if timeScale were 0.
		yield return new WaitForSeconds(0.5f);
		if (Application.isEditor) yield return new WaitForSeconds(0.5f);

		Init();
		
	}
	
	//Инициализация (из Start)
	private void Init()
	{
		Main.LoadLevel("garage", false);
	}
	#endregion
	
	/// <summary>
	/// Index 0 only unblocks input and returns. Index 1 is the garage, and every other index is
	/// handled as a race.
	/// </summary>
	void SceneLoaded(Scene scene, LoadSceneMode e)
	{
		// Input is unblocked before the index check, so even index 0 clears the block.
		Main.isBlockInputThenLoadingLevel = false;
		
		if (scene.buildIndex == 0) return;
		
		is_garage = scene.buildIndex == 1;
		Main.DebugLog("SceneLoaded: " + scene.buildIndex + " (" + scene.name + "), is_garage: " + is_garage);
		
		is_tutorial_paused = false;
		
		bool show_adv = false;
		
		// Undoes any race pause (timeScale, volume, audio) without navigating to a window.
		ResumePause(false);

		if (scene.buildIndex == 1)
		{//Мы в гараже
			bool is_go_back_screen = true;

			if (Fuel.I != null && !Fuel.I.enabled) Fuel.I.enabled = true;
			
			// Return path from a race: it runs only after the first garage load, and only while
			// the main menu window is closed.
			if (!is_first_load_garage && !w_main_menu.gameObject.activeSelf)
			{
				// A map load, a multiplayer race or level id 0 sends the player to the map (or to
				// the main menu after multiplayer). Any other race returns to the garage window.
				if (is_load_map || CarController.is_multiplayer || (Main.current_level != null && Main.current_level.id == 0))
				{
                    // With a gamepad the level stays selected and its click counter resets, so
                    // Escape on the map needs two more clicks before it hides the map panel.
                    if (IsGamepadAvailable())
                    {
                        Main.current_level_clicks = 0;
                    }
                    else if (is_load_map)
                    {
                        Main.current_level = null;
                    }

                    if (CarController.is_multiplayer)
					{
						Main.current_level = null;
						w_main_menu.Show(false);
					}
					else
					{
						w_map.Show(false);
					}
					
					RefreshGarage();
				}
				else
				{
					w_garage.Show(false);
				}
				
				// Cleared only after the branch above has read them.
				CarController.is_play_with_ghost = false;
				CarController.is_multiplayer = false;
				w_gameplay.Hide();
				w_complete.Hide();
				
				if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON || 
				    BridgePHP.sn == SN_PLATFORM.WINDOWS || BridgePHP.sn == SN_PLATFORM.TIZEN || BridgePHP.sn == SN_PLATFORM.WEBGL_PORTALS)
				{
					// Each promo step is skipped once an earlier one reports success. Step 1 needs
					// is_adv_show_interstitial and step 2 needs it false, so at most one promo is
					// reported shown per return.
					bool is_show_promo = false;
					if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY && adv_contoller != null)
					{
						if (!is_starter_pack_show_popup && !is_special_pack_2_show_popup && !is_halloween_pack_show_popup)
						{//Не показываем попапы Донат
							if (is_adv_show_interstitial && Fuel.I != null && !Fuel.is_unlimit && Fuel.GetGlobalFuel() <= 0)
							{//показываем рекламу
								is_show_promo = adv_contoller.ShowPromo(1);
							}
							
							if (!is_adv_show_interstitial && !is_show_promo)
							{//Если пробег был до 3 повторений, показать акцию о покупке
								if (Main.HAS_KeyPlayersPrefs("first_donate_and_attempts"))
								{
									// Runs only if the key already exists. From a stored 1, 2 is
									// written. From a stored 2, promo 2 is tried, and 3 is written
									// only if it shows, so a failed attempt retries on the next
									// return. Once 3 is stored, the next value is 4 and this block
									// does nothing.
									int first_donate_and_attempts = Main.GET_SecurePlayersPrefs("first_donate_and_attempts", 0) + 1;
									if (first_donate_and_attempts <= 3)
									{
										if (first_donate_and_attempts == 3)
										{
											is_show_promo = adv_contoller.ShowPromo(2);
											if (is_show_promo) Main.SET_SecurePlayersPrefs("first_donate_and_attempts", first_donate_and_attempts);
										}
										else
										{
											Main.SET_SecurePlayersPrefs("first_donate_and_attempts", first_donate_and_attempts);
											Main.DebugLog("Increment first_donate_and_attempts: " + first_donate_and_attempts);
										}
									}
								}
							}
							
							//Акция 3
							if (!is_show_promo && is_adv_show_interstitial && is_promo_pack3_show)
							{
								if (adv_contoller.ShowPromo(3))
								{
									// The flag is cleared only after a successful show, so a
									// failed promo is retried on a later return.
									is_promo_pack3_show = false;
									is_show_promo = true;
								}
							}
							
							//Акция 4
							if (!is_show_promo && is_promo_pack4_show)
							{
								if (adv_contoller.ShowPromo(4))
								{
									is_promo_pack4_show = false;
									is_show_promo = true;
								}
							}
						}
					}
					
					// A shown promo sets show_adv, which skips the SwitchUpgradesOrDecals(true,
					// true) call at the end of the garage branch.
					if (is_show_promo)
					{
						show_adv = true;
						SwitchUpgradesOrDecals(true, false);
					}
					else
					{
						// Once is_already_show_rate_me is set, the rate window is not shown again,
						// even when the counter matches.
						if (!is_already_show_rate_me && counter_rate_me > 0 && counter_rate_me % 10 == 0)
						{
							is_already_show_rate_me = true;
							w_rate_me.Show(false);
						}
						
						// The regular ad is held back while the garage tutorial is due.
						if (adv_contoller != null && !IsNeedShowGarageTutorial())
						{
							adv_contoller.ShowAdv();
						}
					}
					
					//Показ попапов Донат
					if (is_starter_pack_show_popup)
					{
						// Purchasing is initialised before each pack window opens. Only the first
						// pending popup opens per return; the other flags stay set for later
						// returns.
						Purchaser.I.InitializePurchasing();
						w_starter_pack.Show(false);
						is_starter_pack_show_popup = false;
					}
					else if (is_special_pack_2_show_popup)
					{
						Purchaser.I.InitializePurchasing();
						w_special_pack_2.Show(false);
						is_special_pack_2_show_popup = false;
					}
					else if (is_halloween_pack_show_popup)
					{
						Purchaser.I.InitializePurchasing();
						w_halloween_pack.Show(false);
						is_halloween_pack_show_popup = false;
					}
				}
			}
			else
			{
				// Reached on the first garage load, or on a return while the main menu is already
				// open.
				if (is_first_load_garage)
				{
					if (Main.GraphicsQuality < GFX.HIGH)
					{
						// Below HIGH the menu camera does not clear its buffer.
						cam_menu.clearFlags = CameraClearFlags.Nothing;
					}
						
					ChangeMusic(false);
					
					if (MyNotifications.is_active == -1)
					{
						// When a blocking first window opens, is_go_back_screen is cleared so menu
						// music is not started under it.
						is_go_back_screen = false;
						w_notifications.Show(false);
					}
					else
					{
						// The web portals need both a session id and an auth key; if either is
						// missing, the login loader opens instead of the menu.
						if ((BridgePHP.sn == SN_PLATFORM.WEBGL_VK || BridgePHP.sn == SN_PLATFORM.WEBGL_KONG) &&
						    (string.IsNullOrEmpty(BridgePHP.sid) || string.IsNullOrEmpty(BridgePHP.auth_key)))
						{
							is_go_back_screen = false;
							w_loader_login.Show(false);
						}
						else
						{
							//Даем 1000 монет при первом запуске
							if (BridgePHP.sn == SN_PLATFORM.IFREE && !Main.HAS_KeyPlayersPrefs("co") && GetCoins() == 0)
							{
								// Writing "co" creates the key, so the bonus cannot be granted
								// again on a later launch. It also requires a coin balance of 0.
								Main.SET_SecurePlayersPrefs("co", 1000);
								w_bonus_1000.Show(false);
								Main.DebugLog("Bonus - 1000 Coins.");
							}
							else
							{
								w_main_menu.Show(false);
							}
						}
					}

					// Later garage loads take the return path above.
					is_first_load_garage = false;
				}
				
				RespawnCar();
			}
			
			if (is_go_back_screen)
			{
				if (Main.isMusic && is_garage && !SoundScript.MenuMusic.isPlaying)
				{
					SoundScript.PlayMusic(SoundScript.MenuMusic, true);
				}
			}
			
			if (!show_adv)
			{
				SwitchUpgradesOrDecals(true, true);
			}
		}
		else
		{//Значит мы в гонке
			Main.I.CheckDeadMoroz(); 
			
			RespawnCar();
			w_garage.Hide();
			w_gameplay.Show(false);
		}
	}
	
	/// <summary>
	/// On resume this refreshes fuel (unless fuel is unlimited), closes an open completion
	/// screenshot and clears notifications when they are enabled. On suspend it stops vibration and
	/// auto-pauses.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
		if (!pauseStatus)
		{
			if (Fuel.I != null && !Fuel.is_unlimit) Fuel.I.CheckFuelForRefresh();
			
			if (WindowGUI.current == w_complete &&
			    Screenshoter.I != null && complete_main_block.activeSelf &&
			    Screenshoter.I.complete_screenshot_renderer.gameObject.activeSelf)
			{//Скриншот открыт - закроем его
				Screenshoter.I.complete_screenshot_renderer.gameObject.SetActive(false);
			}
			
			if (MyNotifications.is_active == 1) MyNotifications.ClearAll(false);

		} 
		else
		{
			//Выключаем вибро
			if (!Application.isEditor && !TouchSense.is_vibro_init_failed && TouchSense.is_vibro_enabled) TouchSense.instance.stopPlayingBuiltinEffect();
			
			OnPause();
		}
	}
	
	/// <summary>
	/// Losing focus and suspending can both fire, but OnPause checks is_paused, and Pause(true)
	/// sets it, so the second call does nothing.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) 
	{
		if (!focusStatus) 
		{
			OnPause();
		}
	}
	
	private void OnPause()
	{
		// Time.timeScale > 0 stops a second pause when the game is already frozen, such as by
		// Pause(false) under the save-fuel window.
		if (!is_garage && !is_paused && !CarController.is_gameover && !w_save_fuel.gameObject.activeSelf && Time.timeScale > 0)
		{
			Pause(true);
		}
	}
	
	/// <summary>
	/// The child window wins over the current one, and its back_window wins over
	/// WindowGUI.last_window. The method returns false when neither exists, and Escape then offers
	/// the exit dialog from the main menu.
	/// </summary>
	public bool GoToBackWindow()
	{
		WindowGUI window_to_go = WindowGUI.current;
		if (WindowGUI.current_child != null) window_to_go = WindowGUI.current_child;
		
		if (window_to_go != null && ((window_to_go.back_window != null) || WindowGUI.last_window != null))
		{
			if (window_to_go.back_window != null)
			{
				window_to_go.back_window.Show(false);
			}
			else
			{
				WindowGUI.last_window.Show(false);
			}
			return true;
		}
		else return false;
	}
	
	//Нажатие выхода через приложения
	public void Escape()
	{
		// Escape does nothing while an ad impression is on screen.
		if (ChartboostSDK.Chartboost.isInitialized() && ChartboostSDK.Chartboost.isImpressionVisible())
			return;
		
		// In multiplayer, Escape is ignored on the second multiplayer screen.
		if (CarController.is_multiplayer && 
		    WindowGUI.current == w_multiplayer && multiplayer_screen_2.activeSelf) return;
		
		if (!Main.isBlockInputThenLoadingLevel && !block_screen_bg.activeSelf && isNullClick)
		{//Если блокировки нет
			// In a race the first matching branch wins. For example, with the pause window open,
			// Escape resumes and navigates back instead of pausing again.
			if (!is_garage)
			{//мы в гонке
				if (!is_paused && !CarController.is_gameover && !w_save_fuel.gameObject.activeSelf)
				{//окно предложения докупить бензин закрыто
					Pause(true);
				}
				else if (is_paused && w_pause.gameObject.activeSelf)
				{
					AdVedioCallBack.pause = false;
					ResumePause(true);
				}
				else if (w_save_fuel.gameObject.activeSelf)
				{
					// This unfreezes the race without back-navigation and returns to the gameplay
					// window.
					ResumePause(false);
					w_gameplay.Show(false);
				}
				else if (w_revive.gameObject.activeSelf)
				{
					ReviveCancel();
				}
				else if (complete_screenshot_block.activeInHierarchy)
				{
					if (Screenshoter.I != null)
					{
						Screenshoter.I.HideInComplete();		
					}
				}
				else if (complete_main_block.activeInHierarchy || w_intro_1.gameObject.activeInHierarchy)
				{//если окно со списками
					ExitToGarage();
				}
				else
				{
					// After game over with none of the windows above open, Escape does nothing.
					if (!CarController.is_gameover)
					{
						GoToBackWindow();
					}
				}
			}
			else
			{
				// Escape is ignored until Time.time passes butt_go_last_time_clicked, and while
				// the saves window is open.
				if (Time.time > butt_go_last_time_clicked && 
				    !w_saves.gameObject.activeSelf)
				{
					if (WindowGUI.current == w_map && 
							Main.current_level != null && WindowGUI.current_child != w_unlock_full_game)
					{
						// Without a gamepad the map panel hides at once; with one, it needs at
						// least two level clicks first.
						if (!IsGamepadAvailable() || (IsGamepadAvailable() && Main.current_level_clicks >= 2))
						{
							HideMapPanel(true);
							return;
						}
					}
					
					if (!GoToBackWindow())
					{
						// The exit dialog opens only when there is no window to go back to and the
						// main menu is showing.
						if (w_main_menu.gameObject.activeSelf) w_exit.Show(false);
					}
				}
			}
		}
	}
	
	public void ShowSaveFuelWindow(int fuel_used_perc)
	{
		// Pause(false) freezes time and mutes audio but leaves is_paused false. Escape therefore
		// falls through to its save-fuel branch instead of the pause-window branch.
		Pause(false);
		w_save_fuel.Show(false);
		Main.AnalyticsShowSaveFuelWindow(fuel_used_perc);
	}
	
	//поставить гонку на паузу
	private void Pause(bool show_window_pause, bool is_tutorial = false)
	{
		// Nothing happens after game over, including the freeze.
		if (!CarController.is_gameover)
		{
			//Выключаем вибро
			if (!Application.isEditor && !TouchSense.is_vibro_init_failed && TouchSense.is_vibro_enabled) TouchSense.instance.stopPlayingBuiltinEffect();
			
			if (is_tutorial)
			{
				SoundScript.Nitro1.Pause();
				SoundScript.Nitro2.Pause();
			}
			
			if (Main.isSound && CarController.I != null && CarController.I.myaudio.isPlaying)
			{
				CarController.I.myaudio.Pause();
			}
			
			// The volume is saved even in tutorial mode, where it is not muted; ResumePause
			// restores this value.
			last_volume = AudioListener.volume;
			if (!is_tutorial)
			{
				AudioListener.volume = 0;
			}
			Time.timeScale = 0;
			
			if (!is_tutorial && Main.isMusic && !is_garage && SoundScript.RaceMusic.isPlaying)
			{
				SoundScript.RaceMusic.Pause();
			}
			
			// A pause taken while the auto tutorial's help window is over gameplay is marked as a
			// tutorial pause, so ResumePause reopens that help step instead of going back.
			if (auto_tutorial_index < help_items.Length && auto_tutorial_index >= 0 && w_gameplay.gameObject.activeSelf && w_help.gameObject.activeSelf)
			{
				is_tutorial_paused = true;
				w_gameplay.Hide();
			}
			else
			{
				is_tutorial_paused = false;
			}
			
			if (CarController.I != null) CarController.I.ClearHints();
			
			// Only this path sets is_paused and shows the pause window with its ad.
			if (show_window_pause)
			{
				Adunion4Unity.Instance.SetPause();
				is_paused = true;
				w_pause.Show(false);
				adv_contoller.AdMobShow();
			}			
		}
	}
	
	//возобновить гонку после паузы
	public void ResumePause(bool is_go_back_screen)
	{		
		// With timeScale at 1 the whole method is skipped, so a call without a prior freeze
		// changes nothing.
		if (Time.timeScale < 1f)
		{
			is_paused = false;
			Time.timeScale = 1;
			AudioListener.volume = last_volume;
			
			if (Main.isSound && CarController.I != null && !CarController.I.myaudio.isPlaying)
			{
				CarController.I.myaudio.Play();
			}
			
			// Race music restarts only after the race has started, so a pause before the start
			// stays quiet.
			if (Main.isMusic && !is_garage && !SoundScript.RaceMusic.isPlaying && CarController.is_started)
			{
				SoundScript.PlayMusic(SoundScript.RaceMusic, false);
			}
			
			//Убираем в фоне рекламу
			if (is_go_back_screen && !is_garage)
			{
				// A tutorial pause reopens gameplay and the current help step instead of
				// navigating back.
				if (is_tutorial_paused)
				{//Мы в тутуориале
					is_tutorial_paused = false;
					is_paused = false;
					w_gameplay.Show(false);
					ShowHelp(auto_tutorial_index, true);
				}
				else
				{//Рекламу убираем только в других случаях
					adv_contoller.AdMobHide();
					
					GoToBackWindow();
				}
			}
		}
	}
	
	void FullScreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
		
		if (!Screen.fullScreen)
		{//Восстанавливаем разрешение
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}
	}
	
	
	//Перепесчитать точки всех скриптов ScreenPoser
	private void ChangePosers()
	{
		// Posers whose objects are gone are skipped. The stored screen size is updated after every
		// poser and scaler has run.
		foreach(ScreenPoser item in screen_posers_list)
		{
			if (item != null && item.gameObject != null)
			{
				item.updatePosition();
			}
		}
		
		foreach(ScreenScaler item in screen_scalers_list)
		{
			item.updateScale();
		}
		
		last_screen_height = Screen.height;
		last_screen_width = Screen.width;
	}
	
	//Меняем размер сцены, если нужно
	private void ChangeScreenOrthographicSize()
	{
		Main.UpdateAspectRatio();
		
		// The first three thresholds are inclusive and the last two are strict. For example, a
		// ratio of 1.7 fails every test up to 1.61 and matches < 1.8, which gives orthographic
		// size 5, field of view 55, distances 5 to 10.5 and camera z 0. Wider ratios get a smaller
		// orthographic size.
		if (Main.aspect_ratio <= 1.26f)
		{//4:3
			cam_menu.orthographicSize = 6.4f;
			CameraGarage.field_of_view = 63;
			
			CarController.min_dist = 7f;
			CarController.max_dist = 13f;
			CarController.camera_z_pos = 1f;
		}			
		else if (Main.aspect_ratio <= 1.34f)
		{//3:2
			cam_menu.orthographicSize = 6.2f;
			CameraGarage.field_of_view = 60;
			
			CarController.min_dist = 7f;
			CarController.max_dist = 12.5f;
			CarController.camera_z_pos = 0.8f;
		}	
		else if (Main.aspect_ratio <= 1.51f)
		{//16:10
			cam_menu.orthographicSize = 6f;
			CameraGarage.field_of_view = 58;
			
			CarController.min_dist = 5f;
			CarController.max_dist = 11f;
			CarController.camera_z_pos = 0.4f;
		}
		else if (Main.aspect_ratio < 1.61f)
		{//15:9
			cam_menu.orthographicSize = 5.3f;
			CameraGarage.field_of_view = 59;
			
			CarController.min_dist = 5f;
			CarController.max_dist = 10.5f;
			CarController.camera_z_pos = 0.3f;
		}
		else if (Main.aspect_ratio < 1.8f)
		{//16:9
			cam_menu.orthographicSize = 5f; //высота обзора в юнитах
			CameraGarage.field_of_view = 55;
			
			CarController.min_dist = 5f;
			CarController.max_dist = 10.5f;
			CarController.camera_z_pos = 0f;
			
		}
		else
		{//2:1
			cam_menu.orthographicSize = 4.8f; //высота обзора в юнитах
			CameraGarage.field_of_view = 55;
			
			CarController.min_dist = 4.5f;
			CarController.max_dist = 10f;
			CarController.camera_z_pos = -0.7f;
		}
		
		// Posers and map borders are recalculated after the camera size has been set.
		ChangePosers();
		
		#region MapController		
		MapController.GetCameraBorder();	
		#endregion
	}
	
	
	//Проверяем, нужно ли показ туториала для гаража
	public bool IsNeedShowGarageTutorial()
	{
		// Once the completed flag is set, the tutorial is never offered again. It is offered only
		// for car 0 when that car is available. Any non-decal upgrade above level 0 marks it
		// completed and returns false; otherwise it returns true if at least one level-0 upgrade
		// is affordable. With car 0 at all level 0 and 50 coins, one upgrade priced 40 gives true.
		if (is_garage_tutorial_already_completed)
		{
			Main.DebugLog("is_garage_tutorial_already_completed");
			return false;
		}
		
		bool all_upgrades_closed = true;
		bool can_buy = false;
		
		if (Car.CurrentAvailable() && Main.current_car_id == 0)
		{
			foreach(ShopItem item in shop_items)
			{
				if (!item.is_decal)
				{
					int level = item.CurrentLvl();
					
					if (level > 0) 
					{
						all_upgrades_closed = false;
						is_garage_tutorial_already_completed = true;
						break; //хотя бы один апгрейд больше 0, значит мы уже прошли обучение - выходим
					}
					else
					{
						if (GetCoins() >= item.PriceFinal(level))
						{
							can_buy = true;
						}
					}
				}
			}
		}
		
		return all_upgrades_closed && can_buy;
	}
	
	//показать обучение в гараже в меню Улучшения
	public void ShowGarageTutorial()
	{
		// Uses the same level-0 and affordability test as IsNeedShowGarageTutorial to mark which
		// upgrades the tutorial highlights.
		foreach(ShopItem item in shop_items)
		{
			if (!item.is_decal)
			{
				int level = item.CurrentLvl();
				
				//Показывать можно только нулевые улучшения
				if (level == 0 && GetCoins() >= item.PriceFinal(level))
				{
					item.SetActiveByPosition(true);
				}
			}
		}
		SwitchUpgradesOrDecals(true, true);
		GarageBlockBG(true);
		w_garage_tutorial.Show(true);
	}
	
	public void GarageBlockBG(bool is_active)
	{
		garage_block_bg.SetActive(is_active);
	}
}
