/*
 * Drives four menu areas: the level map's info panel, the garage shop, the help pages and the
 * settings toggles. UpdateMapPanel fills the panel from a Level, decides whether the plain and
 * ghost GO buttons are usable, and slides the panel in. ClickMapToGarage then sends the selected
 * level to the tutorial scene, the unlock window or the garage. In the shop, PreBuyItem finds an
 * item by its button name, fills the buy window and stores that name in item_name_for_buy, and
 * BuyItem later reads it to charge coins and raise the item's level. The settings toggles flip
 * persisted flags when is_toggle is true; otherwise they only redraw their icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public partial class Menu : MonoBehaviour
{
    #region MapPanel

    /// <summary>
    /// Fills the map panel for lvl and shows it. The time label reads Main.current_level rather
    /// than lvl, so the two are expected to be the same level. The race time is stored in
    /// hundredths of a second.
    /// </summary>
    public void UpdateMapPanel(Level lvl)
    {
        lvl_name.text = lvl.GetLevelName();
        lvl_points.text = lvl.GetCurrentPoints().ToString();

        if (lvl.is_playable_with_ghost)
        {
            lvl_time_icon.SetActive(true);
            var time = Main.current_level.GetRaceTime();
            // Example: time 12345 gives 123.45 s, so minutes are (int)123.45 / 60 = 2 and seconds
            // are 123.45 % 60 = 3.45, shown as "2:03.45". A time of 0 means no recorded run and
            // shows "---".
            lvl_time.text = time == 0 ? "---" : string.Format("{0}:{1:00.00}", (int)(time / 100.0f) / 60, (time / 100.0f) % 60);
        }
        else
        {
            lvl_time_icon.SetActive(false);
            lvl_time.text = string.Empty;
        }
        

        // Each mode block is switched on or off independently here. The description chain below is
        // an else-if, though, so only the first matching mode gets its text filled in.
        random_lvl_block.SetActive(lvl.is_random_lvl);
        endless_lvl_block.SetActive(lvl.is_survive);
        tutorial_or_extreme_lvl_block.SetActive(lvl.id == 0 || lvl.is_extreme);
        
		halloween_lvl_block.SetActive(lvl.is_halloween);
		rating_halloween_title.SetActive(lvl.is_halloween && BridgePHP.sn != SN_PLATFORM.WEBGL_PORTALS && BridgePHP.sn != SN_PLATFORM.PC_STEAM);

        // Levels 0 to 8 show the large points icon. Every other level shows a small translated
        // score line instead, and survive levels hide even that.
        if (lvl.id >= 0 && lvl.id <= 8)
        { // все уровниа. занесенные в таблицу
            lvl_points_icon.SetActive(true);
            lvl_points_small.gameObject.SetActive(false);
        }
        else
        {
            lvl_points_small.text = Translate.I.DoTranslate("RATING_SCORES") + ": " + lvl.GetCurrentPoints();
            lvl_points_icon.SetActive(false);
            lvl_points_small.gameObject.SetActive(!lvl.is_survive);
        }

        // Checked in a fixed order: random, survive, tutorial (id 0), extreme, halloween. A level
        // flagged as both random and halloween gets only the random description.
        if (lvl.is_random_lvl)
        { // это наш специальный работяга-уровень
            random_lvl_car_label.text = Main.I.cars[lvl.GetRandomCar()].name;
            random_lvl_setting_label.text = Translate.I.DoTranslate("LEVEL") + ": " + Translate.I.DoTranslate(((LvlSetting)lvl.GetRandomSetting()).ToString());
            Main.SetText(random_lvl_mode_desc, Translate.I.DoTranslate("RANDOM_DESC"), 5);
        }
        else if (lvl.is_survive)
        {
            endless_lvl_distance_label.text = lvl.GetDistance() + " " + Translate.I.DoTranslate("METR") + ".";
            Main.SetText(endless_lvl_mode_desc, Translate.I.DoTranslate("SURVIVE_DESC"), 5);
        }
        else if (lvl.id == 0)
        {
            Main.SetText(tutorial_or_extreme_lvl_label, Translate.I.DoTranslate("TUTORIAL_DESC"), 5);
        }
        else if (lvl.is_extreme)
        {
            Main.SetText(tutorial_or_extreme_lvl_label, Translate.I.DoTranslate("EXTREME_DESC"), 5);
        }
		else if (lvl.is_halloween)
		{
			halloween_pumpkin_label.text = lvl.GetPumpkins() + "/" + lvl.GetPumkinsMAX();
			Main.SetText(halloween_mode_desc, Translate.I.DoTranslate("HALLOWEEN_DESC"), 5);
			if (lvl.is_low_gravity)
			{
				// Appended after SetText has laid out the description, so the bonus line is added
				// to the already wrapped text and is not wrapped itself.
				halloween_mode_desc.text += Environment.NewLine + Environment.NewLine + "<color=#FF6600FF>" + Translate.I.DoTranslate("BONUS") + ":</color> "
					+ Translate.I.DoTranslate("LOW_GRAVITY") + "!";
			}
		}
       /********** tasks ************/
        map_panel_stars_block.SetActive(lvl.stars.Length > 0);
        // The stars and tasks blocks appear only when the level defines at least one star.
        map_panel_tasks_block.SetActive(lvl.stars.Length > 0);
        /*********** ghost *********/
        bool is_ghost = lvl.is_playable_with_ghost && BridgePHP.sn != SN_PLATFORM.PREMIUM_NO_WWW && BridgePHP.sn != SN_PLATFORM.WEBGL_PORTALS && BridgePHP.sn != SN_PLATFORM.PC_STEAM;
        // is_ghost is true only when the level allows ghost races and the platform is none of
        // PREMIUM_NO_WWW, WEBGL_PORTALS or PC_STEAM. It controls both the replay title and which
        // GO buttons appear.
        replay_title.SetActive(is_ghost);
        // The error labels are cleared first so that text left over from a previously selected
        // level never shows. The ghost branch below may refill them.
        replay_error_label_2.text = replay_error_label_1.text = string.Empty;
		halloween_error_label_1.text = string.Empty;
        replay_panel.SetActive(false);

        SetStatusButtonGHOST(false);
        if (ReplayController.I != null && is_ghost)
        {
            ReplayController.I.CleanReplayPanel();
            if (lvl.is_playable_with_ghost)
            { // на всех уровнях кроме тренировки и гонок против призрака всегда будет серый призрак
                // Clearing the current replay means the ghost button stays refused until a replay
                // is picked again. The map_go_with_ghost handler requires a non-null replay with a
                // non-empty path.
                ReplayController.current_replay = null;

                if (replay_title_textmesh != null) replay_title_textmesh.color = Color.white;
                // A level with points loads the replay list from the "all" tab. A level with no
                // points gets an unlock hint in the error label instead.
                if (lvl.GetCurrentPoints() > 0)
                { // 2014-10-28. Теперь привязка призрака не к заработанным очкам, а к рейс-тайму. HACK. см.функцию в ReplayController.
                    ReplayController.I.ChangeReplayTab(false);
                }
                else
                { // тупое перекрытие блока с призраком, если юзер вообще ни разу не заезжал в уровень
                    Main.SetText(replay_error_label_1, Translate.I.DoTranslate("UNLOCK_AFTER_FINISHED"), 5);
                }
            }
        }

        // GO is allowed for every non-random level. For a random level it is allowed only when it
        // has no points yet or is a test level. Example: a random level with current_points 150
        // and no test flag gives false, so GO is disabled. This reads the current_points field,
        // while ClickMapToGarage applies the same rule through GetCurrentPoints().
        var is_going = (lvl.is_random_lvl && lvl.current_points == 0) || lvl.is_random_lvl == false || (lvl.is_random_lvl && lvl.is_random_lvl_test);
        SetStatusButtonGO(map_go, is_going);
        // Ghost-capable levels show the ghost button and its background and hide the plain GO
        // background.
        map_go_bg.SetActive(!is_ghost);
        map_go_with_ghost.SetActive(is_ghost);
        map_go_with_ghost_bg.SetActive(is_ghost);

        // Show UI
        ShowMapPanel();
        // Gamepad focus moves only on the second click on the same level. It goes to GO when the
        // level can be started, otherwise to the hide button.
        if (IsGamepadAvailable() && Main.current_level_clicks == 2)
        {
            JoystickSetNextButton(is_going ? map_go : panel_hide);
        }
    }


    public void ShowMapPanel()
    {
        // Starts a 0.25 s slide from the hidden position to the shown position.
        StartCoroutine(AnimateMapPanelSlide(SlideWindow.Show));
    }

    /// <summary>
    /// Hides the panel, either with the slide animation or by placing it straight at the hidden
    /// position. With a gamepad, the selected level stays selected, its click count restarts at 0
    /// and focus returns to its map point. Without a gamepad, the selection is cleared. The map is
    /// redrawn only when a level was selected.
    /// </summary>
    public void HideMapPanel(bool is_anim)
    {
        if (is_anim)
        {
            StartCoroutine(AnimateMapPanelSlide(SlideWindow.Hide));
        }
        else
        {
            lvl_panel_tr.localPosition = lvl_panel_hide_pos;
        }
        if (Main.current_level != null)
        {
            if (IsGamepadAvailable())
            {
                Main.current_level_clicks = 0;
                JoystickSetNextButton(Main.current_level.point_ren.gameObject);
            }
            else
            {
                Main.current_level = null;
            }
            UpdateMap();
        }
    }

    public void ClickMapToGarage()
    {
        // Needs Main.current_level to be set. Level 0 skips the garage and loads its scene
        // straight away after CheckGravity.
        if (Main.current_level.id == 0)  // запуск обучения новичка
        {
            CheckGravity();
            Main.LoadLevel(Main.current_level.scene_id);
        }
        else
        {
            // On IFREE and PC_INTEL, while the full game is locked, the non-random level with id 3
            // is blocked. Only IFREE opens the unlock window; on PC_INTEL the click does nothing.
            bool is_go_to_halloween =
                (BridgePHP.sn == SN_PLATFORM.IFREE || BridgePHP.sn == SN_PLATFORM.PC_INTEL)
                && !is_unlock_full_game && !Main.current_level.is_random_lvl && Main.current_level.id == 3;
            if (is_go_to_halloween)
            {
                if (BridgePHP.sn == SN_PLATFORM.IFREE)
                    w_unlock_full_game.Show();
            }
            else if (Main.current_level.is_random_lvl == false || (Main.current_level.is_random_lvl && (Main.current_level.GetCurrentPoints() == 0 || Main.current_level.is_random_lvl_test)))
            {
                // Reached under the same random-level rule as is_going in UpdateMapPanel, so a
                // random level that already has points and is not a test level never opens the
                // garage.
                w_garage.Show(false);
            }
        }
    }

    /// <summary>
    /// Moves the panel between lvl_panel_hide_pos and lvl_panel_show_pos over 0.25 s, in the
    /// direction given by type. The clamp makes the last step land exactly on delta 1, so the panel
    /// ends precisely at its target position. Each wait lasts about one frame, so at 60 fps the
    /// slide takes roughly 15 steps.
    /// </summary>
    public IEnumerator AnimateMapPanelSlide(SlideWindow type)
    {
        float duration = 0.25f;
        float time = 0;
        while (time < duration)
        {
            time = Mathf.Clamp(time + Time.deltaTime, 0, duration);
            float delta = time / duration;
            lvl_panel_tr.localPosition = Vector3.Lerp(type == SlideWindow.Show ? lvl_panel_hide_pos : lvl_panel_show_pos, type == SlideWindow.Show ? lvl_panel_show_pos : lvl_panel_hide_pos, delta);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    #endregion

    /// <summary>
    /// Moves a local position from start_pos to end_pos at speed units per second. It starts from
    /// start_pos, not from the transform's current position. Vector3.MoveTowards returns the target
    /// exactly once the remaining distance fits in one step, so the equality test ends the loop.
    /// Example: a 4-unit move at speed 3 takes about 1.33 s.
    /// </summary>
    public IEnumerator AnimateElement(Transform animate_trans, Vector3 start_pos, Vector3 end_pos, float speed)
    {
        Vector3 current_pos = start_pos;
        while (current_pos != end_pos)
        {
            current_pos = Vector3.MoveTowards(current_pos, end_pos, speed * Time.deltaTime);
            animate_trans.localPosition = current_pos;
            yield return new WaitForEndOfFrame();
        }
    }

    #region GarageMenu
    /// <summary>
    /// Makes one panel active and the other inactive, then slides the shown panel up from 4 units
    /// below its rest position. If the switch button is null, the panels are toggled but never
    /// repositioned. The button texture is set to the other panel's texture, the one the next click
    /// will open.
    /// </summary>
    void SwitchUpgradesOrDecals(bool isEnableUpgrades, bool is_animate = true)
    {
        upgrades_panel.SetActive(isEnableUpgrades);
        decals_panel.SetActive(!isEnableUpgrades);

        Vector3 hide_move = new Vector3(0, -4f, 0);
        Vector3 show_move = new Vector3(0f, 0f, 0f);
        if (upgrades_decals_switch_button != null)
        {
            if (isEnableUpgrades)
            { // ПОКАЗ ТЮНИНГА
                // The upgrades panel is placed only while the garage window is active in the
                // hierarchy. The decals branch below has no such check.
                if (w_garage.gameObject.activeInHierarchy)
                { // отображение вне гаража (на всяк пожарный)
                    if (is_animate)
                    {
                        StartCoroutine(AnimateElement(upgrades_panel.transform, hide_move, show_move, 3f));
                    }
                    else
                    {
                        upgrades_panel.transform.localPosition = show_move;
                    }
                }
                upgrades_decals_switch_button.material.mainTexture = decals_texture;
            }
            else
            { // ПОКАЗ ДЕКАЛЕЙ
                if (is_animate)
                {
                    StartCoroutine(AnimateElement(decals_panel.transform, hide_move, show_move, 3f));
                }
                else
                {
                    decals_panel.transform.localPosition = show_move;
                }
                upgrades_decals_switch_button.material.mainTexture = upgrades_texture;
            }
        }
    }

    /// <summary>
    /// Opens the buy window for the shop item whose button is named butt_name. It does nothing
    /// unless the current car is owned or is_all_avaiable is set. The loop does not stop at the
    /// first match, so every item sharing that button name is handled.
    /// </summary>
    private void PreBuyItem(string butt_name)
    {
        if (!Car.CurrentAvailable() && !is_all_avaiable) return;
        foreach (var item in shop_items)
        {
            if (item.buy_button.name == butt_name)
            {
                // Editor only: holding Delete calls item.Buy(0) on the item and skips the window.
                if (Application.isEditor && Input.GetKey(KeyCode.Delete))
                {// ВАТТУРА!
                    item.Buy(0);
                    break;
                }
                int lvl = item.CurrentLvl();
                int max_lvl = item.MaxLvl();
                // A decal already at its maximum level is simply applied to the car, with no
                // window.
                if (lvl == max_lvl && item.is_decal)
                {
                    CarController.I.SetDecal(item.decal_id);
                    continue;
                }
                // At maximum level both values become lvl - 1, so the branch below shows "BOUGHT"
                // for the last level. Example: max 3 and lvl 3 give lvl = 2, so the title reads
                // level 3 and the price is PriceFinal(2).
                if (lvl == max_lvl) max_lvl = --lvl;

                if (lvl == max_lvl)
                {
                    buy_window_title.text = Translate.I.DoTranslate("BOUGHT");
                    buy_button_item_ok.gameObject.SetActive(false);
                    buy_button_item_ok_rewarded.gameObject.SetActive(false);
                    if (IsGamepadAvailable()) JoystickSetNextButton(buy_window_close);
                }
                else
                {
                    buy_window_title.text = Translate.I.DoTranslate("BUY");
                    // The rewarded button appears only for the stored rewarded item on the stored
                    // rewarded car, at level 0, and when the ad controller reports a reward is
                    // available. When it appears, the OK button moves to x = 2.35 to make room;
                    // otherwise it sits at x = 0.
                    bool is_show_rewarded_button = upgrade_rewarded_item == item && Main.current_car_id == upgrade_rewarded_car_id && lvl == 0 && adv_contoller.IsRewardAvailable();
                    buy_button_item_ok_rewarded.gameObject.SetActive(is_show_rewarded_button);
                    Vector3 pos = buy_button_item_ok.localPosition;
                    pos.x = is_show_rewarded_button ? 2.35f : 0;
                    buy_button_item_ok.localPosition = pos;
                    buy_button_item_ok.gameObject.SetActive(true);
                }
                int price = item.PriceFinal(lvl);
                // BuyItem and the item_ok button depend on this stored name to find the same item
                // again.
                item_name_for_buy = butt_name;
                // lvl + 1 is the level being bought, so lvl 0 shows "1". Decals get no level
                // suffix.
                item_title.text = Translate.I.DoTranslate(item.translate_name_key) + (item.is_decal ? string.Empty : " " + (lvl + 1) + " " + Translate.I.DoTranslate("LVL"));
                if (item_icon_renderer && item.buy_button) item_icon_renderer.material.mainTexture = item.buy_button.GetComponent<Renderer>().material.mainTexture;
                item_price.text = price.ToString();
                // Editor only: holding LeftShift buys the item for free straight away and never
                // opens the window.
                if (Application.isEditor && Input.GetKey(KeyCode.LeftShift)) // разрывная бомбочка
                {// ВАТТУРА!
                    BuyItem(true);
                }
                else
                {
                    GarageBlockBG(true);
                    w_item_buy.Show();
                
                    string desc_value = Translate.I.DoTranslate(item.translate_desc_key);
                    Main.SetText(item_desc, desc_value, 7f);
                }
            }
        }
    }

    /// <summary>
    /// Opens the no-money window, with need_value (the coin shortfall) replacing "[x]". Example: a
    /// price of 500 with 320 coins shows 180. The listed platforms get only the preview buttons, an
    /// empty second line and the first line moved to y 0.7. All other platforms get the buy buttons
    /// and the second text.
    /// </summary>
    private void NoMoneyWindow(int need_value)
    {
        GarageBlockBG(true);
        w_garage_no_money.Show();
        string text = string.Empty;
        if (BridgePHP.sn == SN_PLATFORM.PREMIUM || BridgePHP.sn == SN_PLATFORM.PREMIUM_NO_WWW || BridgePHP.sn == SN_PLATFORM.WEBGL_KONG || BridgePHP.sn == SN_PLATFORM.WEBGL_PORTALS || BridgePHP.sn == SN_PLATFORM.PC_INTEL || BridgePHP.sn == SN_PLATFORM.PC_GAMETOP || BridgePHP.sn == SN_PLATFORM.PC_STEAM)
        {
            text = Translate.I.DoTranslate("NO_MONEY_1_B");
            no_money_2_tm.text = string.Empty;
            no_money_window_buttons_for_buy.SetActive(false);
            no_money_window_buttons_for_preview.SetActive(true);
            var p = no_money_1_tm.transform.localPosition;
            p.y = 0.7f;
            no_money_1_tm.transform.localPosition = p;
        }
        else
        {
            text = Translate.I.DoTranslate("NO_MONEY_1_A");
            Main.SetText(no_money_2_tm, Translate.I.DoTranslate("NO_MONEY_2"), 7f);
            no_money_window_buttons_for_buy.SetActive(true);
            no_money_window_buttons_for_preview.SetActive(false);
        }
        text = text.Replace("[x]", need_value.ToString());
        Main.SetText(no_money_1_tm, text, 7f);
    }

    /// <summary>
    /// Buys the next level of the item named by item_name_for_buy, which PreBuyItem set earlier.
    /// is_free skips both the coin check and the charge.
    /// </summary>
    private void BuyItem(bool is_free)
    {
        foreach (var item in shop_items)
        {
            if (item.buy_button.name == item_name_for_buy)
            {
                int lvl = item.CurrentLvl();
                if (lvl < item.MaxLvl())
                {
                    int coins = GetCoins();
                    if (coins >= item.PriceFinal(lvl) || is_free) // денег хватает. производим покупку
                    {
                        // Analytics id built from the lowercased name key, the car and the new
                        // level. Example: key "GUN" on car 2 at lvl 1 gives "gun_car2_2". Decals
                        // use their decal_id in place of the level.
                        string item_id = item.translate_name_key.ToLower() + "_car" +  Main.current_car_id + "_" + (lvl+1);
                        if (item.is_decal) item_id = item.translate_name_key.ToLower() + "_car" + Main.current_car_id + "_" + item.decal_id;

                        // Buying the stored rewarded item clears that reward state, and is_free is
                        // passed along.
                        if (upgrade_rewarded_item == item && Main.current_car_id == upgrade_rewarded_car_id) ResetUpgradeRewardedItem(is_free);

                        if (upgrade_rewarded_car_id == -1 && /*не было купленных машинок*/ Main.current_car_id == 0 && /*первая машинка*/item.is_decal == false/*купленный предмет не декаль, а тюнинг*/)
                        {
                            Car.SetLastCarBoughtID(); // засейвить ай-ди купленной машинки для того, что бы колпачки не применялись на остальные машины до момента покупки других колес
                            upgrade_rewarded_car_id = Main.current_car_id; // Сохранять только один раз. Первый купленный колесики.
                        }

                        // The price is taken at the current level before the increment below, so
                        // the level being bought is what gets charged.
                        if (!is_free) DecreaseCoins(item.PriceFinal(lvl), item.analytics_item_type, item_id);

                        SoundScript.PlaySound(SoundScript.Buy);
                        // lvl is incremented before Buy, so from here on it holds the new level.
                        // The camera check and the progress bar use that new value.
                        item.Buy(++lvl);
                        if (item.is_need_respawn_car)
                        {
                            // The camera moves to the item's view only on its first level, or on
                            // every purchase for the "wh" button.
                            if (lvl == 1 || item_name_for_buy == "wh")
                            {  // колёса, лёд, резина, блёсточки - активируются сразу на автомобиле при покупке сначала
                                CameraGarage.SetView(item.view_cam);
                            }
                        }
                        if (item.is_decal)
                        {
                           CarController.I.SetDecal(item.decal_id);
                        }
                        UpdateGarageAchievements();
                        item.UpdateProgressBarAndPrice(lvl);
                        // When the buy window is open, the view returns to the garage window after
                        // the purchase.
                        if (w_item_buy.gameObject.activeSelf) w_garage.Show(false);
                    }
                    else
                    {
                        NoMoneyWindow(item.PriceFinal(lvl) - coins);
                    }
                }
                else if (item.is_decal)
                {
                    // A decal already at its maximum level is reapplied rather than bought.
                    CarController.I.SetDecal(item.decal_id);
                }
            }
        }
    }
    #endregion

    #region Help
    /// <summary>
    /// Marks every help page as not completed. The help_page_next button moves forward only onto a
    /// completed page, so after a reset the pages cannot be paged forward until they are completed
    /// again.
    /// </summary>
    public void ResetHelpItemsStatus()
    {
        foreach (var item in help_items)
        {
            item.is_completed = false;
        }
    }

    /// <summary>
    /// Calls GetCompleted on every help item; the return value is not used here.
    /// </summary>
    public void UpdateHelpItemsStatus()
    {
        foreach (var item in help_items)
        {
            item.GetCompleted();
        }
    }

    /// <summary>
    /// Time left on the auto tutorial: duration minus the seconds since it was last shown. Example:
    /// a duration of 5 shown 2 s ago leaves 3. Nothing clamps the value, so it goes negative once
    /// the time has run out.
    /// </summary>
    public void UpdateTutorialTimer()
    {
        timer_show_tutorial = show_tutorial_duration - (Time.realtimeSinceStartup - last_time_show_tutorial);
    }

    /// <summary>
    /// Shows help page index in one of two modes. Auto-tutorial mode starts the countdown and hides
    /// the navigation buttons. Manual mode rebuilds the page dots and lets the player page with
    /// prev, next and close. Both modes then switch on only the chosen page and fill in its touch
    /// controls.
    /// </summary>
    public void ShowHelp(int index, bool is_autotutorial)
    {
        is_now_auto_tutorial = is_autotutorial;
        // Destroy takes effect at the end of the frame, so the old dots are still present while
        // the new ones are added below.
        foreach (Transform child in help_points_container.transform) Destroy(child.gameObject);
        if (is_autotutorial)
        {
            last_time_show_tutorial = Time.realtimeSinceStartup;
            UpdateTutorialTimer();

            auto_tutorial_index = index;
            if (help_timer != null) help_timer.gameObject.SetActive(true);
        }
        else
        {
            help_page_index = index;
            if (help_timer != null) help_timer.gameObject.SetActive(false);
            var block_length = help_points_container.transform.position;
            float distance = 0.6f;
            for (int i = 0; i < help_items.Length; i++)
            {
                // Dots are spaced 0.6 units apart around the container position. Example: with 4
                // items the offsets are -1.5, -0.5, 0.5 and 1.5, so the dots sit at -0.9 to 0.9.
                var pos = block_length + Vector3.right * (i - (help_items.Length * 0.5f) + (help_items.Length % 2 == 0 ? 0.5f : 0)) * distance;
                GameObject point_big = Instantiate(help_point_big_prefab, pos, Quaternion.identity);
                point_big.transform.SetParent(help_points_container.transform);
                if (i == help_page_index)
                {
                    // A small dot is placed over the current page's big dot, shifted by -1 on z.
                    GameObject point_small = Instantiate(help_point_small_prefab, pos - Vector3.forward * 1f, Quaternion.identity);
                    point_small.transform.SetParent(help_points_container.transform);
                }
            }
        }

        Main.DebugLog("ShowHelp: " + index);
        // Prev is hidden on the first page and next on the last page. All three buttons are hidden
        // in auto mode.
        if (help_prev != null) help_prev.SetActive(index != 0 && !is_autotutorial);
        if (help_next != null) help_next.SetActive(index < help_items.Length - 1 && !is_autotutorial);
        if (help_close != null) help_close.SetActive(!is_autotutorial);
    
        // Every auto-tutorial page except the first pauses the game, unless the tutorial is
        // already paused.
        if (is_autotutorial && index != 0 && !is_tutorial_paused) Pause(false, true);


        // Several help items can share one arrow object. Remembering the arrow that was just
        // switched on keeps a later item with the same object from switching it off again. In
        // manual mode the arrows are left untouched.
        GameObject last_tutorial_arrow = null;
        for (int i = 0; i < help_items.Length; i++)
        {
            if (help_items[i] != null)
            {
                help_items[i].go.SetActive(i == index);
                if (is_autotutorial)
                {
                    if (help_items[i].arrow_go != null)
                    {
                        if (i == index)
                        { // если текст совпадает с палочкой - включить
                            help_items[i].arrow_go.SetActive(true);
                            last_tutorial_arrow = help_items[i].arrow_go;
                        }
                        else if (last_tutorial_arrow != help_items[i].arrow_go)
                        { // если стопчик не совпадает с имемем геймобджекта - отключить
                            help_items[i].arrow_go.SetActive(false);
                        }
                    }
                }
            }
        }

        /***************** ТУТОРИАЛ ПО СТРАНИЦАМ ***************/

        bool is_tvos = false;
        // These locals fix the layout to touch, so the tvOS and PC objects are switched off on
        // every page.
        bool is_pc = false;
        bool is_touch = true;

        switch (index)
        {
            case 0: // ускорение
                help_accel_default_touch.SetActive(is_touch);
                help_accel_tvos.SetActive(is_tvos);
                help_accel_pc.SetActive(is_pc);
                if (is_pc)
                {
                    AddGamePadText(help_accel_pc, index);
                }
                break;
            case 1: // огонь
                help_fire_default_touch.SetActive(is_touch);
                help_fire_tvos.SetActive(is_tvos);
                help_fire_pc.SetActive(is_pc);
                if (is_pc)
                {
                    AddGamePadText(help_fire_pc, index);
                }
                break;
            case 2: // нитра
                help_nitro_default_touch.SetActive(is_touch);
                help_nitro_tvos.SetActive(is_tvos);
                help_nitro_pc.SetActive(is_pc);
                if (is_pc)
                {
                    AddGamePadText(help_nitro_pc, index);
                }
                break;
            case 3: // тилт
                // The tilt page shows either the accelerometer hint or the buttons hint, depending
                // on the saved tilt setting.
                help_tilt_accelerometer.SetActive(is_touch && !Main.isTiltWithButtons);
                help_tilt_buttons.SetActive(is_touch && Main.isTiltWithButtons);
                help_tilt_tvos.SetActive(is_tvos);
                help_tilt_pc.SetActive(is_pc);
                if (is_pc)
                {
                    AddGamePadText(help_tilt_pc, index);
                }
                break;
            case 4: // наклон в полете
                // Auto mode shows the tap prompt on this page; manual mode shows the speed and
                // fuel block instead.
                help_text_tap_something.SetActive(is_touch && is_autotutorial);
                help_block_speed_and_fuel.SetActive(!is_autotutorial);
                help_text_tap_tvos.SetActive(is_tvos && is_autotutorial);
                help_text_tap_pc.SetActive(is_pc && is_autotutorial);
                break;
        }

        w_help.Show(is_autotutorial);
    }

    /// <summary>
    /// Fills a PC help block's text. The page index is shifted by 1 to form the translation key, so
    /// index 2 reads "TUTORIAL_3_PC".
    /// </summary>
    private void AddGamePadText(GameObject _help_block_pc, int help_translate_index)
    {
        help_translate_index++;
        TextMesh tm = _help_block_pc.GetComponentInChildren<TextMesh>();
        if (tm != null)
        {
            if (IsGamepadAvailable())
            {
                string phrase = Translate.I.DoTranslate("TUTORIAL_" + help_translate_index + "_PC") + " " + Environment.NewLine + Environment.NewLine + Translate.I.DoTranslate("TUTORIAL_" + help_translate_index + "_GAMEPAD");
                Main.SetText(tm, phrase, 10);
            }
            else
            {
                string phrase = Translate.I.DoTranslate("TUTORIAL_" + help_translate_index + "_PC");
                // Without a gamepad, everything from the last '(' onward is cut, along with the
                // character before it, and a period is added. Example: "Press X (or Y)" becomes
                // "Press X.". A '(' at position 0, or none at all, leaves the phrase unchanged.
                int pos = phrase.LastIndexOf('(');
                if (pos > 0)
                {
                    phrase = phrase.Substring(0, pos - 1) + ".";
                }
                Main.SetText(tm, phrase, 10);
            }
        }

        foreach (MeshRenderer mr in _help_block_pc.GetComponentsInChildren<MeshRenderer>())
        {
            // When a gamepad is available, every mesh renderer except the ones named "text" is
            // hidden.
            if (mr.gameObject.name != "text") mr.enabled = !IsGamepadAvailable();
        }
    }
    #endregion

    #region Settings
    /// <summary>
    /// Recounts completed achievements and updates the count label and the progress bar. Example: 6
    /// of 12 with ach_progress_bar_scale_x 2 gives a bar scale of 1.0. The achievements button is
    /// shown only on GOOGLE_PLAY.
    /// </summary>
    public void UpdateAchievements()
    {
        google_play_achievements_butt.SetActive(false);
        game_center_achievements_butt.SetActive(false);
        if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY)
        {
            google_play_achievements_butt.SetActive(true);
        }

        int status_count = 0;
        foreach (Achievement ach in achievements)
        {
            ach.UpdateAchievement();
            if (ach.status)
                ++status_count;
        }

        if (achievements_count_label != null)
            achievements_count_label.text = status_count + "/" + achievements.Length;

        if (achievements_progress != null)
        {
            var p = achievements_progress.localScale;
            p.x = ach_progress_bar_scale_x * ((float)status_count / achievements.Length);
            achievements_progress.localScale = p;
        }
        // Outside the garage, the unlock marker appears only when the count has risen since the
        // last call. Achievement.total_completed is static and keeps the previous count, so it
        // must be updated after this comparison.
        if (!is_garage) complete_ach_unlock.SetActive(status_count > Achievement.total_completed);
        Achievement.total_completed = status_count;

        // Achievements are synced only on GOOGLE_PLAY and APP_STORE, and never in the editor.
        if ((BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE) && !Application.isEditor)
        {
            BridgePHP.I.SyncAchievements();
        }
    }

    /// <summary>
    /// After a garage purchase, only the UPGRADE_ALL_CARS and DECAL_TUNING achievements are
    /// refreshed. The count, the progress bar and total_completed stay unchanged.
    /// </summary>
    public void UpdateGarageAchievements()
    {
        foreach (Achievement ach in achievements)
        {
            if (ach.id == AchivType.UPGRADE_ALL_CARS || ach.id == AchivType.DECAL_TUNING)
                ach.UpdateAchievement();
        }
    }

    /// <summary>
    /// Redraws the graphics and social toggles without flipping them and sets the sync hint for the
    /// platform. Only when is_open_setting is true does it also lay out the FPS, tilt, notification
    /// and vibration controls and open the settings window.
    /// </summary>
    public void ShowSettings(bool is_open_setting)
    {
        GraphicsToggle(false);
        GameCenterToogle(false);
        GooglePlayServiceToggle(false);
        FacebookToggle(false);
        TwitterToggle(false);
        if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY) sync_hint_label.text = Translate.I.DoTranslate("SYNC_HINT_GOOGLE_PLAY");
		else if (BridgePHP.sn == SN_PLATFORM.APP_STORE) sync_hint_label.text = Translate.I.DoTranslate("SYNC_HINT_GAME_CENTER");
        else if (BridgePHP.sid != string.Empty) sync_hint_label.text = "deviceUniqueIdentifier: " + BridgePHP.sid;
        else sync_hint_label.text = string.Empty;

        if (is_open_setting)
        {
            FPSToggle(false);

            tilt_toggle_butt.SetActive(true);
            TiltToggle(false);

            // The notification toggle appears only on GOOGLE_PLAY and AMAZON.
            if (BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY
			|| BridgePHP.sn == SN_PLATFORM.AMAZON) // on others needed in Settings
            {
                notification_toggle_go.SetActive(true);
                NotificationToggle(false, -1);
            }
            else
            {
                notification_toggle_go.SetActive(false);
            }

			if (BridgePHP.sn == SN_PLATFORM.AMAZON 
			|| BridgePHP.sn == SN_PLATFORM.PREMIUM 
			|| BridgePHP.sn == SN_PLATFORM.UNDERGROUND 
			|| BridgePHP.sn == SN_PLATFORM.PREMIUM_NO_WWW
			|| BridgePHP.sn == SN_PLATFORM.IFREE)
            { // отодвигаем объекты вверх не вдаваясь в детали
                // On the listed platforms the tilt and vibration buttons move up to fixed heights
                // of 2.06 and 0.727.
                var p1 = tilt_toggle_butt.transform.localPosition;
                p1.y = 2.06f;
                tilt_toggle_butt.transform.localPosition = p1;

                var p2 = vibration_butt.transform.localPosition;
                p2.y = 0.727f;
                vibration_butt.transform.localPosition = p2;
            }    

            if (SystemInfo.supportsVibration)
            {
                vibration_butt.SetActive(true);
                VibrationToggle(false);
            }
            else
            {
                vibration_butt.SetActive(false);
            }
            restore_purchase_butt.SetActive(false);
            w_settings.Show(false);
        }
    }

    /// <summary>
    /// With value -1, a toggle sets any value below 1 to 1 and anything else to 0. Any other value
    /// is stored as given; the notif_ok and notif_cancel buttons pass 1 and 0. The result is saved
    /// to prefs. Whenever the state is not 1, every call clears all notifications, including calls
    /// that only redraw the toggle.
    /// </summary>
    public void NotificationToggle(bool is_toggle = false, int value = -1)
    {
        if (is_toggle)
        {
            if (value == -1)
            {
                if (MyNotifications.is_active < 1)
                {
                    MyNotifications.is_active = 1;
                }
                else
                {
                    MyNotifications.is_active = 0;
                }
            }
            else
            {
                MyNotifications.is_active = value;
            }

            Main.SET_SecurePlayersPrefs("is_notifications", MyNotifications.is_active);
        }
        if (MyNotifications.is_active == 1) notification_toggle_lamp.material = notification_toggle_mat_a;
        else
        {
            notification_toggle_lamp.material = notification_toggle_mat_na;
            MyNotifications.ClearAll(true);
        }
    }

    /// <summary>
    /// A toggle flips tilt-with-buttons and saves it as 1 or 0. The icon is always redrawn from the
    /// current value.
    /// </summary>
    public void TiltToggle(bool is_toggle = false)
    {
        if (is_toggle)
        {
            Main.isTiltWithButtons = !Main.isTiltWithButtons;
            Main.SET_SecurePlayersPrefs("isTiltWithButtons", Main.isTiltWithButtons ? 1 : 0);
        }

        tilt_icon.material.mainTexture = Main.isTiltWithButtons ? tilt_buttons : tilt_accelerometer;
    }

    public void GameCenterToogle(bool is_toggle = false)
    {
        // Always hides the toggle; the parameter is ignored.
        game_center_toggle.SetActive(false);
    }

    /// <summary>
    /// The toggle is shown only on GOOGLE_PLAY. Its label and opacity (1 when connected, 0.55 when
    /// not) are set from the state before the toggle, and a toggle only asks to log in or sign out
    /// without redrawing afterwards.
    /// </summary>
    public void GooglePlayServiceToggle(bool is_toggle = false)
    {
        if (BridgePHP.sn != SN_PLATFORM.GOOGLE_PLAY)
        {
            google_play_toggle.SetActive(false);
            return;
        }
        google_play_toggle.SetActive(true);

        bool is_connected = Social.localUser.authenticated;
        // animate button
        google_play_toggle_label.text = Translate.I.DoTranslate(is_connected ? "CONNECTED" : "DISCONNECTED");
        var google_play_color = google_play_toggle_icon.material.color;
        google_play_color.a = is_connected ? 1f : 0.55f;
        google_play_toggle_icon.material.color = google_play_color;
        if (is_toggle && BridgePHP.I != null)
        {
            if (!is_connected)
            {
                BridgePHP.I.SocialLogin();
            }
            else
            {
                BridgePHP.I.GooglePlaySignOut();
            }
        }
    }

    /// <summary>
    /// The toggle is shown only on APP_STORE and GOOGLE_PLAY. A logout marks the toggle
    /// disconnected at once. A login request leaves it showing disconnected until the next refresh.
    /// </summary>
    public void FacebookToggle(bool is_toggle = false)
    {
        if (BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY)
        {
            facebook_toggle.SetActive(true);
        }
        else
        {
            facebook_toggle.SetActive(false);
            return;
        }

        bool is_connected = Prime31.FacebookCombo.isSessionValid();

        if (is_toggle)
        {
            if (!is_connected)
                facebook_controller.LoginForRead();
            else
            { // Если юзер нажал отмену входа в фейсбук - то мы удаляем на телефоне его настоящий токен. Поэтому просто логаутим его.
                facebook_controller.Logout();
                is_connected = false;
            }
        }
        facebook_toggle_label.text = Translate.I.DoTranslate(is_connected ? "CONNECTED" : "DISCONNECTED");
        var facebook_color = facebook_toggle_icon.material.color;
        facebook_color.a = is_connected ? 1f : 0.55f;
        facebook_toggle_icon.material.color = facebook_color;
    }

    /// <summary>
    /// The toggle is shown only on APP_STORE and GOOGLE_PLAY. As with Facebook, a logout marks the
    /// toggle disconnected at once, while a login request leaves it unchanged until the next
    /// refresh.
    /// </summary>
    public void TwitterToggle(bool is_toggle = false)
    {
        if (BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY)
        {
            twitter_toggle.SetActive(true);
        }
        else
        {
            twitter_toggle.SetActive(false);
            return;
        }

        bool is_connected = Prime31.TwitterCombo.isLoggedIn();

        if (is_toggle)
        {
            if (!is_connected) twitter_controller.Login();
            else
            {
                twitter_controller.Logout();
                is_connected = false;
            }
        }
        twitter_toggle_label.text = Translate.I.DoTranslate(is_connected ? "CONNECTED" : "DISCONNECTED");
        var twitter_color = twitter_toggle_icon.material.color;
        twitter_color.a = is_connected ? 1f : 0.55f;
        twitter_toggle_icon.material.color = twitter_color;
    }
    #endregion
}
