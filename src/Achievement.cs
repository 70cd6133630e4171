using System;
using UnityEngine;

// Achievement i (its place in Menu.achievements): pref a{i} done, a{i}c its count.
public class Achievement : MonoBehaviour
{
	public AchivType id;
	public bool status;
	public int count;

	public static int total_completed = 0;

	// The zombie-kill count.
	public static int GetCount()
	{
		return Main.GET_SecurePlayersPrefs("a1c", 0);
	}

	public void UpdateAchievement()
	{
		string tag = "a" + Array.IndexOf(Menu.I.achievements, this);
		if (id == AchivType.UPGRADE_ALL_CARS || id == AchivType.DECAL_TUNING)
		{
			// Worked out from the shop levels of every car but the last (the tutorial car).
			int cars = Main.I.cars.Length - 1;
			int done = 0;
			for (int car = 0; car < cars; car++)
			{
				bool full = true;
				foreach (ShopItem item in Menu.I.shop_items)
				{
					if (id == AchivType.DECAL_TUNING && item.is_decal && item.CurrentLvl(car) >= item.MaxLvl()) done++;
					if (!item.is_decal && item.CurrentLvl(car) < item.MaxLvl()) full = false;
				}
				if (id == AchivType.UPGRADE_ALL_CARS && full) done++;
			}
			if (done > 0) Main.SET_SecurePlayersPrefs(tag + "c", done);
			if (done > 0 && (id == AchivType.DECAL_TUNING || done >= cars)) Main.SET_SecurePlayersPrefs(tag, 1);
		}
		status = Main.GET_SecurePlayersPrefs(tag, 0) == 1;
		count = Main.GET_SecurePlayersPrefs(tag + "c", 0);

		Renderer r = GetComponent<Renderer>();
		Material m = status ? Menu.I.ach_material_active : Menu.I.ach_material_inactive;
		if (r != null && m != null) r.material = m;
	}
}
