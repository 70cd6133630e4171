/*
 * Runs the garage screen and the player's coin wallet. RefreshGarage sorts the current car into
 * one of four states: buyable, locked, barred by the current mode, or ready to drive. It then
 * redraws the coins, the shop items and the HP bar. Every coin change goes through AddCoins or
 * DecreaseCoins, which clamp to 0..MaxCoins and update the display. CheckDonateItems rebuilds the
 * donation list from stored per-item flags and applies each bought pack's effects. Rewarded-ad
 * buttons compare stored "next time" timestamps with the clock, and every reward writes a new
 * timestamp before it grants anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using jsonFx = JsonFx.Json;

public partial class Menu : MonoBehaviour {
	 


	/// <summary>
	/// Rebuilds the garage for Main.current_car_id. It is called directly and also from AddCoins
	/// while is_garage is set, so any coin change reruns the whole refresh. The order of steps
	/// matters: first the lock or buy state, then the arrow hints, then RespawnCar and RefreshCoins
	/// (which also refreshes shop items while the garage window is current), and the HP bar last.
	/// </summary>
	public void RefreshGarage() {
		Debug.Log("+++ Garage_1");
		// The video icon is hidden at the start of every refresh; only the unavailable-car branch
		// below can show it again.
		Adunion4Unity.Instance.HiddenVideoIcon();
		int cars_count = Main.I.cars.Length;
		// The previous-car arrow appears for every car except the first; for example, car 0 hides
		// it.
		if (arrow_car_prev != null) arrow_car_prev.SetActive(Main.current_car_id != 0);
		if (arrow_car_next != null) arrow_car_next.SetActive(Main.current_car_id < cars_count-1-1);
		if(Main.current_car_id == 0) arrow_car_prev.SetActive(false);
		else arrow_car_prev.SetActive(true);

		Main.DebugLog("RefreshGarage. is_play_with_ghost: " + CarController.is_play_with_ghost);

		// Clears the arrow highlight flags and colours so only this refresh's checks (too few
		// coins, recommended car) can raise them again; AnimateHP reads these flags.
		this.is_anim_arrow_car_prev = is_anim_arrow_car_next = false;
		arrow_car_prev_ren.material.color = arrow_car_next_ren.material.color = arrow_car_orig_color;

		// Main.start_realtime is the phase origin for the PingPong in ShopItemsLightAnimation, so
		// resetting it restarts the item pulse from white.
		Main.start_realtime = Time.realtimeSinceStartup;

		// The photo button is offered only on Google Play and the App Store, and only for a car
		// that is already available.
		if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE) {
            car_take_photo_garage.SetActive(Car.CurrentAvailable(-1));
        }
		else car_take_photo_garage.SetActive(false);
		capture_video.SetActive(false);

		if (!Car.CurrentAvailable(-1)) {
			// Проверка автомобилей из лобби для попавших в него через запуск игры на реальном устройстве.
			// Если результатов нет или они на 0, то не считаем например 8 тачку разлоченной
			// Если автомобиль разлочен, то это должен быть текущий и на уровне есть результат, например
			bool is_exist_player_data = false;
			// A locked car counts as reached when the level whose id equals the car id has points
			// above zero; for example, car 3 counts once level 3 has a score.
			foreach(Level level in levels) {
				if (level.id == Main.current_car_id && level.GetCurrentPoints() > 0) {
					is_exist_player_data = true;
				}
			}
			// A stored "car"+id value of 0 shows the car video icon, but only for a non-zero car
			// that Adunion4Unity.ShowIconCar names. A value of 1 shows the coins icon instead.
			// coinsIcon records which icon is shown.
			if(PlayerPrefs.GetInt("car" + Main.current_car_id, 0) == 0 
				&& Main.current_car_id > 0 && Adunion4Unity.garageShow && Adunion4Unity.ShowIconCar() == Main.current_car_id){
				Adunion4Unity.Instance.ShowVideoIcon();
				Adunion4Unity.coinsIcon = false;
			}
			else if(PlayerPrefs.GetInt("car" + Main.current_car_id, 0) == 1 && Adunion4Unity.garageShow){
				Adunion4Unity.Instance.ShowVideoIcon("500coins_icon");
				Adunion4Unity.coinsIcon = true;
			}
			Debug.Log("+++ flag:"+is_exist_player_data + " current_car_id:"+Main.current_car_id);
			if (!is_exist_player_data) {
				// This fallback marks player data from a positive "car"+id value, but only for ids
				// 1 to 8. Car 0 and higher ids depend on the level loop alone.
				if(Main.current_car_id == 1 && PlayerPrefs.GetInt("car1", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 2 && PlayerPrefs.GetInt("car2", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 3 && PlayerPrefs.GetInt("car3", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 4 && PlayerPrefs.GetInt("car4", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 5 && PlayerPrefs.GetInt("car5", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 6 && PlayerPrefs.GetInt("car6", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 7 && PlayerPrefs.GetInt("car7", 0) > 0) is_exist_player_data = true;
                if(Main.current_car_id == 8 && PlayerPrefs.GetInt("car8", 0) > 0) is_exist_player_data = true;
			}

			// With player data the car is offered for sale: price label on, upgrades panel hidden,
			// GO disabled.
			if (is_exist_player_data) {
				car_locked_block.SetActive(true);
				car_buy.SetActive(true);
				car_locked_label.gameObject.SetActive(false);
				car_create_price.text = Car.Current.price.ToString();
				upgrades_panel_main.SetActive(false);
				SetStatusButtonGO(butt_go, false);
				TextCentering center_price = car_create_price.GetComponent<TextCentering>();
				if (center_price != null) center_price.Centering();
				// Too few coins mark the purchase unavailable and flag the previous arrow. For
				// example, 300 coins against a price of 500 gives is_available_car_buy false.
				if (GetCoins() < Car.Current.price) {
					is_anim_arrow_car_prev = true;
					this.is_available_car_buy = false;
					car_buy_renderer.material.color = Color.white;
				}
				else {
					this.is_available_car_buy = true;
				}
				// Gamepad focus moves to the buy button only when nothing is focused, so an
				// existing selection is kept.
				if (IsGamepadAvailable() && current_button == null) {
					JoystickSetNextButton(car_buy_renderer.gameObject);
				}
			}
			else {
				car_locked_block.SetActive(true);
				car_buy.SetActive(false);
				// The "[x]" placeholder in the lock text is replaced with the car id, e.g. 3 for
				// car 3.
				car_locked_label.text = Translate.I.DoTranslate("LOCK_CAR_TEXT").Replace("[x]", Main.current_car_id.ToString());
				car_locked_label.gameObject.SetActive(true);
				upgrades_panel_main.SetActive(false);
				SetStatusButtonGO(butt_go, false);
				if (IsGamepadAvailable() && current_button == null) {
					JoystickSetNextButton(car_buy_renderer.gameObject);
				}
			}
		}
		else if( (CarController.is_play_with_ghost && Main.current_car_id != (Main.current_level.id-1)) ||
				(Main.current_level != null && Main.current_level.is_random_lvl && !Main.current_level.is_random_lvl_test && Main.current_car_id != Main.current_level.GetRandomCar()) ||
				(Main.current_level != null && Main.current_level.is_extreme && Main.current_car_id != (Main.current_level.id-13)) || 
				(Main.current_level != null && Main.current_level.is_halloween && Main.current_car_id != (Main.current_level.id-21))) {
			// The car is owned, but the mode fixes which car may drive. Ghost play needs car
			// level.id-1, random levels (outside test) need GetRandomCar, extreme levels need
			// id-13 and halloween levels need id-21. For example, extreme level 15 needs car 2.
			// Unlike the locked branch, upgrades stay visible.
			car_locked_block.SetActive (true);
			car_buy.SetActive (false);
			car_locked_label.text = Translate.I.DoTranslate("LOCK_CAR_IN_THIS_MODE");
			car_locked_label.gameObject.SetActive (true);
			upgrades_panel_main.SetActive (true);
			SetStatusButtonGO(butt_go, false);
		}
		else {
			car_locked_block.SetActive(false);
			upgrades_panel_main.SetActive(true);
			SetStatusButtonGO(butt_go, true);
			// Levels 1 to 8 recommend cars[id - 1]; another car gets the wrong-car warning on GO.
			butt_go_attention.SetActive(Main.current_level != null && Main.current_level.id > 0 && Main.current_level.id <= 8 && Main.current_car_id != Main.current_level.id - 1);
			// Focus moves to GO when nothing is focused or the focused object is no longer active
			// in the hierarchy.
			if (IsGamepadAvailable()) {
				if (current_button == null || !current_button.activeInHierarchy) {
					JoystickSetNextButton(butt_go);
				}
			}
		}
				
		// Arrow hint toward the level's recommended car cars[level.id-1]. It fires when that car
		// exists, isn't current, isn't owned yet, is affordable, and the level isn't survival. For
		// example, level 5 recommends car 4: with current car 6 the previous arrow animates, with
		// car 2 the next arrow does.
		if (Main.current_level != null && Main.current_level.id>0 && (Main.current_level.id-1) < Main.I.cars.Length
		&& Main.current_car_id != (Main.current_level.id-1) && !Car.CurrentAvailable(Main.current_level.id-1) && GetCoins() >= Main.I.cars[Main.current_level.id-1].price
		&& !Main.current_level.is_survive) {
			if (Main.current_car_id > Main.current_level.id-1) {
				this.is_anim_arrow_car_prev = true;
			}
			else {
				this.is_anim_arrow_car_next = true;
			}
		}

		RespawnCar();
		RefreshCoins();

		// When a non-zero last_hp is recorded and current HP is lower, the bar starts at last_hp
		// and AnimateHP runs it down. is_now_animating_hp stops refreshes during the roughly 3.2 s
		// animation from starting a second coroutine.
		int last_hp = Car.Current.last_hp;
		int current_hp = Car.GetHP(-1);
		if (last_hp != 0 && current_hp < last_hp && !is_now_animating_hp) {
			DrawHP(last_hp, Car.max_hp);
			StartCoroutine(AnimateHP(last_hp, current_hp, Main.current_car_id));
		}
		else {
			DrawHP(current_hp, Car.max_hp);
		}
		
		// Flushes the prefs written by this refresh and by the coin and reward calls that led to
		// it.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// _hp is read as a percentage: the fraction is _hp/100 clamped to 0..1. For example, 45 gives
	/// 0.45, so the bar's x scale is 0.45*car_hp_progress_scale and its colour sits 45% of the way
	/// from red to hp_green_color_old. On PC Steam the block is hidden and the text isn't updated.
	/// </summary>
	private void DrawHP(int _hp, int max_hp) {
		float hp_progress_perc = Mathf.Clamp(_hp/100.0f, 0.0f, 1.0f);
		Vector3 local_scale = car_hp_progress.localScale;
		local_scale.x = hp_progress_perc * car_hp_progress_scale;
		car_hp_progress.localScale = local_scale;

		Color color = Color.Lerp(Color.red, hp_green_color_old, hp_progress_perc);

		if (BridgePHP.sn == SN_PLATFORM.PC_STEAM) {
			car_hp_block.SetActive(false);
		}
		else {
			car_hp_value.text = _hp + "%";
			car_hp_progress.GetComponent<Renderer>().material.color = car_hp_value.GetComponent<Renderer>().material.color = color;
		}
	}
	
	/// <summary>
	/// Runs in two stages on real time, so it still plays while Time.timeScale is 0. First comes a
	/// 2 s hold at last_hp, with the buy sound on every 30th frame and the arrows shown or greyed
	/// by their flags. Then a 1.2 s linear run goes from last_hp to current_hp.
	/// </summary>
	private IEnumerator AnimateHP(int last_hp, int current_hp, int car_id) {
		is_now_animating_hp = true;
		bool is_pause_hp_animation = true;
		// Anim arrows on next car and set gray colors
		if (last_hp > 0 && is_pause_hp_animation) {
			float start_time_pause = Time.realtimeSinceStartup;
			if (arrow_car_prev != null) arrow_car_prev.SetActive(car_id != 0);
			if (arrow_car_next != null) arrow_car_next.SetActive(car_id < Main.I.cars.Length-1);

			// Arrows flagged by RefreshGarage are greyed with inactive_color during the hold; the
			// others get their original colour back.
			if (is_anim_arrow_car_prev) { arrow_car_prev_ren.material.color = inactive_color; }
			else { arrow_car_prev_ren.material.color = arrow_car_orig_color; }
			if (is_anim_arrow_car_next) { arrow_car_next_ren.material.color = inactive_color; }
			else { arrow_car_next_ren.material.color = arrow_car_orig_color; }

            // The bar holds at last_hp through the pause; the next stage runs it down to current_hp.
            while ((Time.realtimeSinceStartup-start_time_pause) < 2.0f) {
	            DrawHP(last_hp, Car.max_hp);
				if (Time.frameCount % 30 == 0) SoundScript.PlaySound(SoundScript.Buy);
                yield return null;
            }
		}
		// Anim HP
		float start_time = Time.realtimeSinceStartup;
		// For example, with last_hp 80 and current_hp 50, at 0.6 s procent is 0.5 and the bar
		// shows 65. The int cast truncates, so 64.7 is drawn as 64.
		while ((Time.realtimeSinceStartup-start_time) < 1.2f) {
			float procent = (Time.realtimeSinceStartup - start_time) / 1.2f;
			float hp_animation = Mathf.Lerp(last_hp, current_hp, procent);
			DrawHP((int)hp_animation, Car.max_hp);
			yield return null;
		}
		is_now_animating_hp = false;
	}

	/// <summary>
	/// The collider follows is_active. GO stays clickable with no global fuel but is drawn in
	/// inactive_color. The call also clears the GO warning state and hides its attention mark,
	/// which is why RefreshGarage sets butt_go_attention only after calling this.
	/// </summary>
	public void SetStatusButtonGO(GameObject go, bool is_active) {
		go.GetComponent<Collider>().enabled = is_active;
		bool is_inactive_color = false;
		if (go == butt_go && !(Fuel.GetGlobalFuel() > 0) && is_active) {
			is_inactive_color = true;
		}

		if (is_active && !is_inactive_color) {
			go.GetComponent<Renderer>().material.color = Color.white;
		}
		else {
			go.GetComponent<Renderer>().material.color = inactive_color;
		}

		is_go_after_attention = false;
		butt_go_attention.SetActive(false);
	}

	/// <summary>
	/// Only tints the ghost button. Activating it also restarts start_realtime, the pulse origin.
	/// </summary>
	public void SetStatusButtonGHOST(bool is_active) {
		if (is_active) {
			map_go_with_ghost_ren.material.color = Color.white;
			Main.start_realtime = Time.realtimeSinceStartup;
		}
		else {
			map_go_with_ghost_ren.material.color = inactive_color;
		}
	}
	
	/// <summary>
	/// Back returns to the map when the window was opened from the map, and to the garage
	/// otherwise. IFREE shows the window without Purchaser. Elsewhere the window opens only when
	/// Purchaser.I exists, after purchasing is initialised and the donate reward button gets a full
	/// check. Analytics is sent only when Main.isLogs is false.
	/// </summary>
	private void DonateShow(GameObject button_go) {
		if (WindowGUI.current == w_map) 
			w_donate.back_window = WindowGUI.current;
		else
			w_donate.back_window = w_garage;
		if(BridgePHP.sn == SN_PLATFORM.IFREE)
			w_donate.Show (false);
		else if (Purchaser.I != null) {
			Purchaser.I.InitializePurchasing();
			DonateCoinsRewardCheckButton(true);
			w_donate.Show (false);
			if (!Main.isLogs)
				Main.AnalyticsDonateButtonClick();
		}
		
	}
	
	/// <summary>
	/// Reads the id from the clicked DonateItem and pays through Adunion4Unity. PayCallBack is
	/// registered right after the Pay call.
	/// </summary>
	public void DonateStart(GameObject donate_go){
		DonateItem donateItem = donate_go.GetComponent<DonateItem>();
		if(Purchaser.I != null && donateItem != null)
		{
			Debug.Log("+++ donateId:" + donateItem.id);
			Adunion4Unity.Instance.Pay(donateItem.id);
			AdPayCallback.Instance.SetCallback(PayCallBack);
		}
		else
		{
			Main.DebugLogError("Purchaser.I is not Init!");
		}
	}
	
	public void CheckDonateItems() {
		if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY){
			// On Google Play, interstitials are off only when "dis_adv" holds dis_adv_key_value.
			// Elsewhere they start on and bought packs turn them off through DisableAdv below.
			if(Main.HAS_KeyPlayersPrefs("dis_adv") && Main.GET_SecurePlayersPrefs("dis_adv",0) == dis_adv_key_value){
				is_adv_show_interstitial = false;
			}else
				is_adv_show_interstitial = true;
		}else
			is_adv_show_interstitial = true;
		Main.DebugLog("is_adv_show_interstitial: " + is_adv_show_interstitial);

		// Hides the current items before donate_items is replaced, so objects left out of the new
		// array don't stay visible.
		foreach (DonateItem donate in donate_items)
		{
			donate.gameObject.SetActive(false);
		}

		// The new list is the iOS items followed by the Android additions. For example, 5 + 2
		// gives 7 items, with the Android ones at indices 5..6. It is rebuilt from the two source
		// arrays on every call.
		DonateItem[] new_donate_items = new DonateItem[donate_items_ios.Length + donate_items_android_additional.Length];  

		Array.Copy(donate_items_ios,new_donate_items, donate_items_ios.Length);
		Array.Copy(donate_items_android_additional,0,new_donate_items,donate_items_ios.Length, donate_items_android_additional.Length);
		donate_items = new_donate_items;

		foreach (DonateItem donate in donate_items)
		{
			// Because && binds tighter than ||, donate_pack_2 is hidden whatever its name, and
			// donate_pack_1 is hidden only when its object is named "d1".
			if(donate.name == "d1" && donate.id == "donate_pack_1" || donate.id =="donate_pack_2")
				donate.gameObject.SetActive(false);
			else
				donate.gameObject.SetActive(true);
		}

        // отключение пакетов банера и льесницы
        foreach (GameObject go in donate_remove_ads_levels)
        {
            go.SetActive(false);
        }

        // Включить купленные пакеты
        bool is_exist_donations = false;
		for(int i = 1; i < donate_items.Length; ++i){
			// Purchase flags are read under each item's GameObject name. A set flag disables that
			// item, records that donations exist, and applies the pack's effects.
			if(Main.GET_SecurePlayersPrefs(donate_items[i].gameObject.name, 0) == 1){
				is_exist_donations = true;
				donate_items[i].DisableItem();

				// Pack effects: 2 turns ads off. 3 adds the coin doubler and hides pack 2. 4 also
				// sets unlimited fuel, adds 99 fuel, deletes the "fuel" notification, disables the
				// fuel UI, and hides packs 2, 3 and 9. 7 turns ads off and hides pack 2. 8 does
				// the same and adds the pumpkin magnet.
				switch (donate_items[i].id)
				{
					case "donate_pack_2":
						DisableAdv();
						break;
					case "donate_pack_3":
						DisableAdv();
						is_coins_doubler = true;
						foreach (DonateItem g_donate in donate_items){
							if(g_donate.id == "donate_pack_2") g_donate.DisableItem();
						}
						break;
					case "donate_pack_4":
						DisableAdv();
						is_coins_doubler = true;
						Fuel.is_unlimit = true;
						if (Fuel.I != null) {
							Fuel.I.IncreaseFuel(99);
							if (MyNotifications.is_active == 1)  MyNotifications.PushLocalDelete("fuel", 3, true);
							Fuel.I.FuelDisable();
						}
						foreach (DonateItem g_donate in donate_items){
							if(g_donate.id == "donate_pack_2" || g_donate.id == "donate_pack_3" || g_donate.id =="donate_pack_9")
								g_donate.DisableItem();
						}
						break;
					case "donate_pack_7":
						DisableAdv();
						foreach (DonateItem g_donate in donate_items){
							if(g_donate.id == "donate_pack_2") g_donate.DisableItem();
						}
						break;
					case "donate_pack_8":
						DisableAdv();
						foreach (DonateItem g_donate in donate_items){
							if(g_donate.id == "donate_pack_2") g_donate.DisableItem();
						}
						if (donate_items[i].id == "donate_pack_8") {
							is_magnet_pumpkins = true;
						}
						break;

				}
			}
		}
		// Google Play always shows the ads label. Other platforms show the thanks label only when
		// a bought pack was found.
		if(donate_bottom_thanks_label != null && donate_bottom_adv_label != null){
			if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY){
				donate_bottom_thanks_label.SetActive(false);
				donate_bottom_adv_label.SetActive(true);
			}else{
				donate_bottom_thanks_label.SetActive(is_exist_donations);
				donate_bottom_adv_label.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Turns interstitials off for this session. Only on Google Play is this stored in "dis_adv",
	/// which CheckDonateItems reads back on its next run.
	/// </summary>
	public void DisableAdv(){
		is_adv_show_interstitial = false;
		if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY){
			Main.SET_SecurePlayersPrefs("dis_adv", dis_adv_key_value);
		}

	}
	
	
	
    /** VKONTAKTE **/
	public void OnBalanceChangedVK(){
		// After a VK balance change the profile is reloaded through BridgePHP.
		BridgePHP.I.StartUser(WWW_MODE.REFRESH_PROFILE);
	}
	
    /// <summary>
    /// Ids 1 and 5 grant coins straight away; AddCoins clamps them, so 5000 added to 96000 gives
    /// 99999. Ids 2 to 4 store the flags "d2".."d4" and rerun CheckDonateItems, which applies them
    /// only to an item whose GameObject has that name. Other ids are ignored. A null item_id skips
    /// coin analytics.
    /// </summary>
    public void DonateFinishVK(int donate_id) {
        switch (donate_id) {
		    case 1:
				AddCoins(1000,"Purchase", null);
		        Main.DebugLog("ProcessPurchase: SUCCESS. Product: 1000");
		        break;
		    case 2:
		        Main.SET_SecurePlayersPrefs("d2", 1);
		        Main.DebugLog("ProcessPurchase: SUCCESS. Product: Remove Ads");
		        CheckDonateItems();
		        break;
		    case 3:
		        Main.SET_SecurePlayersPrefs("d3", 1);
		        Main.DebugLog("ProcessPurchase: SUCCESS. Product: Coins Doubler + Remove Ads");
		        CheckDonateItems();
		        break;
		    case 4:
		        Main.SET_SecurePlayersPrefs("d4", 1);
		        Main.DebugLog("ProcessPurchase: SUCCESS. Product: Remove Fuel + Coins Doubler + Remove Ads");
		        CheckDonateItems();
		        break;
		    case 5:
				AddCoins(5000,"Purchase", null);
		        Main.DebugLog("ProcessPurchase: SUCCESS. Product: 5000");
		        break;

            default:
                break;
		}
	}
	
	public int MaxCoins() {
		return 99999;
	}
	
	/// <summary>
	/// Returns 0 when no balance is stored yet.
	/// </summary>
	public static int GetCoins() {
		return Main.GET_SecurePlayersPrefs("co", 0);
	}
	
	/// <summary>
	/// Analytics runs only when both strings are non-null. The balance is clamped to 0..99999:
	/// 99950+100 gives 99999, and a value of -200 on 150 gives 0. In the garage a full
	/// RefreshGarage follows; outside it the label is not refreshed here.
	/// </summary>
	public void AddCoins(int value, string item_type, string item_id) {
        if (item_type != null && item_id != null)
        {
            Main.AnalyticsAddCoins(value, item_type, item_id);
        }
        int c = Mathf.Clamp(GetCoins() + value, 0, MaxCoins());
		Main.SET_SecurePlayersPrefs("co", c);
		if (is_garage) {
			coins_label.Anim();
			RefreshGarage();
		}
	}

    /// <summary>
    /// Analytics always runs. The balance is clamped, so 120-500 stores 0 while the label still
    /// animates 500. Passing false for is_refresh_coins lets the caller refresh later.
    /// </summary>
    public void DecreaseCoins(int value, string item_type, string item_id, bool is_refresh_coins = true)
    {
        Main.AnalyticsDecreaseCoins(value, item_type, item_id);
        int c = Mathf.Clamp(GetCoins() - value, 0, MaxCoins());
        Main.SET_SecurePlayersPrefs("co", c);
        coins_additional_label.Anim(value);
        if (is_refresh_coins)
        {
            RefreshCoins();
        }
    }
	
	/// <summary>
	/// The colliders are cached here because the reward update and check methods use them. Each
	/// timestamp defaults to the string of DateTime.MinValue, so a missing key means available now.
	/// If one Parse throws, the assignments after it are skipped and keep their previous values.
	/// </summary>
	private void RewardsInitOnStart() {
		upgrade_rewarded_car_id = Car.GetLastCarBoughtID();
		coins_rewarded_button_collider = coins_rewarded_button.GetComponent<Collider>();
        donate_coins_rewarded_collider = donate_coins_rewarded.GetComponent<Collider>();
		try {
			coins_rewarded_next_time = System.DateTime.Parse(PlayerPrefs.GetString("reward_time", System.DateTime.MinValue.ToString()));
			donate_coins_rewarded_next_time = System.DateTime.Parse(PlayerPrefs.GetString("donate_reward_time", System.DateTime.MinValue.ToString()));
			revive_rewarded_next_time = System.DateTime.Parse(PlayerPrefs.GetString("revive_reward", System.DateTime.MinValue.ToString()));
			upgrade_rewarded_next_time = System.DateTime.Parse(PlayerPrefs.GetString("upgrade_reward", System.DateTime.MinValue.ToString()));
		} catch {
			Main.DebugLogError("Problems with RewardsInitOnStart");
		};
	}
	
	/// <summary>
	/// Three states. More than 1 s left shows an h:mm:ss countdown and disables the button; for
	/// example, 1h 5m 9s shows "1:05:09". Under 1 s restores the label, enables the button and
	/// allows a new use. Past the time, only re-enables. Only the Hours component is shown, so days
	/// aren't displayed.
	/// </summary>
	private void CoinsRewardUpdate() {
		System.TimeSpan diff = coins_rewarded_next_time - System.DateTime.Now;
		if (diff.TotalSeconds >= 0) {
			if (coins_rewarded_button_collider != null) {
				if (diff.TotalSeconds < 1) {
					if (!coins_rewarded_button_collider.enabled) {
						CoinsRewardSetLabel();
						CoinsRewardButtonVisibility(true);
						is_already_use_rewarded = false;
					}
				}
				else {
					coins_rewarded_label.text = String.Format("{0}:{1:00}:{2:00}", diff.Hours, diff.Minutes, diff.Seconds);
					if (coins_rewarded_button_collider.enabled) {
						CoinsRewardButtonVisibility(false);
					}
				}
			}
		}
		else {
			if (coins_rewarded_button_collider != null && !coins_rewarded_button_collider.enabled) {
				CoinsRewardButtonVisibility(true);
			}
		}
	}
	
	public void CoinsRewardSetLabel() {
		coins_rewarded_label.text = "+" + coins_rewarded + " " + Translate.I.DoTranslate("TO_REWARD");
	}
	
	public void CoinsReward() {
		// is_already_use_rewarded blocks repeat grants until CoinsRewardUpdate clears it.
		if (!is_already_use_rewarded) {
			is_already_use_rewarded = true;
			coins_rewarded_next_time = DateTime.Now.AddHours(0);
			Main.SET_NormalPlayersPrefsString("reward_time", coins_rewarded_next_time.ToString());
			// AddCoins can trigger a full garage refresh, so the button is blocked before the
			// coins change.
			CoinsRewardButtonVisibility(false); // Block button before change coins
			complete_coins_label.text = complete_coins_label.text + "+" + coins_rewarded;
			AddCoins(coins_rewarded, "Commercial", "CommercialShown");
			SoundScript.PlaySound(SoundScript.Buy);
		}
	}

    /// <summary>
    /// Grants a fixed 500 coins with no use guard. The new time is stored and the button rechecked
    /// before the grant.
    /// </summary>
    public void DonateCoinsReward()
    {
        donate_coins_rewarded_next_time = DateTime.Now.AddHours(0);
        Main.SET_NormalPlayersPrefsString("donate_reward_time", donate_coins_rewarded_next_time.ToString());
        DonateCoinsRewardCheckButton (true);
        AddCoins(500, "Commercial", "CommercialShown");
        SoundScript.PlaySound(SoundScript.Buy);
    }

    /// <summary>
    /// Shows the countdown while time remains. Once it passes, a full check re-enables the disabled
    /// button.
    /// </summary>
    private void DonateCoinsTimer() {
        System.TimeSpan diff = donate_coins_rewarded_next_time - System.DateTime.Now;
        if (diff.TotalSeconds >= 0) {
            donate_coins_rewarded_timer.text = String.Format("{0}:{1:00}:{2:00}", diff.Hours, diff.Minutes, diff.Seconds);
        }
        else {
            if (donate_coins_rewarded_collider != null && !donate_coins_rewarded_collider.enabled) {
                DonateCoinsRewardCheckButton (true);
            }
        }
    }
	
	/// <summary>
	/// Stores the time that FuelRewardCheckButton reads, adds 1 fuel, closes the low-fuel window if
	/// it is open, and hides the reward button. Fuel.I must exist.
	/// </summary>
	public void FuelReward() {
		Main.SET_NormalPlayersPrefsString("fuel_reward", DateTime.Now.AddHours(0).ToString());
        Fuel.I.IncreaseFuel(1);
        if (w_fuel_low.gameObject.activeSelf) GoToBackWindow();
		rewarded_fuel.SetActive(false);
	}
    public bool ReviveCooldown()
    {
        return true;
    }
    public void ReviveSetTime()
    {
        revive_rewarded_next_time = DateTime.Now.AddHours(0);
        Main.SET_NormalPlayersPrefsString("revive_reward", revive_rewarded_next_time.ToString());
    }

    /// <summary>
    /// Does nothing without a CarController.I. Otherwise it hides the revive window and calls
    /// FinishVoid.
    /// </summary>
    public void ReviveCancel() {
        if (CarController.I != null) {
            w_revive.Hide();
            CarController.I.FinishVoid();
        }
    }

    /// <summary>
    /// True once the stored time has passed, and always true in the Editor.
    /// </summary>
    private bool UpgradeRewardedCooldown()
    {
        System.TimeSpan diff = upgrade_rewarded_next_time - System.DateTime.Now;
        return (diff.TotalMinutes < 0) || Application.isEditor;
    }
    /// <summary>
    /// Stores the new time first, then calls BuyItem(true).
    /// </summary>
    public void UpgradeReward()
    {
        upgrade_rewarded_next_time = DateTime.Now.AddHours(0);
        Main.SET_NormalPlayersPrefsString("upgrade_reward", upgrade_rewarded_next_time.ToString());
        BuyItem(true);
    }

    /// <summary>
    /// Deleting "rewarded_item_id" makes the next SetUpgradeRewardedItem pick again. reset_init
    /// also allows another pick in this session.
    /// </summary>
    private void ResetUpgradeRewardedItem(bool reset_init)
    {
        upgrade_rewarded_item = null;
        PlayerPrefs.DeleteKey("rewarded_item_id");
        if(reset_init) is_init_upgrade_rewarded = false;
    }

    /// <summary>
    /// Picks at most once per init flag, only after the cooldown, with an ad available and a
    /// non-negative car id from the last bought car. A stored id of 0 means pick anew. Candidates
    /// are items whose buy button is named "gun", "nit" or "wh" and at level 0 for that car. For
    /// example, indices {2,5} make Next(2) pick one, which is then stored. An out-of-range id gives
    /// null.
    /// </summary>
    public void SetUpgradeRewardedItem()
    {
        if (!is_init_upgrade_rewarded && UpgradeRewardedCooldown() && adv_contoller.IsRewardAvailable())
        {
            Main.DebugLog("SetUpgradeRewardedItem. Current_car: " + upgrade_rewarded_car_id);

            if (upgrade_rewarded_car_id >= 0)
            {
                is_init_upgrade_rewarded = true;
                int rewarded_item_id = Main.GET_SecurePlayersPrefs("rewarded_item_id", 0);

                // Инициализация "случайного" предмета для вознаграждения за рекламу
                // IF не инициализировали ранее, то выбираем случайно из нескольких
                // ELSE ранее уже определенный
                if (rewarded_item_id == 0)
                {
                    List<int> rewarded_list = new List<int>();
                    for (int i = 0; i < shop_items.Length; i++)
                    {
                        string buy_name = shop_items[i].buy_button.name;

                        if (buy_name == "gun" || buy_name == "nit" || buy_name == "wh")
                        {
                            if (shop_items[i].CurrentLvl(upgrade_rewarded_car_id) == 0)
                            {
                                rewarded_list.Add(i);
                            }
                        }
                    }
                    // Set upgrade_rewarded_item and save perfs with id
                    if (rewarded_list.Count > 0)
                    {
                        // Rewarded random
                        System.Random r = new System.Random();
                        int rand = r.Next(rewarded_list.Count);
                        rewarded_item_id = rewarded_list[rand];
                        upgrade_rewarded_item = shop_items[rewarded_item_id];
                        Main.SET_SecurePlayersPrefs("rewarded_item_id", rewarded_item_id);
                    }
                }
                else if (rewarded_item_id >= 0 && rewarded_item_id < shop_items.Length)
                {
                    upgrade_rewarded_item = shop_items[rewarded_item_id];
                }
                else
                {
                    upgrade_rewarded_item = null;
                }
                Main.DebugLog("Final Rewarded Item: " + ((upgrade_rewarded_item != null) ? upgrade_rewarded_item.buy_button.name : "NULL"));
            }
        }
    }
	
	/// <summary>
	/// Shown when an ad is available and the stored fuel time has passed. When shown, the low-fuel
	/// donate button moves to x 2.06 to make room; otherwise it sits at 0.
	/// </summary>
	private void FuelRewardCheckButton() {
		bool is_active = false;
		if (adv_contoller.IsRewardAvailable()) {
			System.TimeSpan diff = DateTime.Parse(PlayerPrefs.GetString("fuel_reward", System.DateTime.MinValue.ToString())) - System.DateTime.Now;
			if (diff.TotalMinutes < 0) {
				is_active = true;
			}
		}
		rewarded_fuel.SetActive(is_active);
        Vector3 lp = donate_button_fuel_low.localPosition;
        lp.x = is_active ? 2.06f : 0;
        donate_button_fuel_low.localPosition = lp;
	}
	
	/// <summary>
	/// Inactive means grey and no collider. CoinsRewardUpdate uses the collider's enabled state to
	/// detect when to switch.
	/// </summary>
	public void CoinsRewardButtonVisibility(bool is_active) {
		Color col = Color.white;
		if (!is_active) col = Color.grey;
		coins_rewarded_button.GetComponent<Renderer>().material.color = col;
		coins_rewarded_label.color = col;
		coins_rewarded_button_collider.enabled = is_active;
	}

    /// <summary>
    /// With a running timer the button is visible but grey and not clickable, and the timer shows.
    /// Once the time passes with an ad available, it is white and active with attention marks. If
    /// no ad is available, it is hidden. When is_full_check is false, only donate_button_attention
    /// is updated.
    /// </summary>
    public void DonateCoinsRewardCheckButton(bool is_full_check) {
        bool is_active = false;
        if (is_full_check)
        {
            donate_coins_rewarded.SetActive(false);
            donate_coins_rewarded_timer.gameObject.SetActive(false);
        }
        bool is_timer = false;
        System.TimeSpan diff = donate_coins_rewarded_next_time - System.DateTime.Now;
        if (diff.TotalMinutes < 0) {
            if (adv_contoller.IsRewardAvailable()) {
                is_active = true;
            }
        }
        else
        {
            is_timer = true;
        }
        if (is_full_check)
        {
            Color col = Color.white;
            if (!is_active) col = Color.grey;
            donate_coins_rewarded.SetActive(is_active | is_timer);
            donate_coins_rewarded.GetComponent<Renderer> ().material.color = col;
            donate_coins_rewarded_collider.enabled = is_active;
            donate_coins_rewarded_timer.gameObject.SetActive (is_timer);
        }
        // On coins button info attention
        donate_button_attention.SetActive (is_active);
        if (is_full_check)
        {
            donate_coins_rewarded_attention.SetActive(is_active);
        }
    }
	
	/// <summary>
	/// Refreshes the shop items too, but only while the garage window is current.
	/// </summary>
	public void RefreshCoins() {
		coins_label.tm.text = "" + GetCoins();
		TextCentering center = coins_label.GetComponent<TextCentering>();
		if (center != null) center.Centering();
		if (WindowGUI.current == w_garage) {
			RefreshShopItems();
		}
	}

	/// <summary>
	/// Resets the pulse origin, picks the rewarded upgrade while in the garage, then redraws each
	/// item's bar and price at its current level. The tutorial appears when needed.
	/// </summary>
	public void RefreshShopItems() {

		Main.start_realtime = Time.realtimeSinceStartup;

		if (WindowGUI.current == w_garage) {
			SetUpgradeRewardedItem();
		}
		// Refresh shop items
		foreach(ShopItem si in shop_items) {
			int current_lvl = si.CurrentLvl (-1);
            si.UpdateProgressBarAndPrice(current_lvl);
		}

        Main.DebugLog("RefreshShopItems");

        if (WindowGUI.current == w_garage && IsNeedShowGarageTutorial()) {
			ShowGarageTutorial();
		}
	}
	
	/// <summary>
	/// Flagged items pulse between white and item_color_anim_3 with PingPong(t, 1), a 2 s cycle
	/// counted from start_realtime. The hovered item is scaled by hover_color_transp. With a
	/// gamepad the items stay plain white.
	/// </summary>
	void ShopItemsLightAnimation() {
		foreach(ShopItem si in shop_items) {
			if (si.is_need_color_animation) {
                if (!IsGamepadAvailable())
                {
                    float ping_pong = Mathf.PingPong(Time.realtimeSinceStartup - Main.start_realtime, 1.0f);
                    if (button_hover_ren == si.ren)
                    {
                        si.ren.material.color = Color.Lerp(Color.white * hover_color_transp, item_color_anim_3 * hover_color_transp, ping_pong);
                    }
                    else
                    {
                        si.ren.material.color = Color.Lerp(Color.white, item_color_anim_3, ping_pong);
                    }
                }
                else
                {
                    si.ren.material.color = Color.white;
                }
			}
		}
	}
	
	/// <summary>
	/// The panel for the current level is updated at once, or with a gamepad only when
	/// current_level_clicks is 2. The level 3 lock shows on IFREE and PC_INTEL when the full game
	/// is locked and level 3 and its cursor are active. Finally the grand total is redrawn.
	/// </summary>
	public void UpdateMap() {
		foreach(Level level in levels) {
			if (level == Main.current_level) {
				if (!IsGamepadAvailable() || (IsGamepadAvailable() && Main.current_level_clicks == 2))
				{
					UpdateMapPanel (level);
				}
			}
			level.UpdateParams ();
			
			if (level.id == 3) {
				if ((BridgePHP.sn == SN_PLATFORM.IFREE || BridgePHP.sn == SN_PLATFORM.PC_INTEL) && !is_unlock_full_game && level.gameObject.activeSelf && level.cursor_trans.gameObject.activeSelf) {
					map_3lvl_locked.SetActive (true);
				}
				else {
					map_3lvl_locked.SetActive (false);
				}
			}
		}
		Main.DebugLog ("UpdateMap");

		// Update GrandTotalPoints
		grand_total_points_label.text = Level.GrandTotalPoints(true).ToString();
	}
}
