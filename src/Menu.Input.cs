/*
 * Runs the menu's per-frame input and animation. Update polls video-ad icon taps, keyboard
 * shortcuts, screen-size changes and window-specific pulses and spinners. Unless an ad impression,
 * level loading or a blocking overlay stops it, Update then turns a touch tap into a click through
 * a raycast and PreClick. Gamepad navigation shares state: window_buttons holds the navigable
 * objects gathered by JoystickLoadBoxColliders, and current_button is the highlighted one, swapped
 * by JoystickSetNextButton and cleared by DisableCurrentButton. Garage car selection moves
 * Main.current_car_id, and RespawnCar instantiates the matching prefab.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;

public partial class Menu : MonoBehaviour
{
	void Update()
	{

		// Both branches request the same video ad. coinsIcon only decides which callback is
		// registered after the request: the car callback when it is false, the add-500 callback
		// when it is true.
		if (!Adunion4Unity.coinsIcon)
		{
			if (Adunion4Unity.Instance.CheckInVideoIconArea())
			{
				Adunion4Unity.Instance.ShowVideoAd("14");
				AdVedioCallBack.Instance.SetCallback(VideoCallBack_Car);
			}
		}

		if (Adunion4Unity.coinsIcon)
		{
			if (Adunion4Unity.Instance.CheckInVideoIconArea())
			{
				Adunion4Unity.Instance.ShowVideoAd("14");
				AdVedioCallBack.Instance.SetCallback(VideoCallBack_Add500);
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape))
			Escape();
		// These shortcuts exist only in the editor. With RightShift held, X runs both the coin
		// deletion and the special pack window below.
		if (Application.isEditor)
		{
			if (Input.GetKey(KeyCode.RightShift))
			{
				if (Input.GetKeyDown(KeyCode.X))
				{
					Main.DELETE_KeyPlayerPrefs("co");
					Car.SetHP(Car.max_hp, -1);
					Main.DebugLog("Delete coins");
				}
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				cam_menu.enabled = !cam_menu.enabled;
			}
			if (Input.GetKeyDown(KeyCode.P))
			{
				// The name records the resolution and timestamp, and adds "_no_gui" when the menu
				// camera is off. For example, a 1920x1080 shot with the camera off becomes
				// "Screenshot_1920x1080___<time>_no_gui.png".
				Application.CaptureScreenshot("Screenshot_"+Screen.width+"x"+Screen.height+"_"+System.DateTime.Now.ToString("__yyyy-MM-dd-hh-mm-ss")+(cam_menu.enabled?string.Empty:"_no_gui")+".png");
			}
			if (Input.GetKeyDown(KeyCode.H))
			{
				Purchaser.I.BuyProductID("promo_pack4_4");
			}
			if (Input.GetKeyDown(KeyCode.Z))
			{
				PlayerPrefs.DeleteKey("d8");
			}
			if (Input.GetKeyDown(KeyCode.X))
			{
				w_special_pack_2.Show(false);
			}
			// A timeScale below 1 is read as paused. The same F press also reaches the FullScreen
			// check below, which runs in every build.
			if (Input.GetKeyDown(KeyCode.F) && !CarController.is_gameover && !is_tutorial_paused)
			{
				if (Time.timeScale < 1f)
				{
					ResumePause(false);
				}
				else
				{
					Pause(false, false);
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.F))
		{
			FullScreen();
		}

		// The cached size is updated before scheduling, so one resize queues
		// ChangeScreenOrthographicSize once, 0.1 s later, instead of every frame.
		if (last_screen_width != Screen.width || last_screen_height != Screen.height)
		{
			last_screen_height = Screen.height;
			last_screen_width = Screen.width;
			Invoke("ChangeScreenOrthographicSize", 0.1f);
		}

		if (WindowGUI.current == w_garage)
		{
			ShopItemsLightAnimation();

			if (is_anim_arrow_car_prev)
			{
				// PingPong over real elapsed time times 1.5 gives t moving 0→1→0 every 4/3 s, even
				// while timeScale is 0. For example, 1.0 s elapsed gives 1.5, which maps to t =
				// 0.5.
				float t = Mathf.PingPong((Time.realtimeSinceStartup-Main.start_realtime) * 1.5f, 1.0f);
				// Only one arrow animates, and prev wins when both flags are set. A hovered arrow
				// lerps between the colors scaled by hover_color_transp.
				if (button_hover_ren == arrow_car_prev_ren)
				{
					arrow_car_prev_ren.material.color = Color.Lerp (arrow_car_orig_color * hover_color_transp, arrow_car_anim_color * hover_color_transp, t);
				}
				else
				{
					arrow_car_prev_ren.material.color = Color.Lerp (arrow_car_orig_color, arrow_car_anim_color, t);
				}
			}
			else if (is_anim_arrow_car_next)
			{
				float t = Mathf.PingPong((Time.realtimeSinceStartup-Main.start_realtime) * 1.5f, 1.0f);
				if (button_hover_ren == arrow_car_next_ren)
				{
					arrow_car_next_ren.material.color = Color.Lerp (arrow_car_orig_color * hover_color_transp, arrow_car_anim_color * hover_color_transp, t);
				}
				else
				{
					arrow_car_next_ren.material.color = Color.Lerp (arrow_car_orig_color, arrow_car_anim_color, t);
				}
			}

			if (is_available_car_buy)
			{
				// This uses raw realtimeSinceStartup rather than the offset from
				// Main.start_realtime, so its phase differs from the arrows.
				float t1 = Mathf.PingPong(Time.realtimeSinceStartup * 1.5f, 1.0f);
				if (button_hover_ren == car_buy_renderer)
				{
					car_buy_renderer.material.color = Color.Lerp (Color.white * hover_color_transp_light, item_color_anim_2_without_transp * hover_color_transp_light, t1);
				}
				else
				{
					car_buy_renderer.material.color = Color.Lerp (Color.white, item_color_anim_2_without_transp, t1);
				}
			}
		}
		else if (WindowGUI.current == w_map)
		{
			// The replay spinner shows only while a level is loading that either has a ghost
			// replay with points or is a halloween level.
			if (BridgePHP.is_loading && Main.current_level != null)
			{
				if ((Main.current_level.is_playable_with_ghost && Main.current_level.current_points > 0) || Main.current_level.is_halloween)
				{
					if (!replay_loading.gameObject.activeSelf)
						replay_loading.gameObject.SetActive(true);

					// Turns -150 degrees per second about the forward axis, independent of frame
					// rate.
					replay_loading.Rotate(Vector3.forward * -150.0f * Time.deltaTime);
				}
				else if (replay_loading.gameObject.activeSelf)
				{
					replay_loading.gameObject.SetActive(false);
				}
			}
			else if (replay_loading.gameObject.activeSelf)
			{
				replay_loading.gameObject.SetActive(false);
			}

			// replay_hint_timer holds a real-time deadline. While it is in the future, the title
			// pulses between white and orange.
			if (replay_hint_timer > 0.0f && replay_hint_timer > Time.realtimeSinceStartup)
			{
				replay_title_textmesh.color = Color.Lerp (Color.white, shop_item_orange, Mathf.PingPong((replay_hint_timer - Time.realtimeSinceStartup) * 1.5f, 1.0f));
			}

			// The ghost button pulses only while a replay exists and the button's alpha is above
			// 0.4.
			if (Main.current_level != null && Main.current_level.is_playable_with_ghost && ReplayController.current_replay != null &&
				map_go_with_ghost_ren.material.color.a > 0.4f
				)
			{
				float t = Mathf.PingPong((Time.realtimeSinceStartup-Main.start_realtime) * 1.5f, 1.0f);
				if (button_hover_ren == map_go_with_ghost_ren)
				{
					map_go_with_ghost_ren.material.color = Color.Lerp (hover_color_transp, Color.grey * hover_color_transp, t);
				}
				else
				{
					map_go_with_ghost_ren.material.color = Color.Lerp (Color.white, Color.grey, t);
				}
			}
		}
		else if (WindowGUI.current == w_complete)
		{
			if (BridgePHP.is_loading)
			{
				if (!rating_surv_loading.gameObject.activeSelf)
					rating_surv_loading.gameObject.SetActive(true);

				rating_surv_loading.Rotate(Vector3.forward * -150.0f * Time.deltaTime);
			}
			else if (rating_surv_loading.gameObject.activeSelf)
			{
				rating_surv_loading.gameObject.SetActive(false);
			}
			// Coin rewards update only on the Google Play and App Store platforms.
			if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE)
			{
				CoinsRewardUpdate();
			}
		}
		else if (WindowGUI.current == w_donate)
		{
			DonateCoinsTimer();
		}
		// The global spinner follows BridgePHP.is_loading whatever window is open.
		if (BridgePHP.I != null)
		{
			if (BridgePHP.is_loading)
			{
				if (!BridgePHP.I.www_global_loading.gameObject.activeSelf)
					BridgePHP.I.www_global_loading.gameObject.SetActive(true);

				BridgePHP.I.www_global_loading.Rotate(Vector3.forward * -150.0f * Time.deltaTime);
			}
			else if (BridgePHP.I.www_global_loading.gameObject.activeSelf)
			{
				BridgePHP.I.www_global_loading.gameObject.SetActive(false);
			}
		}

		if (is_garage)
		{
			// The donate button scale swings between 0.75 and 0.85 on a 2-second cycle.
			float scale = Mathf.Lerp(0.75f, 0.85f, Mathf.PingPong(Time.realtimeSinceStartup, 1.0f));
			donate_button_trans.localScale = new Vector3(scale, scale, 1.0f);
		}


		// The selected button pulses between its saved color and joystick_color_2. The renderer is
		// looked up lazily and cached in current_button_ren, which DisableCurrentButton clears.
		if (IsGamepadAvailable())
		{
			if (current_button != null)
			{
				if (!(Main.current_level_clicks == 1 && WindowGUI.current == w_map))
				{
					if (current_button_ren == null)
					{
						current_button_ren = current_button.GetComponent<Renderer> ();
					}

					if (current_button_ren != null)
					{
						current_button_ren.material.color = Color.Lerp (joystick_color_2, joystick_color_1, Mathf.PingPong ((Time.realtimeSinceStartup - joystick_start_realtime) * 2.0f, 1.0f));
					}
				}
			}
		}

		// Nothing below this point runs while a Chartboost impression is visible, a level is
		// loading or the block screen is shown.
		if (Chartboost.isInitialized() && Chartboost.isImpressionVisible())
		{
			return;
		}
		if (Main.isBlockInputThenLoadingLevel || block_screen_bg.activeSelf)
		{
			return;
		}

		// Touch clicks continue only if at least one holds: the garage is open past
		// butt_go_last_time_clicked, one of the listed windows is active, or help is showing
		// during the auto tutorial.
		if (
			!(is_garage && Time.time > butt_go_last_time_clicked) &&
			!w_complete.gameObject.activeSelf &&
			!w_pause.gameObject.activeSelf  &&
			!w_intro_1.gameObject.activeSelf &&
			!w_intro_2.gameObject.activeSelf &&
			!(w_help.gameObject.activeSelf && !is_now_auto_tutorial) &&
			!w_save_fuel.gameObject.activeSelf &&
			!w_revive.gameObject.activeSelf
		)
		{
			return;
		}

		// A tap is recognised in stages. Began records the collider and position, and a drag over
		// 25 px cancels it. Ended on the same collider clicks. Moved frames return before any
		// raycast.
		if (Main.isTouch && isNullClick)
		{
			if (Input.touchCount > 0)
			{
				Touch t = Input.GetTouch(0);
				if (t.phase == TouchPhase.Moved)
				{
					if (last_collider != null && began_tap_pos != Vector2.zero)
					{
						// Example: a touch beginning at (100,100) and moving to (120,120) travels
						// about 28.3 px, which cancels the tap.
						if (Vector2.Distance (began_tap_pos, t.position) > 25.0f)
						{
							last_collider = null;
							began_tap_pos = Vector2.zero;
						}
					}
					return;
				}
				else if (isNullClick && Physics.Raycast(cam_menu.ScreenPointToRay(t.position), out hit, 40.0f, raycastLayers))
				{
					if (t.phase == TouchPhase.Began)
					{
						last_collider = hit.collider;
						began_tap_pos = t.position;
					}
					else if (t.phase == TouchPhase.Ended)
					{
						// A release over a different collider than the one pressed does nothing.
						// last_collider is cleared first, so a repeated Ended cannot click twice.
						if (last_collider == hit.collider)
						{
							last_collider = null;
							PreClick (hit.collider.gameObject, true);
						}
					}
				}
			}
		}
	}

	public static bool IsGamepadAvailable()
	{
		return Main.isJoystick;
	}

	/// <summary>
	/// Objects on layer 21 are ignored, the same layer JoystickLoadBoxColliders excludes. A
	/// clickable renderer's previous color is kept in last_gui and color_last before it is lit.
	/// </summary>
	void PreClick(GameObject click_go, bool is_sound)
	{
		if (click_go.layer == 21)
		{
			return;
		}

		if (click_go.GetComponent<Renderer>() && click_go.GetComponent<Renderer>().material.HasProperty("_Color"))
		{
			last_gui = click_go.GetComponent<Renderer>();
			color_last = last_gui.material.color;
			last_gui.material.color = color_light;
		}

		// The take-photo button clicks without the button sound.
		if (is_sound && click_go != Screenshoter.I.take_photo_butt)
		{
			SoundScript.PlaySound(SoundScript.Button);
		}

		StartCoroutine(Click_Go(click_go, click_go.name));
	}

	/// <summary>
	/// Restores the hovered renderer to button_hover_color unless button_hover_ignore is set, and
	/// always drops the reference.
	/// </summary>
	void CheckDisableButtonHovers()
	{
		if (button_hover_ren != null)
		{
			if (!button_hover_ignore)
			{
				button_hover_ren.material.color = button_hover_color;
			}
			button_hover_ren = null;
		}
	}

	/// <summary>
	/// The default is applied only if it is active. On the map, it is applied only when no level is
	/// selected.
	/// </summary>
	void SetDefaultButton(GameObject default_button)
	{
		if (default_button != null && default_button.activeInHierarchy)
		{
			if (WindowGUI.current != w_map || (WindowGUI.current == w_map && Main.current_level == null))
			{
				DisableCurrentButton();
				JoystickSetNextButton(default_button);
			}
		}
	}

	/// <summary>
	/// Rebuilds window_buttons from every BoxCollider under the open child window, or the main
	/// window, including inactive ones, without layer 21 or duplicates. current_button is dropped
	/// afterwards if it is missing from the list or inactive.
	/// </summary>
	public void JoystickLoadBoxColliders(GameObject default_button)
	{
		bool is_current_button_valid = false;

		SetDefaultButton(default_button);
		// In the garage with no child window, the last selected button overrides the default.
		if (last_button != null && WindowGUI.current == w_garage && WindowGUI.current_child == null)
		{
			JoystickSetNextButton(last_button);
		}

		GameObject current_go = null;
		if (WindowGUI.current_child != null)
		{
			current_go = WindowGUI.current_child.gameObject;
		}
		else if (WindowGUI.current != null)
		{
			current_go = WindowGUI.current.gameObject;
		}
		if (current_go != null)
		{
			BoxCollider[] childs = current_go.GetComponentsInChildren<BoxCollider>(true);
			window_buttons.Clear();
			for (int i = 0; i < childs.Length; i++)
			{
				GameObject go = childs[i].gameObject;
				if (go.layer != 21 && !window_buttons.Contains(go))
				{
					window_buttons.Add(go);
				}
			}

			// During the garage tutorial, the buy buttons of non-decal items still at level 0 and
			// affordable are added, and the first becomes selected. Example: price 100 with 150
			// coins qualifies.
			if (WindowGUI.current_child == w_garage_tutorial)
			{
				int item_count = 0;

				foreach (ShopItem shop_item in shop_items)
				{
					if (!shop_item.is_decal)
					{
						int curr_lvl = shop_item.CurrentLvl(-1);
						if (curr_lvl == 0 && GetCoins() >= shop_item.PriceFinal(curr_lvl) && !window_buttons.Contains(shop_item.buy_button))
						{
							if (item_count == 0)
							{
								JoystickSetNextButton(shop_item.buy_button);
							}
							window_buttons.Add(shop_item.buy_button);
							item_count++;
						}
					}
				}
			}
			else
			{
				if (WindowGUI.current == w_garage && (WindowGUI.current_child == null  || (Main.isFPS && WindowGUI.current_child == w_donate)))
				{
					if (!window_buttons.Contains(donate_button))
					{
						window_buttons.Add(donate_button);
					}
				}

				else if (WindowGUI.current == w_about)
				{
					for (int i = 0; i < window_buttons.Count; i++)
					{
						if (window_buttons[i].name == "about_main_logo")
						{
							window_buttons.Remove(window_buttons[i]);
						}
					}
				}
			}
		}

		foreach (GameObject go in window_buttons)
		{
			if (go == current_button && go.activeInHierarchy)
			{
				is_current_button_valid = true;
			}
		}

		if (!is_current_button_valid)
		{
			DisableCurrentButton();
		}
	}

	/// <summary>
	/// The vertical threshold is 60% of the horizontal one. For example, with min_value 0.5, x
	/// beyond ±0.5 or y beyond ±0.3 counts. The delta is zeroed after use, so one swipe moves the
	/// selection once.
	/// </summary>
	void PreJoystickUse(float min_value)
	{
		float min_y = min_value * 0.6f;
		if (Mathf.Abs(touchpad_delta_final.x) > min_value || Mathf.Abs(touchpad_delta_final.y) > min_y)
		{
			// On the map after one click, up jumps to the first level and down to the last level
			// in the leading run of active ones. Left or right steps to the active neighbour of
			// the current level.
			if (WindowGUI.current == w_map && Main.current_level_clicks == 1)
			{
				if (touchpad_delta_final.y > min_y)
				{
					if (current_button != levels_JOYSTICK[0].point_ren.gameObject)
					{
						JoystickSetNextButton(levels_JOYSTICK[0].point_ren.gameObject);
					}
				}
				else if (touchpad_delta_final.y < -min_y)
				{
					// The loop stops at the first inactive level. Example: levels 0–3 active and 4
					// inactive gives level 3.
					int level = 0;
					for (int i = 0; i < levels_JOYSTICK.Length; i++)
					{
						if (!levels_JOYSTICK[i].gameObject.activeInHierarchy)
						{
							break;
						}
						level = i;
					}
					if (levels_JOYSTICK[level].gameObject.activeInHierarchy)
					{
						if (current_button != levels_JOYSTICK[level].point_ren.gameObject)
						{
							JoystickSetNextButton(levels_JOYSTICK[level].point_ren.gameObject);
						}
					}
				}
				else if (touchpad_delta_final.x>min_value)
				{
					for (int i = 0; i < levels_JOYSTICK.Length; i++)
					{
						if (Main.current_level == levels_JOYSTICK[i] && i<levels_JOYSTICK.Length-1 && levels_JOYSTICK[i+1].gameObject.activeInHierarchy)
						{
							JoystickSetNextButton(levels_JOYSTICK[i+1].point_ren.gameObject);
							break;
						}
					}
				}
				else if (touchpad_delta_final.x<-min_value)
				{
					for (int i = 0; i < levels_JOYSTICK.Length; i++)
					{
						if (Main.current_level == levels_JOYSTICK[i] && i>0 && levels_JOYSTICK[i-1].gameObject.activeInHierarchy)
						{
							JoystickSetNextButton(levels_JOYSTICK[i-1].point_ren.gameObject);
							break;
						}
					}
				}
			}
			else
			{
				JoystickUse(touchpad_delta_final.normalized);
			}
			touchpad_delta_final = Vector2.zero;
		}
	}

	/// <summary>
	/// Each candidate is scored as dot / distance², which equals cos(angle) / distance for the
	/// normalized direction, favouring near and well-aligned buttons. Example: a button 2 units
	/// straight ahead scores 0.5, as does one 1 unit away at 60°.
	/// </summary>
	void JoystickUse(Vector3 dir)
	{
		GameObject closestButton = null;
		// With nothing selected, the search starts from the background's position.
		Vector3 start_pos = (current_button==null)?w_background.transform.position:current_button.transform.position;

		float maxDot = float.NegativeInfinity;

		foreach (GameObject sButton in window_buttons)
		{
			if (sButton == null || sButton == current_button || !sButton.activeInHierarchy) continue;

			Collider sButtonCollider = sButton.GetComponent<Collider>();
			if (sButtonCollider == null || !sButtonCollider.enabled) continue;

			if (WindowGUI.current == w_map && Main.current_level_clicks == 2 && sButton.name == "lvl_1") continue;

			Vector3 pos = sButton.transform.position;
			Collider col = sButton.GetComponent<Collider>();
			if (col != null)
			{
				Bounds bounds = col.bounds;
				// Measuring to the nearest point of the collider bounds keeps wide buttons from
				// losing to small ones whose centres are closer.
				pos = bounds.ClosestPoint(start_pos);
			}


			Vector3 dist = pos - start_pos;

			float dot = Vector3.Dot (dir, dist);

			if (dot > 0.0f) {
				float tempMag = dot / dist.sqrMagnitude;

				if (tempMag > maxDot) {
					maxDot = tempMag;
					closestButton = sButton;
				}
			}
		}

		// If no button lies ahead, closestButton is null and the selection stays unchanged, yet
		// is_but_alredy_selected is still set.
		JoystickSetNextButton(closestButton);
		is_but_alredy_selected = true;
	}

	/// <summary>
	/// The button's own color is saved in joystick_color_1, which DisableCurrentButton writes back,
	/// and joystick_color_2 takes the same alpha so the pulse keeps transparency. Outside the
	/// garage the pulse timer restarts and last_button is forgotten.
	/// </summary>
	public void JoystickSetNextButton(GameObject next_button)
	{
		if (next_button != null)
		{
			DisableCurrentButton();

			Renderer gui_ren = next_button.GetComponent<Renderer>();
			if (gui_ren != null)
			{
				joystick_color_1 = gui_ren.material.color;
				joystick_color_1.a = joystick_color_2.a = gui_ren.material.color.a;
			}

			if (WindowGUI.current != w_garage)
			{
				joystick_start_realtime = Time.realtimeSinceStartup;
				last_button = null;
			}
			else if (window_buttons.Contains(next_button))
			{
				last_button = next_button;
			}

			current_button = next_button;

			// Selecting "lvl_1" clicks it immediately, without sound, when its collider is
			// enabled.
			if (current_button.name == "lvl_1")
			{
				Collider col = current_button.GetComponent<Collider>();
				if (current_button.activeInHierarchy && col != null && col.enabled)
				{
					PreClick(current_button, false);
				}
			}
		}
	}

	public void DisableCurrentButton()
	{
		if (current_button != null)
		{
			if (current_button_ren != null)
			{
				// The color is restored only if Update already cached current_button_ren for this
				// selection.
				current_button_ren.material.color = joystick_color_1;
				current_button_ren = null;
			}
			current_button = null;
		}
	}

	public void RespawnCar()
	{
		Destroy(Main.instance_car);
		if (Main.instance_projector != null)
		{
			Destroy(Main.instance_projector.gameObject);
		}

		// && binds tighter than ||, so car 9 is forced when level 0 is current, or when the first
		// level has no points and not everything is available.
		if (Main.current_level != null && Main.current_level.id == 0 || levels[0].GetCurrentPoints() == 0 && !is_all_avaiable)
		{
			Main.current_car_id = 9;
		}
		else if (Main.current_car_id == 9)
		{
			Main.current_car_id = 0;
		}
		else
		{
			Car.SetLastCarID(Main.current_car_id);
		}
		Main.instance_car = Instantiate(Car.Current.prefab);

		if (!is_garage && CarController.is_play_with_ghost)
		{
			// When playing with a ghost outside the garage, a copy of the car is placed 10 units
			// behind along -forward.
			Instantiate(Main.instance_car, Main.instance_car.transform.position - Vector3.forward * 10, Main.instance_car.transform.rotation);
		}

		car_label.text = Car.Current.name;
	}

	void CarNext()
	{
		if (WindowGUI.current != w_garage || WindowGUI.current_child != null)
		{
			return;
		}

		int total_cars_count = Main.I.cars.Length;
		// Ids stop at Length - 2, so the last car in the array is never reached here. Example: 12
		// cars allow ids up to 10, and RightShift jumps straight to 10.
		if (Main.current_car_id < total_cars_count - 1 - 1)
		{
			if (Input.GetKey(KeyCode.RightShift))
			{
				Main.current_car_id = Main.I.cars.Length - 1 - 1;
			}
			else
			{
				Main.current_car_id++;
			}
			RefreshGarage();
		}
	}

	void CarPrev()
	{
		if (WindowGUI.current != w_garage || WindowGUI.current_child != null)
		{
			return;
		}

		// Going back stops at id 0. The garage is rebuilt only when the id actually changes.
		if (Main.current_car_id > 0)
		{
			Main.current_car_id--;
			RefreshGarage();
		}
	}
}
