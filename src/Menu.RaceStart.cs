/*
 * Runs race start as a coroutine. With no fuel it opens the low-fuel window, and with the
 * attention flag shown but not yet confirmed it opens the bad-car window. Otherwise it spends one
 * fuel, waits, shows the loader and loads the level's scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SocialPlatforms;
using JsonFx.Json;

public partial class Menu : MonoBehaviour {
  IEnumerator GoToRace() {
    if(Fuel.GetGlobalFuel() <= 0) {
      w_fuel_low.Show();
      FuelRewardCheckButton();
    } else {
      if(Main.current_level != null) {
        if(butt_go_attention.activeSelf && !is_go_after_attention) {
          w_bad_car.Show();
          // The recommended car is cars[id - 1], so the id must be between 1 and 8 and fit the
          // array; for example, level 3 names cars[2].
          if(Main.I.cars.Length >= Main.current_level.id && Main.current_level.id > 0 && Main.current_level.id <= 8) {
            recommended_car_name_garage.text = Main.I.cars[Main.current_level.id - 1].name;
          }
        } else {
          butt_go_last_time_clicked = Time.time + 1f;
          SoundScript.PlaySound(SoundScript.GO);
          Fuel.I.DecreaseGlobalFuel();
          yield return new WaitForSeconds(0.7f);

          loader_panel_tasks_block.SetActive(Main.current_level.tasks.Length == 3);
          w_loader.Show(false);
          CheckGravity();
          Main.LoadLevel(Main.current_level.scene_id);
          Main.AnalyticsLevel(LevelStatus.Start, 0, CarController.is_play_with_ghost);
        }
      } else {
        Main.DebugLogError("PIZDETS s Main.current_level!!!!!!!!!!!!!!!!!!: " + Main.current_level);
      }
    }
  }
}
