using UnityEngine;

// An upgrade (gun, arm, wh, nit, fuel) or a decal (d_0..d_3) of the current car. The level is kept
// per car in the pref c{car}{buy_button.name}; a decal has one level: owned or not.
public class ShopItem : MonoBehaviour
{
	public GameObject buy_button;
	public Renderer ren;
	public bool is_decal;
	public int decal_id;
	public string translate_name_key;
	public string translate_desc_key;
	public string analytics_item_type;
	public bool is_need_color_animation;
	public bool is_need_respawn_car;
	public int view_cam;

	// prices[lvl] is the price of the step from lvl to lvl + 1, so the length is the max level.
	public int[] prices = new int[] { 100 };
	public Transform progress_bar;
	public TextMesh price_label;

	float progress_scale_x = -1;
	float start_z;
	bool is_start_z;

	string Key(int car)
	{
		return "c" + (car < 0 ? Main.current_car_id : car) + buy_button.name;
	}

	public int CurrentLvl(int car = -1)
	{
		return Mathf.Clamp(Main.GET_SecurePlayersPrefs(Key(car), 0), 0, MaxLvl());
	}

	public int MaxLvl()
	{
		return prices.Length;
	}

	public int PriceFinal(int lvl)
	{
		return prices[Mathf.Clamp(lvl, 0, prices.Length - 1)];
	}

	public void Buy(int lvl, int car = -1)
	{
		Main.SET_SecurePlayersPrefs(Key(car), Mathf.Clamp(lvl, 0, MaxLvl()));
	}

	// The garage tutorial brings the items it offers in front of the block background.
	public void SetActiveByPosition(bool is_active)
	{
		if (!is_start_z)
		{
			start_z = transform.localPosition.z;
			is_start_z = true;
		}
		Vector3 p = transform.localPosition;
		p.z = is_active ? start_z - 2f : start_z;
		transform.localPosition = p;
	}

	public void UpdateProgressBarAndPrice(int lvl)
	{
		SetActiveByPosition(false);
		int max = MaxLvl();
		if (progress_bar != null)
		{
			if (progress_scale_x < 0) progress_scale_x = progress_bar.localScale.x;
			Vector3 s = progress_bar.localScale;
			s.x = progress_scale_x * lvl / max;
			progress_bar.localScale = s;
		}
		bool can_buy = lvl < max && Menu.GetCoins() >= PriceFinal(lvl) && Car.CurrentAvailable();
		if (price_label != null)
		{
			price_label.text = lvl < max ? PriceFinal(lvl).ToString() : Translate.I.DoTranslate("BOUGHT");
		}
		is_need_color_animation = can_buy;
		if (!can_buy && ren != null) ren.material.color = Color.white;
	}
}
