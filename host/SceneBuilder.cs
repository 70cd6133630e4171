/*
 * Builds, in code, the scenes and the _MainData prefab that Engine loads, then plays the game as a
 * player would and prints what the screen shows. The menu scene is built from Menu's public fields
 * by reflection: Obj makes each field's object on first use, under a parent found by name prefix.
 * An object named as an entry of its window in window_buttons is given a layer-8 collider at its
 * own grid cell. Boot resets Engine and every static field before a new builder registers the
 * scenes and Start loads the boot scene. Do then maps command lines to taps, keys, waits, pause
 * and screen size, and Render reads the result back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

// Does the Unity editor's part: the scenes and the _MainData prefab built in code, and the player's
// actions on them (taps through the touch path, keys, time, pause, screen size) with a printed screen.
public class SceneBuilder
{
	// Race scenes by Level.scene_id; the build list is boot (0), garage (1), then these.
	public static readonly string[] race_scenes = { "tutorial", "forest", "winter", "survive", "moon", "halloween" };
	/// <summary>
	/// Seconds of game time run after each tap, key, resume and screen change, so windows and
	/// animations settle before the next command or Render.
	/// </summary>
	public float tap_seconds = 1.5f;

	// The buttons each window holds; "name@parent" puts one inside a part of the window.
	static readonly string[] window_buttons =
	{
		"w_main_menu:main_play main_settings main_achievements main_achievements_big main_info main_reset game_exit main_music main_sound help main_facebook main_zd1 main_twitter main_rating main_credits google_play_rating google_play_achievements login_facebook facebook_friends facebook_exit twitter_init twitter_login twitter_logout about_main_logo@info_0",
		"w_settings:settings_close graphics_toggle fps_toggle vibration_toggle tilt_toggle notification_toggle google_play_toggle facebook_toggle twitter_toggle lang_selector main_music main_sound restore_purchase",
		"w_achiements:achiev_back", "w_help:help_page_prev help_page_next help_close checkpoint_tutorial_cancel",
		"w_about:about_back about_main_logo", "w_reset_profile:reset_ok reset_cancel", "w_exit:exit_ok exit_cancel",
		"w_notifications:notif_ok notif_cancel",
		"w_map:map_back map_go map_go_with_ghost panel_hide replay_tab_all@lvl_panel_tr replay_tab_friends replay_facebook_login donate_button",
		"w_unlock_full_game:unlock_ok unlock_cancel",
		"w_garage:butt_back butt_go car_prev car_next car_buy d_empty@decals_panel butt_paint_or_upgrades donate_button hp_info_button starter_pack_button halloween_pack_button take_photo",
		"w_item_buy:item_ok item_ok_rewarded item_cancel", "w_hp_info:hp_info_cancel",
		"w_garage_no_money:no_money_ok@no_money_window_buttons_for_buy no_money_cancel@no_money_window_buttons_for_buy",
		"w_fuel_low:rewarded_fuel fuel_low_cancel donate_button", "w_bad_car:bad_car_go bad_car_cancel",
		"w_donate:donate_cancel donate_coins_rewarded restore_purchase donate_button", "w_restore_purchases:restore_purchases_cancel",
		"w_starter_pack:starter_pack_close", "w_special_pack_2:special_pack_2_close", "w_halloween_pack:halloween_pack_close",
		"w_cheats:cheat_all_lvl cheat_increase_fuel cheat_decrease_fuel cheat_delete_all_prefs cheat_delete_in_app_purchase cheat_1000_coins cheat_0_coins cheat_unlock_car cheat_remove_car cheat_reset_rewarded cheat_disable_adv cheat_rewarded cheat_test_notification cheat_chartboost cheat_rewarded_chartboost cheat_unity_ads cheat_rewarded_unity_ads cheat_unity_iap_promo_1 cheat_unity_iap_promo_2 cheat_unity_iap_promo_3 cheat_unity_iap_promo_4 cheat_rate_me cheat_cancel",
		"w_rate_me:rate_me_now rate_me_later rate_me_never", "w_saves:save_server save_local", "w_saves_confirm:saves_confirm_ok saves_confirm_cancel",
		"w_pause:pause_cancel pause_to_garage main_music main_sound help", "w_save_fuel:save_fuel_ok restart_with_fuel restart_without_fuel",
		"w_revive:rewarded_revive revive_cancel",
		"w_complete:complete_to_garage coins_rewarded_button screenshot_to_facebook@complete_screenshot_block screenshot_to_twitter@complete_screenshot_block screenshot_to_vk@complete_screenshot_block screenshot_to_disk@complete_screenshot_block complete_photo_back@complete_screenshot_block complete_screenshot_preview@complete_screenshot_block",
		"w_intro_1:intro_1_go", "w_intro_2:intro_2_go", "w_take_photo:take_photo_action photo_back", "w_bonus_1000:bonus_1000_close",
		"w_adv_zd1:zd1_adv_play zd1_adv_close", "w_adv_zd2:zd2_adv_close",
		"w_rating:rating_back rating_filter_world rating_filter_local rating_tab@tab_0 rating_tab@tab_1",
	};

	// Window titles: keys that Translate puts in the current language.
	const string window_titles = "w_map=MAP w_garage=GARAGE w_settings=SETTINGS w_achiements=ACHIEVEMENTS w_help=HELP w_about=ABOUT w_reset_profile=RESET_PROFILE_ASK w_exit=EXIT_ASK w_notifications=NOTIFICATIONS_ASK w_fuel_low=FUEL_LOW w_bad_car=BAD_CAR w_garage_no_money=NO_MONEY w_donate=SHOP w_pause=PAUSE w_save_fuel=SAVE_FUEL_ASK w_revive=REVIVE_ASK w_complete=COMPLETE w_rate_me=RATE_ME_ASK w_saves=SAVES_ASK w_cheats=CHEATS w_restore_purchases=RESTORE_PURCHASES w_loader=LOADING";

	// Menu fields that are buttons under another name.
	static readonly Dictionary<string, string> button_of_field = Pairs("arrow_car_next=car_next arrow_car_prev=car_prev car_take_photo_garage=take_photo upgrades_decals_switch_button=butt_paint_or_upgrades buy_button_item_ok=item_ok buy_button_item_ok_rewarded=item_ok_rewarded buy_window_close=item_cancel help_next=help_page_next help_prev=help_page_prev notification_toggle_go=notification_toggle restore_purchase_butt=restore_purchase vibration_butt=vibration_toggle tilt_toggle_butt=tilt_toggle google_play_achievements_butt=google_play_achievements local_button=save_local server_button=save_server zd2_promo_close_button=zd2_adv_close donate_button_fuel_low=donate_button");

	// Where a Menu field's object sits: the parent of the longest matching name prefix (else the Menu root).
	static readonly Dictionary<string, string> parent_of_prefix = Parents(
		"w_map:map_ grand_total_points lvl_panel_tr levels_container;" +
		"lvl_panel_tr:lvl_ map_go map_panel random_lvl endless_lvl halloween_ tutorial_or_extreme replay_ rating_halloween panel_hide;" +
		"random_lvl_block:random_lvl_car random_lvl_setting random_lvl_time random_lvl_mode;endless_lvl_block:endless_lvl_distance endless_lvl_mode;" +
		"halloween_lvl_block:halloween_pumpkin halloween_mode;tutorial_or_extreme_lvl_block:tutorial_or_extreme_lvl_label;" +
		"map_panel_tasks_block:map_panel_tasks;map_panel_stars_block:lvl_stars;w_loader:loader_;loader_panel_tasks_block:loader_panel_tasks;" +
		"w_achiements:achievements ach_;w_main_menu:google_play_achievements game_center_achievements main_ user_ panel_social panel_store cross_ info_;" +
		"w_complete:complete_ coins_rewarded mission_ new_record recommended_car_block recommended_car_name play_with_ghost ghost_ rating_surv multiplayer_results pumpkin_ restart_button;" +
		"complete_main_block:complete_default complete_surv complete_distance complete_kill complete_coins complete_points complete_title complete_time complete_delta complete_hp complete_stars;" +
		"w_gameplay:butt_accel butt_fire butt_nitro butt_pause butt_tilt speed_ ammo_ gun_ammo hp_block hp_bar hp_damage fuel_block fuel_bar fuel_icon nitro_ car_progress progress_dist header_ hints_ coins_label_gameplay;" +
		"w_donate:donate_ offer_wall;w_garage:donate_button car_ arrow_car upgrades_ decals_ butt_go capture_video starter_pack_block coins_label coins_additional hp_contoller;" +
		"car_locked_block:car_locked_label car_buy;car_buy:car_create_price;car_hp_block:car_hp_value car_hp_progress;upgrades_panel_main:upgrades_panel decals_panel;" +
		"w_fuel_low:donate_button_fuel_low rewarded_fuel;w_garage_no_money:no_money;w_item_buy:item_ buy_;w_bad_car:recommended_car_name_garage;w_help:help_;" +
		"help_page_0:help_accel;help_page_1:help_fire;help_page_2:help_nitro;help_page_3:help_tilt;help_page_4:help_text help_block;" +
		"notification_toggle_go:notification_toggle_lamp;w_settings:notification_ post_effects vibration_ fps_toggle graphics_ game_center_toggle google_play_toggle facebook_toggle twitter_toggle restore_purchase_butt sync_hint tilt_ setting_lang;" +
		"google_play_toggle:google_play_toggle_;facebook_toggle:facebook_toggle_;twitter_toggle:twitter_toggle_;game_center_toggle:game_center_toggle_;" +
		"w_restore_purchases:w_restore_purchases_label;w_about:about_ go_to_;w_saves:local_ server_;w_saves_confirm:save_confirm;" +
		"w_multiplayer:multiplayer_;w_revive:revive_;w_adv_zd2:zd2_;w_adv_zd1:adv_block;w_cheats:player_prefs_debug test_logs;w_pause:pause_cross;w_rating:tab_");

	// Runtime state: empty in a scene.
	static readonly HashSet<string> runtime_fields = new HashSet<string> { "current_button", "last_button", "upgrade_rewarded_item" };
	/// <summary>
	/// BuildMenuScene puts these at z -12, nearer the camera at z -20 than the other windows at 0,
	/// and gives all but w_garage_tutorial a blocking panel.
	/// </summary>
	static readonly HashSet<string> child_windows = new HashSet<string> { "w_item_buy", "w_garage_no_money", "w_fuel_low", "w_bad_car", "w_garage_tutorial", "w_unlock_full_game", "w_hp_info" };

	/// <summary>
	/// Objects made so far, by Menu field or part name; Obj returns the stored entry, so each name
	/// maps to one object per menu build.
	/// </summary>
	readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keys "window/entry" of window_buttons entries already made into buttons; Add returning false
	/// stops Obj and the later loop over window_buttons from making one entry twice.
	/// </summary>
	readonly HashSet<string> made_buttons = new HashSet<string>();
	/// <summary>
	/// Next grid cell for Button; BuildMenuScene sets it back to 0, so every build lays the buttons
	/// out the same way.
	/// </summary>
	int cell;
	/// <summary>
	/// Set by BuildMenuScene before Obj, Parent and BuildLists write into it; they need it set
	/// first.
	/// </summary>
	Menu menu;

	/// <summary>
	/// Null until a Menu exists; Reached then treats nothing as reachable, so Tap never touches a
	/// collider before the menu is built.
	/// </summary>
	public Camera cam_menu { get { return Menu.I != null ? Menu.I.cam_menu : null; } }

	// Registers the build list and the prefabs with the engine (call after Engine.Reset).
	public SceneBuilder()
	{
		Engine.AddScene("menu", BuildMenuScene);
		Engine.AddScene("garage", BuildGarage);
		// Since C# 5 a foreach variable is scoped to each iteration, so each lambda builds its own
		// scene name.
		foreach (string name in race_scenes) Engine.AddScene(name, () => BuildRace(name));
		Engine.RegisterPrefab("_MainData", BuildMainData);
		foreach (string name in new[] { "help_point_big", "help_point_small", "upgrades_progress_split", "rating_surv_flag", "replay_line_gui" })
		{
			// Each of these names, which BuildMenuScene later asks Resources.Load for, gets a bare
			// object with a renderer.
			Engine.RegisterPrefab(name, () => { GameObject go = new GameObject(name); go.AddComponent<MeshRenderer>(); return go; });
		}
	}

	// Loads the boot scene and runs until the logos are over and the garage is up.
	public void Start()
	{
		Engine.LoadFirstScene();
		// BuildMainData leaves Fuel's fuel_label empty; it is taken here from the plain label
		// BuildMenuScene puts directly under w_garage, since Find looks only at direct children.
		if (Fuel.I != null && Fuel.I.fuel_label == null) Fuel.I.fuel_label = Find(Menu.I.w_garage.transform, "fuel_label").GetComponent<TextMesh>();
		Engine.RunSeconds(2f);
	}

	// A new start of the game in this process: a fresh engine (prefs read again from their file),
	// the game's statics back to their first values, the scenes registered and the boot scene run.
	public static SceneBuilder Boot()
	{
		// The game running before quits first, and Unity writes the prefs on quitting.
		PlayerPrefs.Save();
		// Engine.Reset comes before the statics are cleared, so the builder made below registers
		// with the fresh engine.
		Engine.Reset();
		// The Where applies only to the second assembly: its UnityEngine namespaces are left out,
		// while types with no namespace are kept.
		foreach (Type t in typeof(Menu).Assembly.GetTypes().Concat(typeof(Adunion4Unity).Assembly.GetTypes().Where(t => t.Namespace == null || !t.Namespace.StartsWith("UnityEngine"))))
		{
			// Open generic types are skipped: their static fields cannot be set and their
			// initializer cannot be called without type arguments.
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			// A type with no static constructor keeps the defaults just set.
			if (t.TypeInitializer == null) continue;
			// Reflection does not run a type initializer twice; a call from IL does.
			DynamicMethod dm = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = dm.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)dm.CreateDelegate(typeof(Action)))();
		}
		// The constructor registers the scenes and prefabs, and Start then loads the boot scene,
		// so the builder returned is already at the garage.
		SceneBuilder b = new SceneBuilder();
		b.Start();
		return b;
	}

	static Dictionary<string, string> Pairs(string s)
	{
		// "a=b c=d" gives {a: b, c: d}; a repeated key throws in ToDictionary, and a pair without
		// '=' throws on p[1].
		return s.Split(' ').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
	}

	static Dictionary<string, string> Parents(string s)
	{
		// Groups are "parent:prefix prefix" separated by ';', so "w_pause:pause_cross" maps
		// pause_cross to w_pause; a prefix named twice keeps its last parent, because the indexer
		// overwrites.
		var d = new Dictionary<string, string>();
		foreach (string group in s.Split(';'))
		{
			string[] kv = group.Split(':');
			foreach (string prefix in kv[1].Split(' ')) d[prefix] = kv[0];
		}
		return d;
	}

	#region building blocks
	static GameObject Go(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		// worldPositionStays false keeps the new object at zero local position under its parent.
		if (parent != null) go.transform.SetParent(parent, false);
		// The object is switched off only after parenting, so it is made inactive under its
		// parent.
		if (!active) go.SetActive(false);
		return go;
	}

	static TextMesh Label(string name, Transform parent, string text = "")
	{
		GameObject go = Go(name, parent);
		// Render prints only TextMesh text; the renderer lets the object count as drawn.
		go.AddComponent<MeshRenderer>();
		TextMesh tm = go.AddComponent<TextMesh>();
		tm.text = text;
		return tm;
	}

	// A tappable button: renderer and a box collider on layer 8, at its own cell of a grid over the
	// menu camera's view (19 x 14 cells, the narrowest view still shows them all).
	GameObject Button(string name, Transform parent, GameObject go = null)
	{
		// When Obj passes an existing object, that object becomes the button and is renamed, so
		// the field arrow_car_next turns into car_next.
		if (go == null) go = Go(name, parent);
		go.name = name;
		go.layer = 8;
		if (go.GetComponent<Renderer>() == null) go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		// There are 266 = 19 x 14 cells, so the 267th button lands on cell 0 again.
		int k = cell++ % 266;
		// Cell 20 is column 1, row 1: x = -6.75 + 0.75 = -6, y = 4.2 - 0.65 = 3.55; cells span x
		// -6.75..6.75 and y 4.2..-4.25 in world space, and z follows the parent, so buttons of a
		// child window at -12 sit in front of its blocker.
		go.transform.position = new Vector3(-6.75f + (k % 19) * 0.75f, 4.2f - (k / 19) * 0.65f, go.transform.parent != null ? go.transform.parent.position.z : 0);
		go.transform.localScale = new Vector3(0.55f, 0.5f, 1f);
		return go;
	}

	// A panel over the whole view that taps hit and that is never clicked (layer 21).
	static void Blocker(GameObject go, float z)
	{
		// Layer 21 is in Menu.raycastLayers, so rays stop on it, but Tappable lists only layer 8,
		// so it is never a button.
		go.layer = 21;
		// 40 x 20 covers the whole orthographic view, which is 10 units high.
		go.AddComponent<BoxCollider>().size = new Vector3(40f, 20f, 1f);
		go.transform.localPosition = new Vector3(0f, 0f, z);
	}

	static Material Mat(string name)
	{
		// CreateInstance with nonPublic true reaches a parameterless constructor even where none
		// is public.
		Material m = (Material)Activator.CreateInstance(typeof(Material), true);
		m.name = name;
		return m;
	}

	// Makes an object for a field of type t (a GameObject, a component on a new object, an asset).
	static object Make(Type t, string name, Transform parent)
	{
		// Exact types come first; Renderer and Collider are abstract, so they get MeshRenderer and
		// BoxCollider.
		if (t == typeof(Material)) return Mat(name);
		if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
		if (t == typeof(GameObject) || t == typeof(Transform))
		{
			GameObject go = Go(name, parent);
			go.AddComponent<MeshRenderer>();
			return t == typeof(GameObject) ? go : go.transform;
		}
		if (t == typeof(TextMesh)) return Label(name, parent);
		if (t == typeof(Renderer)) return Go(name, parent).AddComponent<MeshRenderer>();
		if (t == typeof(Collider)) return Go(name, parent).AddComponent<BoxCollider>();
		if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
		{
			GameObject go = Go(name, parent);
			if (t == typeof(CoinsGUI) || t == typeof(objDestructorHints)) go.AddComponent<MeshRenderer>();
			// CoinsGUI and objDestructorHints get their TextMesh added before the component itself
			// and wired to tm, instead of being filled.
			TextMesh tm = t == typeof(CoinsGUI) || t == typeof(objDestructorHints) ? go.AddComponent<TextMesh>() : null;
			Component c = go.AddComponent(t);
			if (c is CoinsGUI cg) cg.tm = tm;
			else if (c is objDestructorHints h) h.tm = tm;
			else if (t.Assembly == typeof(Menu).Assembly) Fill(c, go.transform);
			return c;
		}
		// Types that match nothing give null, which Fill stores, leaving the field empty.
		return null;
	}

	static IEnumerable<FieldInfo> Fields(object o)
	{
		// Only fields declared in the object's own assembly, or by its exact type, are listed, so
		// public fields inherited from engine base classes are never filled.
		return o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType.Assembly == o.GetType().Assembly || f.DeclaringType == o.GetType());
	}

	// Fills every empty public object field of c with a new object named after the field, under parent.
	static void Fill(object c, Transform parent, params string[] skip)
	{
		foreach (FieldInfo f in Fields(c))
		{
			if (skip.Contains(f.Name)) continue;
			Type t = f.FieldType;
			// A field of the owner's own type is skipped, so a component does not make another of
			// itself without end.
			if (t == c.GetType()) continue;
			if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
			{
				// A null array becomes empty, so only arrays sized beforehand get elements:
				// Level.stars of length 3 gets stars_0, stars_1 and stars_2.
				Array a = (Array)f.GetValue(c) ?? Array.CreateInstance(t.GetElementType(), 0);
				for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Make(t.GetElementType(), f.Name + "_" + i, parent), i);
				f.SetValue(c, a);
			}
			else if (typeof(Object).IsAssignableFrom(t) && (Object)f.GetValue(c) == null)
			{
				f.SetValue(c, Make(t, f.Name, parent));
			}
		}
	}

	#endregion

	#region the _MainData prefab
	/// <summary>
	/// Index i pairs a name with a price, and car_names sets how many cars there are.
	/// </summary>
	static readonly string[] car_names = { "Veteran", "Pickup", "Slogger", "Hunter", "Buggy", "Truck", "Monster", "Racer", "Tank", "Trainer" };
	static readonly int[] car_prices = { 0, 1000, 2500, 5000, 8000, 12000, 16000, 20000, 25000, 0 };

	GameObject BuildMainData()
	{
		GameObject root = new GameObject("_MainData");
		Main main = root.AddComponent<Main>();
		// cars is skipped here because it is built below, one prefab object per car name.
		Fill(main, root.transform, "cars");
		main.cars = new Car[car_names.Length];
		for (int i = 0; i < car_names.Length; i++)
		{
			GameObject prefab = new GameObject("car_" + i);
			CarController cc = prefab.AddComponent<CarController>();
			Fill(cc, prefab.transform);
			main.cars[i] = new Car { name = car_names[i], price = car_prices[i], prefab = prefab };
		}
		// Each service component gets its own child named after its type; fuel_label is left empty
		// for Start to set.
		foreach (Type t in new[] { typeof(Fuel), typeof(Translate), typeof(SoundScript), typeof(BridgePHP), typeof(Purchaser), typeof(Screenshoter), typeof(ReplayController), typeof(RatingController) })
		{
			GameObject go = Go(t.Name, root.transform);
			Fill(go.AddComponent(t), go.transform, "fuel_label");
		}
		return root;
	}
	#endregion

	#region the boot scene: the menu
	Transform Parent(string field)
	{
		// The longest prefix wins. For "map_go", "map_" gives w_map but the longer "map_go" gives
		// lvl_panel_tr. For "lvl_panel_tr", the prefix "lvl_" is dropped because its parent is the
		// field itself, so "lvl_panel_tr" gives w_map.
		string best = null;
		foreach (var kv in parent_of_prefix)
			if (field.StartsWith(kv.Key) && kv.Value != field && (best == null || kv.Key.Length > best.Length)) best = kv.Key;
		// Obj makes the parent on demand, so a chain of parents is built up to the first one that
		// exists.
		return best == null ? menu.transform : Obj(parent_of_prefix[best]).transform;
	}

	// The object of a Menu field (or of a named part), made on first use under its parent.
	GameObject Obj(string name)
	{
		if (made.TryGetValue(name, out GameObject go)) return go;
		// A name that is no field of Menu, such as help_page_0, gets a plain GameObject.
		FieldInfo f = typeof(Menu).GetField(name);
		Transform parent = Parent(name);
		object o = Make(f != null ? f.FieldType : typeof(GameObject), name, parent);
		go = o is Component c ? c.gameObject : (GameObject)o;
		made[name] = go;
		// The window is found after the object is parented, so objects made outside a window never
		// become buttons.
		string window = Window(go);
		string button = button_of_field.TryGetValue(name, out string b) ? b : name;
		// An entry matches on its part before '@', so
		// "no_money_ok@no_money_window_buttons_for_buy" matches the name no_money_ok.
		string entry = window == null ? null : Buttons(window).FirstOrDefault(x => x.Split('@')[0] == button);
		if (entry != null && made_buttons.Add(window + "/" + entry)) Button(button, parent, go);
		// GameObject fields get the object itself; other fields get the component or asset that
		// Make returned.
		if (f != null) f.SetValue(menu, f.FieldType == typeof(GameObject) ? go : o);
		return go;
	}

	static string Window(GameObject go)
	{
		// The walk starts at the object itself; parts such as window_bg do not count, since they
		// have no WindowGUI.
		for (Transform t = go.transform; t != null; t = t.parent) if (t.name.StartsWith("w_") && t.GetComponent<WindowGUI>() != null) return t.name;
		return null;
	}

	static IEnumerable<string> Buttons(string window)
	{
		string line = window_buttons.FirstOrDefault(l => l.StartsWith(window + ":"));
		// The ':' in the match keeps "w_saves" from matching the line "w_saves_confirm:...";
		// "w_exit" gives exit_ok and exit_cancel, and an unlisted window gives none.
		return line == null ? Enumerable.Empty<string>() : line.Substring(window.Length + 1).Split(' ');
	}

	void BuildMenuScene()
	{
		// Per-build state is cleared so a second menu build starts over with the same cells and
		// names.
		made.Clear(); made_buttons.Clear(); cell = 0;
		GameObject root = new GameObject("Menu");
		menu = root.AddComponent<Menu>();
		GameObject cam_go = Go("cam_menu", root.transform);
		cam_go.transform.position = new Vector3(0, 0, -20);
		Camera cam = cam_go.AddComponent<Camera>();
		cam.orthographicSize = 5;
		menu.cam_menu = cam;
		// The camera is stored under its name, so a later Obj("cam_menu") returns it instead of
		// making a second one.
		made["cam_menu"] = cam_go;
		Obj("w_background").AddComponent<ScreenScaler>();

		// Windows: off, but the logos that the game starts on; child windows nearer the camera, each
		// (but the garage tutorial's hint) on a panel that stops taps to what lies behind.
		menu.raycastLayers = (1 << 8) | (1 << 21);
		foreach (FieldInfo f in typeof(Menu).GetFields().Where(f => f.FieldType == typeof(WindowGUI)))
		{
			// Only w_logos starts active.
			GameObject w = Go(f.Name, root.transform, f.Name == "w_logos");
			w.transform.localPosition = new Vector3(0, 0, child_windows.Contains(f.Name) ? -12 : 0);
			// The blocker's local z of 1 puts it at world -11: behind its own buttons at -12, in
			// front of everything at 0.
			if (child_windows.Contains(f.Name) && f.Name != "w_garage_tutorial") Blocker(Go("window_bg", w.transform), 1f);
			f.SetValue(menu, w.AddComponent<WindowGUI>());
			made[f.Name] = w;
		}
		foreach (string w in "w_item_buy w_garage_no_money w_fuel_low w_bad_car w_garage_tutorial w_hp_info w_take_photo w_starter_pack w_special_pack_2 w_halloween_pack".Split(' ')) Win(w).back_window = menu.w_garage;
		Win("w_unlock_full_game").back_window = menu.w_map;
		Win("w_map").back_window = menu.w_main_menu;
		Win("w_garage").back_window = menu.w_map;
		Win("w_saves_confirm").back_window = menu.w_saves;
		Win("w_donate").back_window = menu.w_garage;
		Win("w_cheats").back_window = menu.w_donate;
		Win("w_bonus_1000").back_window = menu.w_main_menu;
		menu.w_about.gameObject.AddComponent<AboutEasterEgg>().enabled = false;
		Label("logos_title", menu.w_logos.transform, "GAME LOGOS");
		// Each title key must already be in made from the window loop above.
		foreach (var kv in Pairs(window_titles)) Label("title", made[kv.Key].transform, kv.Value);

		// The map panel is laid out where it shows, then slid away as the scene has it.
		Transform panel = Obj("lvl_panel_tr").transform;
		// Buttons take their x and y from the grid in world space, so the slide at the end carries
		// the panel's buttons 14 units left, off the view.
		panel.localPosition = new Vector3(-6f, 0f, -9f);
		BuildLists();
		// Sized here so the array branch below makes three renderers.
		menu.complete_stars = new Renderer[3];
		foreach (FieldInfo f in typeof(Menu).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (runtime_fields.Contains(f.Name) || f.FieldType == typeof(WindowGUI)) continue;
			if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
			{
				Array a = (Array)f.GetValue(menu) ?? Array.CreateInstance(f.FieldType.GetElementType(), 0);
				for (int i = 0; i < a.Length; i++)
					if (a.GetValue(i) == null) a.SetValue(Make(f.FieldType.GetElementType(), f.Name + "_" + i, Parent(f.Name)), i);
				f.SetValue(menu, a);
			}
			else if (typeof(Material).IsAssignableFrom(f.FieldType) || typeof(Texture).IsAssignableFrom(f.FieldType)) f.SetValue(menu, Make(f.FieldType, f.Name, null));
			else if (typeof(Object).IsAssignableFrom(f.FieldType) && (Object)f.GetValue(menu) == null) Obj(f.Name);
			else if (f.FieldType == typeof(Color) && (Color)f.GetValue(menu) == default(Color)) f.SetValue(menu, Color.white);
		}
		menu.replay_title.AddComponent<MeshRenderer>();
		menu.replay_title.AddComponent<TextMesh>();
		menu.help_point_big_prefab = (GameObject)Resources.Load("help_point_big");
		menu.help_point_small_prefab = (GameObject)Resources.Load("help_point_small");
		menu.upgrades_progress_split_prefab = (GameObject)Resources.Load("upgrades_progress_split");
		menu.rating_surv_flag_prefab = (GameObject)Resources.Load("rating_surv_flag");
		menu.replay_line_gui = (GameObject)Resources.Load("replay_line_gui");
		// info_0 and info_1 fall under w_main_menu by the prefix "info_"; they start hidden.
		menu.childs_in_info = new[] { Obj("info_0"), Obj("info_1") };
		foreach (GameObject g in menu.childs_in_info) g.SetActive(false);
		// These are made, which also fills their Menu fields, and then switched off.
		foreach (string off in "loading_circle block_screen_bg incorrect_window_size Canvas_InputField test_logs facebook_controller twitter_controller butt_go_attention donate_button_attention complete_screenshot_block replay_loading rating_surv_loading".Split(' ')) Obj(off).SetActive(false);
		// The garage's blocker: before its buttons, behind the items that its tutorial raises.
		Blocker(menu.garage_block_bg, -1f);
		menu.garage_block_bg.SetActive(false);
		// Both labels are pinned at anchor (1,1), the top-right corner.
		menu.coins_label.gameObject.AddComponent<ScreenPoser>().anchor = new Vector2(1, 1);
		menu.grand_total_points_label.gameObject.AddComponent<ScreenPoser>().anchor = new Vector2(1, 1);
		menu.levels_JOYSTICK = menu.levels;

		// The window buttons that are no field of Menu.
		foreach (string line in window_buttons)
		{
			// Entries not yet made by Obj become new buttons, under their window or under the part
			// named after '@'.
			string window = line.Substring(0, line.IndexOf(':'));
			foreach (string entry in Buttons(window))
			{
				string[] p = entry.Split('@');
				Transform parent = p.Length > 1 ? Obj(p[1]).transform : Obj(window).transform;
				// The key carries the whole entry, so "rating_tab@tab_0" and "rating_tab@tab_1"
				// make two buttons; Title later tells them apart by parent.
				if (made_buttons.Add(window + "/" + entry)) Button(p[0], parent);
			}
		}
		foreach (string m in "main_music main_sound".Split(' '))
		{
			// The cross objects move under the music and sound buttons of both windows; Render
			// reports any on-screen name containing "cross_" as shown.
			Obj(m == "main_music" ? "cross_music" : "cross_sound").transform.SetParent(Find(menu.w_main_menu.transform, m), false);
			Obj(m == "main_music" ? "pause_cross_music" : "pause_cross_sound").transform.SetParent(Find(menu.w_pause.transform, m), false);
		}
		for (int i = 0; i < 2; i++) Obj("tab_" + i).AddComponent<TabItem>().id = i;
		Label("fuel_label", menu.w_garage.transform);
		// The panel is slid off only after every button in it is placed.
		panel.localPosition = new Vector3(-20f, 0f, -9f);
		Go("MyNetworkManager", null).AddComponent<MyNetworkManager>();
	}

	/// <summary>
	/// Throws if the name was not made yet.
	/// </summary>
	WindowGUI Win(string name) { return made[name].GetComponent<WindowGUI>(); }

	static Transform Find(Transform t, string name)
	{
		// Only direct children are searched; the first match wins, and null is returned when none
		// matches.
		foreach (Transform c in t) if (c.name == name) return c;
		return null;
	}

	// Levels, shop and donate items, achievements, help pages.
	void BuildLists()
	{
		Transform map = Obj("levels_container").transform;
		// 0 is the tutorial, 1-8 the table levels, 9-12 random, 13 survive, 14-21 extreme, 22
		// halloween.
		menu.levels = new Level[23];
		for (int i = 0; i < 23; i++)
		{
			GameObject l = Go("l" + i, map);
			Level lvl = l.AddComponent<Level>();
			// Every level point is named lvl_1; Title tells them apart as l3/lvl_1 and so on.
			GameObject point = Button("lvl_1", l.transform);
			// The table levels 1-8 have three tasks, a star each.
			if (i >= 1 && i <= 8)
			{
				lvl.stars = new Renderer[3];
				lvl.tasks = new[] { "l" + i + "t0", "l" + i + "t1", "l" + i + "t2" };
			}
			// point_ren is skipped, so Fill does not make a second renderer; it takes the button's
			// below.
			Fill(lvl, l.transform, "point_ren");
			lvl.point_ren = point.GetComponent<Renderer>();
			lvl.id = i;
			lvl.is_random_lvl = i >= 9 && i <= 12;
			lvl.is_survive = i == 13;
			lvl.is_extreme = i >= 14 && i <= 21;
			lvl.is_halloween = i == 22;
			lvl.is_low_gravity = i == 22;
			lvl.is_playable_with_ghost = i >= 1 && i <= 8;
			lvl.lvl_setting = i % 2 == 0 ? LvlSetting.LVL_WINTER : LvlSetting.LVL_FOREST;
			string scene = i == 0 ? "tutorial" : lvl.is_survive ? "survive" : lvl.is_halloween ? "halloween" : i == 8 || i == 21 ? "moon" : lvl.lvl_setting == LvlSetting.LVL_WINTER ? "winter" : "forest";
			// The offset 2 skips boot and garage: level 0 gives tutorial, 2; level 3 is odd, so
			// forest, 3; level 8 gives moon, 6; level 22 gives halloween, 7.
			lvl.scene_id = 2 + Array.IndexOf(race_scenes, scene);
			menu.levels[i] = lvl;
		}

		Transform upgrades = Obj("upgrades_panel").transform, decals = Obj("decals_panel").transform;
		var items = new List<ShopItem>();
		foreach (string name in "gun arm wh nit fuel d_0 d_1 d_2 d_3".Split(' '))
		{
			bool is_decal = name.StartsWith("d_");
			GameObject go = Go("item_" + name, is_decal ? decals : upgrades);
			ShopItem si = go.AddComponent<ShopItem>();
			si.buy_button = Button(name, go.transform);
			si.ren = si.buy_button.GetComponent<Renderer>();
			si.is_decal = is_decal;
			// "d_2"[2] - '0' gives 2.
			si.decal_id = is_decal ? name[2] - '0' : 0;
			string key = is_decal ? "DECAL" : name.ToUpperInvariant();
			// "nit" gives ITEM_NIT and ITEM_NIT_DESC; "d_1" gives ITEM_DECAL_1 and
			// ITEM_DECAL_DESC.
			si.translate_name_key = "ITEM_" + key + (is_decal ? "_" + si.decal_id : "");
			si.translate_desc_key = "ITEM_" + key + "_DESC";
			si.analytics_item_type = is_decal ? "Decal" : "Upgrade";
			si.is_need_respawn_car = true;
			// The item's index in the list, 0 to 8.
			si.view_cam = items.Count;
			si.prices = is_decal ? new[] { 300 } : new[] { 100, 250, 500, 1000, 2000 };
			// Fill runs before the renames below, since it makes price_label and progress_bar.
			Fill(si, go.transform);
			si.price_label.name = name + "_price";
			si.progress_bar.name = name + "_progress";
			items.Add(si);
		}
		menu.shop_items = items.ToArray();
		menu.decals_items = items.Where(x => x.is_decal).ToArray();

		Transform donate = Obj("w_donate").transform;
		// Packs 1 to 10; the first eight form the iOS list and the last two the Android extras.
		menu.donate_items = Enumerable.Range(1, 10).Select(n =>
		{
			DonateItem d = Button("d" + n, donate).AddComponent<DonateItem>();
			d.id = "donate_pack_" + n;
			Label("d" + n + "_title", d.transform, "DONATE_PACK_" + n);
			return d;
		}).ToArray();
		menu.donate_items_ios = menu.donate_items.Take(8).ToArray();
		menu.donate_items_android_additional = menu.donate_items.Skip(8).ToArray();

		Transform ach = Obj("w_achiements").transform;
		// Eight achievements: six COMMON, then one each of UPGRADE_ALL_CARS and DECAL_TUNING.
		AchivType[] types = { AchivType.COMMON, AchivType.COMMON, AchivType.COMMON, AchivType.COMMON, AchivType.COMMON, AchivType.COMMON, AchivType.UPGRADE_ALL_CARS, AchivType.DECAL_TUNING };
		menu.achievements = types.Select((t, i) =>
		{
			GameObject go = Go("ach_" + i, ach);
			go.AddComponent<MeshRenderer>();
			Achievement a = go.AddComponent<Achievement>();
			a.id = t;
			return a;
		}).ToArray();

		menu.help_items = Enumerable.Range(0, 5).Select(i =>
		{
			// Pages fall under w_help by the prefix "help_" and start hidden; their arrows sit
			// inactive under w_gameplay.
			GameObject page = Obj("help_page_" + i);
			page.SetActive(false);
			Label("help_text_" + i, page.transform, "TUTORIAL_" + (i + 1));
			HelpItem h = page.AddComponent<HelpItem>();
			h.go = page;
			h.arrow_go = Go("help_arrow_" + i, Obj("w_gameplay").transform, false);
			return h;
		}).ToArray();
	}
	#endregion

	#region the garage and the race scenes
	void BuildGarage()
	{
		GameObject cam = new GameObject("garage_camera");
		// The tag makes this the scene's main camera.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 1.5f, -6f);
		cam.AddComponent<Camera>();
		Fill(cam.AddComponent<CameraGarage>(), cam.transform);
		new GameObject("car_spot");
	}

	void BuildRace(string scene)
	{
		GameObject cam = new GameObject("race_camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 3f, -10f);
		cam.AddComponent<Camera>();
		GameObject finish = new GameObject("finish");
		// The moon scene's finish is a rocket at z 1726.6; every other scene has an ordinary
		// finish at 1500.
		finish.transform.position = new Vector3(0, 0, scene == "moon" ? 1726.6f : 1500f);
		finish.AddComponent<Finish>().type = scene == "moon" ? FinishType.space_rocket : FinishType.usual;
		// Ground and mountains are built from parts with a decor child on the ground; the skybox
		// moves at speed 1 and builds none.
		Part("ground", MoveType.ground, 0f, true, 280, 2, "trees");
		Part("mountains", MoveType.mountain, 0.5f, true, 400, 4, null);
		Part("skybox", MoveType.skybox, 1f, false, 0, 1, null);
		// The witch faces across the view: its own right (turned once more by Translate) points to -x.
		if (scene == "halloween") Go("moon_witch", cam.transform).AddComponent<MoonWitch>().transform.localRotation = Quaternion.Euler(0, 90, 0);
	}

	static MoveBackground Part(string name, MoveType type, float speed, bool is_constructor, int length, int max_parts, string decor)
	{
		GameObject go = new GameObject(name);
		MoveBackground mb = go.AddComponent<MoveBackground>();
		mb.type = type;
		mb.speed = speed;
		mb.is_constructor = is_constructor;
		mb.length = length;
		mb.max_parts = max_parts;
		// An empty array, not null, for code that walks floating objects.
		mb.floating_objects = new FloatingObject[0];
		if (decor != null) mb.additional_object = Go(decor, go.transform);
		return mb;
	}
	#endregion

	#region the player's actions
	// Runs one host command; returns an error line or null.
	public string Do(string command)
	{
		// Runs of spaces are dropped, so "  wait   2 " gives ["wait", "2"]; a blank command does
		// nothing.
		string[] p = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0) return null;
		switch (p[0])
		{
			// "key" with no name returns the error line with the name left empty.
			case "key": return p.Length > 1 ? Key(p[1]) : "no such key: ";
			// The invariant culture reads "0.5" the same in every locale; a missing or bad number
			// throws rather than returning a line.
			case "wait": Wait(float.Parse(p[1], CultureInfo.InvariantCulture)); return null;
			case "pause": Pause(); return null;
			case "resume": Resume(); return null;
			case "screen": Screen(int.Parse(p[1]), int.Parse(p[2])); return null;
			// Any other first word is a button name; further words are ignored.
			default: return Tap(p[0]);
		}
	}

	// Taps a button by name or parent/name: Began then Ended on its screen point, then frames.
	public string Tap(string name)
	{
		// A tap on the video icon's name calls the ad instance directly instead of sending a
		// touch.
		if (Adunion4Unity.Instance.video_icon != null && name == Adunion4Unity.Instance.video_icon)
		{
			Adunion4Unity.Instance.TapVideoIcon();
			Engine.RunSeconds(tap_seconds);
			return null;
		}
		// Only reachable buttons count, matched by title or by plain name, so "lvl_1" alone takes
		// the first reachable level point.
		Collider c = Tappable().Where(Reached).FirstOrDefault(x => Title(x) == name || x.name == name);
		if (c == null) return "no such button: " + name;
		Vector2 pos = cam_menu.WorldToScreenPoint(c.bounds.center);
		// Began and Ended each get their own frame, so the game sees a touch start and then end.
		Engine.SetTouch(pos, TouchPhase.Began);
		Engine.Step();
		Engine.SetTouch(pos, TouchPhase.Ended);
		Engine.Step();
		Engine.RunSeconds(tap_seconds);
		return null;
	}

	public string Key(KeyCode k)
	{
		Engine.PressKey(k);
		Engine.RunSeconds(tap_seconds);
		return null;
	}

	public string Key(string keycode)
	{
		// Parsing ignores case, so "escape" gives KeyCode.Escape.
		return Enum.TryParse(keycode, true, out KeyCode k) ? Key(k) : "no such key: " + keycode;
	}

	public void Wait(float seconds) { Engine.RunSeconds(seconds); }

	public void Pause()
	{
		// Pause comes before the loss of focus, and Resume undoes them in reverse order.
		Engine.SendApplicationPause(true);
		Engine.SendApplicationFocus(false);
		Engine.Step();
	}

	public void Resume()
	{
		Engine.SendApplicationFocus(true);
		Engine.SendApplicationPause(false);
		Engine.RunSeconds(tap_seconds);
	}

	public void Screen(int w, int h)
	{
		// false sets the new size in windowed mode.
		UnityEngine.Screen.SetResolution(w, h, false);
		Engine.RunSeconds(tap_seconds);
	}

	static IEnumerable<Collider> Tappable()
	{
		// Only active objects on layer 8 with an enabled collider are listed; blockers and
		// disabled buttons never are.
		return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.layer == 8).Select(g => g.GetComponent<Collider>()).Where(c => c != null && c.enabled);
	}

	// A level point is named l{i}/lvl_1 and a tab tab_{i}/rating_tab; other buttons by their own name.
	static string Title(Collider c)
	{
		return c.name == "lvl_1" || c.name == "rating_tab" ? c.transform.parent.name + "/" + c.name : c.name;
	}

	// Whether a tap on the button's centre reaches it (on the screen, and nothing nearer the camera covers it).
	bool Reached(Collider c)
	{
		Camera cam = cam_menu;
		if (cam == null) return false;
		// The button's bounds centre is the point that Tap touches.
		Vector3 sp = cam.WorldToScreenPoint(c.bounds.center);
		if (!OnScreen(sp)) return false;
		// The ray goes 40 units from the camera at z -20, past z 0; it must hit this collider
		// first, so a blocker or button in front hides it.
		return Physics.Raycast(cam.ScreenPointToRay(sp), out RaycastHit hit, 40f, Menu.I.raycastLayers) && hit.collider == c;
	}

	// The printed screen: the windows, the visible texts in hierarchy order, the buttons a tap reaches.
	public string Render()
	{
		var sb = new StringBuilder();
		// The first line names the current window and child window, with "-" for none.
		sb.Append("== window: ").Append(WindowGUI.current != null ? WindowGUI.current.name : "-")
			.Append(" child: ").Append(WindowGUI.current_child != null ? WindowGUI.current_child.name : "-").Append('\n');
		// Starting from the root objects, Texts walks each hierarchy in order.
		foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null)) Texts(root.transform, sb, cam_menu);
		var buttons = Tappable().Where(Reached).Select(Title).ToList();
		// The video icon is listed as a button, since Tap accepts its name.
		if (Adunion4Unity.Instance.video_icon != null) buttons.Add(Adunion4Unity.Instance.video_icon);
		sb.Append("buttons: ").Append(string.Join(" ", buttons));
		// "menu" when the menu music plays, else "race" when the race music plays, else "off".
		string music = SoundScript.MenuMusic != null && SoundScript.MenuMusic.isPlaying ? "menu" : SoundScript.RaceMusic != null && SoundScript.RaceMusic.isPlaying ? "race" : "off";
		sb.Append("\nmusic: ").Append(music).Append(", timeScale: ").Append(Time.timeScale).Append(", volume: ").Append(AudioListener.volume);
		return sb.ToString();
	}

	static bool OnScreen(Vector3 sp)
	{
		// The edges are included, and z is not checked.
		return sp.x >= 0 && sp.y >= 0 && sp.x <= UnityEngine.Screen.width && sp.y <= UnityEngine.Screen.height;
	}

	static void Texts(Transform t, StringBuilder sb, Camera cam)
	{
		// An inactive object returns before its children, so it hides its whole subtree.
		if (!t.gameObject.activeSelf) return;
		TextMesh tm = t.GetComponent<TextMesh>();
		Vector3 sp = cam != null ? cam.WorldToScreenPoint(t.position) : Vector3.zero;
		bool seen = OnScreen(sp);
		// An off-screen object's text is dropped, but its children are still visited.
		if (!seen) tm = null;
		Renderer r = t.GetComponent<Renderer>();
		if (seen && t.name.Contains("cross_")) sb.Append(t.name).Append(": shown\n");
		if (seen && t.name.StartsWith("stars_") && r != null && r.enabled) sb.Append(t.parent.name).Append('/').Append(t.name).Append(": shown\n");
		// r.material is an instance copy whose name ends in " (Instance)"; the suffix is cut so
		// the original name prints.
		if (seen && t.name.EndsWith("_lamp") && r != null) sb.Append(t.name).Append(": ").Append(r.material.name.Replace(" (Instance)", "")).Append('\n');
		if (seen && t.name == "tilt_icon" && r != null && r.material.mainTexture != null) sb.Append(t.name).Append(": ").Append(r.material.mainTexture.name).Append('\n');
		// Line breaks in the text are joined with " | ", keeping each entry on one line.
		if (tm != null && !string.IsNullOrEmpty(tm.text)) sb.Append(t.name).Append(": ").Append(tm.text.Replace("\r", "").Replace("\n", " | ")).Append('\n');
		foreach (Transform c in t) Texts(c, sb, cam);
	}
	#endregion
}
