using UnityEngine;

// The car (on each car prefab). Driving is not in this code; this holds the race state the menu
// reads, the decal, hints, and the race-end steps the menu calls.
public class CarController : MonoBehaviour
{
	public static CarController I;
	public static bool is_gameover = false;
	public static bool is_multiplayer = false;
	public static bool is_play_with_ghost = false;
	public static bool is_started = false;
	public static float min_dist = 5f;
	public static float max_dist = 10.5f;
	public static float camera_z_pos = 0f;

	public AudioSource myaudio;
	public Renderer decal_ren;
	public Texture[] decal_textures;
	public int race_coins; // coins picked up in this race

	bool is_ghost;

	void Awake()
	{
		if (myaudio == null) myaudio = GetComponent<AudioSource>();
		if (myaudio == null) myaudio = gameObject.AddComponent<AudioSource>();

		// The ghost is a copy of the live car made right after it in a ghost race.
		is_ghost = I != null && !Menu.is_garage && is_play_with_ghost;
		if (is_ghost) return;
		I = this;
		is_gameover = false;
		is_started = false;
		if (!Menu.is_garage) MoveBackground.SetTargetTransform(transform);
	}

	void Start()
	{
		ApplyDecal(Main.GET_SecurePlayersPrefs("c" + Main.current_car_id + "sd", -1));
		if (is_ghost || Menu.is_garage) return;
		is_started = true;
		if (Main.isSound) myaudio.Play();
		SoundScript.PlayMusic(SoundScript.RaceMusic, false);
	}

	public void ClearHints()
	{
		if (Menu.I == null || Menu.I.hints_instance == null) return;
		foreach (objDestructorHints hint in Menu.I.hints_instance)
		{
			if (hint != null) hint.gameObject.SetActive(false);
		}
	}

	public void ShowHint(string text)
	{
		if (Menu.I == null || Menu.I.hints_instance == null || Menu.I.hints_instance.Length == 0) return;
		objDestructorHints free = Menu.I.hints_instance[0];
		foreach (objDestructorHints hint in Menu.I.hints_instance)
		{
			if (hint != null && !hint.gameObject.activeSelf)
			{
				free = hint;
				break;
			}
		}
		if (free != null) free.Show(text);
	}

	// Puts decal id on the car (is_empty: no decal) and keeps the choice as c{car}sd.
	public void SetDecal(int id, bool is_empty = false)
	{
		if (is_empty) id = -1;
		Main.SET_SecurePlayersPrefs("c" + Main.current_car_id + "sd", id);
		ApplyDecal(id);
	}

	void ApplyDecal(int id)
	{
		if (decal_ren == null) return;
		decal_ren.enabled = id >= 0;
		if (id >= 0 && decal_textures != null && id < decal_textures.Length) decal_ren.material.mainTexture = decal_textures[id];
	}

	// Starts the level again; with_fuel spends one unit of the global fuel.
	public void Restart(bool with_fuel)
	{
		if (with_fuel && Fuel.I != null && !Fuel.is_unlimit) Fuel.I.DecreaseGlobalFuel();
		Menu.I.ResumePause(false);
		is_gameover = false;
		Menu.I.w_loader.Show(false);
		Main.LoadLevel(Main.current_level.scene_id);
	}

	public void ReviveCar()
	{
		is_gameover = false;
		Menu.I.ResumePause(false);
		Menu.I.w_gameplay.Show(false);
	}

	public void ReviveResetTimer()
	{
		Menu.I.ReviveSetTime();
	}

	// Ends the race: game over, the coins of the race (doubled with the doubler) and the results window.
	public void FinishVoid()
	{
		is_started = false;
		Menu.I.ResumePause(false);
		is_gameover = true;
		ClearHints();
		myaudio.Stop();
		if (SoundScript.RaceMusic != null) SoundScript.RaceMusic.Stop();

		Menu menu = Menu.I;
		int coins = race_coins * (Menu.is_coins_doubler ? 2 : 1);
		if (coins > 0) menu.AddCoins(coins, "Race", Main.current_level != null ? "level" + Main.current_level.id : null);
		Menu.coins_rewarded = race_coins;
		Menu.is_already_use_rewarded = false;
		menu.complete_coins_label.text = coins.ToString();
		menu.complete_coins_doubler_icon.SetActive(Menu.is_coins_doubler);
		menu.CoinsRewardSetLabel();
		if (Main.current_level != null) Level.last_finished = Main.current_level.id;
		menu.UpdateAchievements();

		menu.complete_main_block.SetActive(true);
		menu.complete_screenshot_block.SetActive(false);
		menu.w_complete.Show(false);
	}
}
