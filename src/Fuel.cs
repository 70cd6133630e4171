using System;
using UnityEngine;

// The global fuel "gf" (on _MainData): one unit is spent per race; the tank holds base_max_fuel
// plus the bought extra "amf". While it is below the max, one unit comes back every
// refill_interval seconds of clock time, also while the game is closed: the start of the running
// refill period is kept in the pref "fuel_time" (UTC ticks). An empty tank schedules the "fuel"
// notification for the time it will be full again.
public class Fuel : MonoBehaviour
{
	public static Fuel I;
	public static bool is_unlimit = false;

	public const int base_max_fuel = 5;
	public const int refill_interval = 600;
	public const int notification_id = 3;
	const string time_key = "fuel_time";

	// Shows "fuel/max" and the time to the next unit; the scene that holds the fuel gauge fills it.
	public TextMesh fuel_label;

	int gf;

	void Awake()
	{
		I = this;
		FuelUpdate();
	}

	void Update()
	{
		if (is_unlimit) return;
		CheckFuelForRefresh();
		UpdateFuelValueGUI();
	}

	public int MaxFuel()
	{
		return base_max_fuel + GetAdditionalMaxFuel();
	}

	public static int GetGlobalFuel()
	{
		if (I != null) return I.gf;
		return Main.GET_SecurePlayersPrefs("gf", base_max_fuel);
	}

	public void SetGlobalFuel(int value)
	{
		int max = MaxFuel();
		value = Mathf.Clamp(value, 0, max);
		if (gf >= max && value < max) SetRefillStart(DateTime.UtcNow.Ticks);
		gf = value;
		Main.SET_SecurePlayersPrefs("gf", gf);

		if (gf == 0 && !is_unlimit && MyNotifications.is_active == 1)
		{
			DateTime full_time = new DateTime(RefillStart() + max * refill_interval * TimeSpan.TicksPerSecond, DateTimeKind.Utc).ToLocalTime();
			MyNotifications.PushLocalDelete("fuel", notification_id, true);
			MyNotifications.PushLocalStart(full_time, Translate.I != null ? Translate.I.DoTranslate("NOTIF_FUEL") : "NOTIF_FUEL", "fuel", notification_id);
		}
		else if (gf >= max)
		{
			MyNotifications.PushLocalDelete("fuel", notification_id);
		}
		UpdateFuelValueGUI();
	}

	public void DecreaseGlobalFuel()
	{
		if (is_unlimit) return;
		CheckFuelForRefresh();
		SetGlobalFuel(gf - 1);
	}

	public void IncreaseFuel(int value = 1)
	{
		SetGlobalFuel(gf + value);
	}

	public int GetAdditionalMaxFuel()
	{
		return Main.GET_SecurePlayersPrefs("amf", 0);
	}

	public void IncreaseAdditionalMaxFuel(int value)
	{
		Main.SET_SecurePlayersPrefs("amf", GetAdditionalMaxFuel() + value);
		UpdateFuelValueGUI();
	}

	// Adds the units earned since the running refill period started (time away included).
	public void CheckFuelForRefresh()
	{
		if (is_unlimit) return;
		int max = MaxFuel();
		if (gf >= max) return;
		long now = DateTime.UtcNow.Ticks;
		long start = RefillStart();
		if (start <= 0 || start > now)
		{
			SetRefillStart(now);
			return;
		}
		long interval = refill_interval * TimeSpan.TicksPerSecond;
		long units = (now - start) / interval;
		if (units <= 0) return;
		SetRefillStart(start + units * interval);
		SetGlobalFuel((int)Math.Min(max, gf + units));
	}

	// A full tank, after a profile reset.
	public void FuelInit()
	{
		Main.DELETE_KeyPlayerPrefs(time_key);
		gf = MaxFuel();
		Main.SET_SecurePlayersPrefs("gf", gf);
		MyNotifications.PushLocalDelete("fuel", notification_id, true);
		UpdateFuelValueGUI();
	}

	// Reads the fuel again from the prefs (after a sync replaced them); a missing value is a full tank.
	public void FuelUpdate()
	{
		gf = Mathf.Clamp(Main.GET_SecurePlayersPrefs("gf", MaxFuel()), 0, MaxFuel());
		CheckFuelForRefresh();
		UpdateFuelValueGUI();
	}

	// Unlimited fuel (bought): no label, no refill timer.
	public void FuelDisable()
	{
		is_unlimit = true;
		if (fuel_label != null) fuel_label.gameObject.SetActive(false);
		enabled = false;
	}

	public void UpdateFuelValueGUI()
	{
		if (fuel_label == null) return;
		if (is_unlimit)
		{
			fuel_label.gameObject.SetActive(false);
			return;
		}
		int max = MaxFuel();
		string text = gf + "/" + max;
		if (gf < max && RefillStart() > 0)
		{
			TimeSpan left = TimeSpan.FromTicks(Math.Max(0, RefillStart() + refill_interval * TimeSpan.TicksPerSecond - DateTime.UtcNow.Ticks));
			text += string.Format(" {0:00}:{1:00}", (int)left.TotalMinutes, left.Seconds);
		}
		if (fuel_label.text != text) fuel_label.text = text;
	}

	static long RefillStart()
	{
		long ticks;
		return long.TryParse(PlayerPrefs.GetString(time_key, ""), out ticks) ? ticks : 0;
	}

	static void SetRefillStart(long ticks)
	{
		Main.SET_NormalPlayersPrefsString(time_key, ticks.ToString());
	}
}
