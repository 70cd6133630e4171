using System;
using UnityEngine;

// A car of Main.cars. Prefs: c{i} owned, c{i}hp health (0..100), "last_car" the last chosen car,
// "last_car_bought" the last car bought.
[Serializable]
public class Car
{
	public const int max_hp = 100;

	public string name;
	public int price;
	public GameObject prefab;
	// The health before the last change (0: none yet); the garage animates a drop from it.
	public int last_hp;

	public static Car Current
	{
		get { return Main.I.cars[Main.current_car_id]; }
	}

	static int Id(int id)
	{
		return id < 0 ? Main.current_car_id : id;
	}

	// The first car and the tutorial car (the last one) need no purchase.
	public static bool CurrentAvailable(int id = -1)
	{
		id = Id(id);
		if (id == 0 || id == Main.I.cars.Length - 1) return true;
		return Main.GET_SecurePlayersPrefs("c" + id, 0) == 1;
	}

	public static void BuyCar()
	{
		Main.SET_SecurePlayersPrefs("c" + Main.current_car_id, 1);
	}

	public static int GetHP(int id = -1)
	{
		return Main.GET_SecurePlayersPrefs("c" + Id(id) + "hp", max_hp);
	}

	public static void SetHP(int hp, int id = -1)
	{
		id = Id(id);
		Main.I.cars[id].last_hp = GetHP(id);
		Main.SET_SecurePlayersPrefs("c" + id + "hp", Mathf.Clamp(hp, 0, max_hp));
	}

	public static int GetLastCarID()
	{
		return Main.GET_SecurePlayersPrefs("last_car", 0);
	}

	public static void SetLastCarID(int id)
	{
		Main.SET_SecurePlayersPrefs("last_car", id);
	}

	public static int GetLastCarBoughtID()
	{
		return Main.GET_SecurePlayersPrefs("last_car_bought", -1);
	}

	public static void SetLastCarBoughtID()
	{
		Main.SET_SecurePlayersPrefs("last_car_bought", Main.current_car_id);
	}
}
