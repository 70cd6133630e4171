using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Menu : MonoBehaviour
{


    /// <summary>
    /// Slides animate_trans in local space from start_pos to end_pos, easing out over about 1/speed
    /// seconds; speed 6 gives about 1/6 s.
    /// </summary>
    IEnumerator animate_trans_pos(Transform animate_trans, Vector3 start_pos, Vector3 end_pos, float speed)
    {
        float t = 0;
        Vector3 pos = start_pos;
        animate_trans.localPosition = pos;

        while (t < 1f)
        {
            pos.x = Main.easeOutExpo(start_pos.x, end_pos.x, t);
            pos.y = Main.easeOutExpo(start_pos.y, end_pos.y, t);
            pos.z = Main.easeOutExpo(start_pos.z, end_pos.z, t);
            animate_trans.localPosition = pos;

            // The step is added after the yield, so the first frame shows start_pos exactly.
            yield return null;

            t += Time.deltaTime * speed;
        }

        // Only the upgrades and decals panels reset Main.start_realtime, so their pause timing
        // begins when the slide stops rather than when it starts.
        if (animate_trans == upgrades_panel || animate_trans == decals_panel)
        {
            Main.start_realtime = Time.realtimeSinceStartup;
        }

        // The last eased step uses a t below 1, so this snaps the panel exactly onto end_pos.
        animate_trans.localPosition = end_pos;

        yield break;
    }

    /// <summary>
    /// Pops the tapped button from 0.4 to 1.7 scale over about half a second, then acts on
    /// butt_name once the animation ends.
    /// </summary>
    IEnumerator animate_scale(GameObject click_go, string butt_name)
    {
        Vector3 start;
        float t = 0;


        while (t < 1f)
        {
            click_go.transform.localScale = new Vector3(Main.easeOutCubic(0.4f, 1.7f, t), Main.easeOutCubic(0.4f, 1.7f, t), 1f);

            yield return null;

            t += Time.deltaTime * 2f;
            // The next grow step overwrites this value, so it stays on screen only after the final
            // step.
            click_go.transform.localScale = new Vector3(Main.easeOutExpo(1.7f, 1f, t), Main.easeOutExpo(1.7f, 1f, t), 1f);
        }



        switch (butt_name)
        {
            case Definitions.main_menu_left_butt_play:
            case Definitions.main_menu_left_butt_continue:
            case Definitions.main_menu_left_butt_multiplayer:
            case Definitions.main_menu_left_butt_online:
            case Definitions.main_menu_butt_editor:
                Main.reset_water_color();
                Performance.get_level_info();
                observer_references.move_to_ship_level_pos();
                break;
            case Definitions.main_menu_left_butt_upgrades:
                if (Main.multiplayer_is_on())
                {
                    Main.go_to_second_screen = false;
                    level_loader.load_level(Definitions.SCENE_UPGRADES);
                }
                else
                {
                    Main.go_to_second_screen = false;
                    leftPanel.gameObject.SetActive(false);
                    target_ships_material[Main.selected_ship].ge = 0;
                    start_realtime = Time.realtimeSinceStartup - 1f;
                    // Stops a slide that was started by name, so two slides never drive the panel
                    // at once.
                    StopCoroutine("animate_trans_pos");
                    StartCoroutine("animate_trans_pos", new object[] { upgrades_panel, new Vector3(0f, -110f, 0f), new Vector3(0f, 0f, 0f), 6f });
                }


                break;
            case Definitions.main_menu_left_butt_mods:
                observer_references.move_to_mods();
                break;
            case Definitions.main_menu_left_butt_decals:
                Main.go_to_second_screen = false;
                target_ships_material[Main.selected_ship].ge = 0;
                start_realtime = Time.realtimeSinceStartup - 1f;
                StopCoroutine("animate_trans_pos");
                StartCoroutine("animate_trans_pos", new object[] { decals_panel, new Vector3(0f, -110f, 0f), new Vector3(0f, 0f, 0f), 6f });
                break;
        }

        yield break;
    }

}
