/*
 * Drives the game by tapping named buttons and checks the garage and what follows it: choosing and
 * buying cars, upgrades and decals, the garage tutorial, fuel spent on starting a race, and the
 * pause, race-end and restart windows. Each test builds a profile from (key, value) preferences.
 * Garage then goes from the main menu through the map to the garage of level 1, and Race goes on
 * into the race, asserting the window at each stop. Taps returns the rendered screen as text,
 * which the tests search for "name: value" lines. Do returns a message such as "no such button: …"
 * when a tap cannot be made, and null when it can.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GarageTests
{
	// A profile with level 0 (and level 1) finished and the garage tutorial past, in the garage of level 1.
	static SceneBuilder Garage(params (string, int)[] prefs)
	{
		// Extra prefs follow the base ones, and "c0gun" at 1 starts car 0's gun at level 1, so the
		// first gun upgrade offered is level 2.
		var game = Play.WithProgress(new[] { ("l0", 100), ("l1", 100), ("c0gun", 1) }.Concat(prefs).ToArray());
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Assert.Equal("w_garage", Play.Window);
		return game;
	}

	static SceneBuilder Race(params (string, int)[] prefs)
	{
		var game = Garage(prefs);
		game.Taps("butt_go");
		Assert.Equal("w_gameplay", Play.Window);
		return game;
	}

	/// <summary>
	/// A race is recognised by a finish object in the scene while the garage flag is off.
	/// </summary>
	static bool InRace => !Menu.is_garage && Engine.SceneObjects().Any(g => g.name == "finish");
	static int Coins => Menu.GetCoins();

	[Fact]
	public void Cars()
	{
		var game = Garage(("co", 1500));
		string screen = game.Taps("car_next");
		Assert.Contains("car_label: Pickup", screen);
		Assert.Contains("car_create_price: 1000", screen);
		screen = game.Taps("car_buy");
		// 1500 − 1000 for the Pickup leaves 500.
		Assert.Equal(500, Coins);
		Assert.True(Car.CurrentAvailable(1));
		Assert.Contains("butt_go", screen);
		screen = game.Taps("car_next");
		Assert.Contains("car_label: Slogger", screen);
		// The third car is locked by progress rather than money, so no price line is rendered.
		Assert.Contains("car_locked_label: Finish level 2 to unlock this car", screen);
		Assert.DoesNotContain("car_create_price", screen);
		Assert.Contains("car_label: Veteran", game.Taps("car_prev", "car_prev"));
	}

	[Fact]
	public void UpgradesAndDecals()
	{
		var game = Garage(("co", 450));
		string screen = game.Taps("arm");
		Assert.Equal("w_item_buy", Play.Child);
		// While the buy window is open, the garage buttons behind it cannot be tapped.
		Assert.Equal("no such button: butt_go", game.Do("butt_go"));
		Assert.Contains("item_title: Armor 1 lvl", screen);
		Assert.Contains("item_price: 100", screen);
		screen = game.Taps("item_ok");
		Assert.Null(Play.Child);
		// 450 − 100 = 350, and the next armor level is offered at 250.
		Assert.Equal(350, Coins);
		Assert.Contains("arm_price: 250", screen);
		screen = game.Taps("butt_paint_or_upgrades");
		Assert.Contains("d_0_price: 300", screen);
		Assert.DoesNotContain("arm_price", screen);
		Assert.Contains("item_title: Flames", game.Taps("d_0"));
		screen = game.Taps("item_ok");
		// 350 − 300 for the Flames decal leaves 50, and buying it also enables the decal renderer.
		Assert.Equal(50, Coins);
		Assert.Contains("d_0_price: Bought", screen);
		Assert.True(CarController.I.decal_ren.enabled);
		game.Taps("d_1", "item_ok");
		// The second decal costs more than the 50 left, so the no-money window opens and nothing
		// is taken.
		Assert.Equal("w_garage_no_money", Play.Child);
		Assert.Equal(50, Coins);
		Assert.Contains("arm_price", game.Taps("no_money_cancel", "butt_paint_or_upgrades"));
	}

	[Fact]
	public void GarageTutorialWhenTheFirstUpgradeIsAffordable()
	{
		var game = Play.WithProgress(("l0", 100), ("co", 100));
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Assert.Equal("w_garage_tutorial", Play.Child);
		// While the tutorial is up only the gun button works, and the buy window it opens still
		// blocks the armor button.
		Assert.Equal("no such button: butt_back", game.Do("butt_back"));
		game.Taps("gun");
		Assert.Equal(("w_item_buy", "no such button: arm"), (Play.Child, game.Do("arm")));
		// With one coin fewer, the tutorial is not shown.
		game = Play.WithProgress(("l0", 100), ("co", 99));
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Assert.Null(Play.Child);
	}

	[Fact]
	public void GoToRace()
	{
		var game = Garage();
		Assert.Equal(5, Fuel.GetGlobalFuel());
		game.Taps("butt_go");
		Assert.Equal(4, Fuel.GetGlobalFuel());
		Assert.True(InRace);
		Assert.Equal("w_gameplay", Play.Window);
		Assert.NotNull(CarController.I);
		Assert.Equal(0, Main.current_car_id);
		Assert.Contains("music: race", game.Render());
	}

	[Fact]
	public void PauseInRace()
	{
		var game = Race();
		AudioListener.volume = 0.5f;
		// Pausing sets timeScale to 0 and silences the listener. Cancel restores the 0.5 volume
		// set before, and leaving for the garage also restores timeScale.
		game.Taps("key Escape");
		Assert.Equal("w_pause", Play.Window);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, AudioListener.volume);
		float t = Time.time;
		game.Wait(1);
		Assert.Equal(t, Time.time);
		game.Taps("pause_cancel");
		Assert.Equal("w_gameplay", Play.Window);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.5f, AudioListener.volume);
		game.Taps("key Escape", "pause_to_garage");
		Assert.True(Menu.is_garage);
		Assert.Equal("w_garage", Play.Window);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RaceEndWindows()
	{
		var game = Race(("co", 10));
		Menu.I.ShowSaveFuelWindow(50);
		Assert.Equal("w_save_fuel", Play.Window);
		Assert.Equal(0f, Time.timeScale);
		game.Taps("save_fuel_ok");
		Assert.Equal("w_gameplay", Play.Window);
		Assert.Equal(1f, Time.timeScale);

		CarController.is_gameover = true;
		Menu.I.w_revive.Show(false);
		game.Taps("rewarded_revive");
		Assert.Equal("w_gameplay", Play.Window);
		Assert.False(CarController.is_gameover);

		CarController.is_gameover = true;
		Menu.I.w_revive.Show(false);
		CarController.I.race_coins = 30;
		game.Taps("revive_cancel");
		// Declining revive ends the race: the 30 race coins join the 10 owned, giving 40.
		Assert.Equal("w_complete", Play.Window);
		Assert.Equal(40, Coins);
		// The rewarded button adds the race coins again, so 40 + 30 = 70. A second tap is accepted
		// but grants nothing.
		game.Taps("coins_rewarded_button");
		Assert.Equal(70, Coins);
		Assert.Null(game.Do("coins_rewarded_button"));
		Assert.Equal(70, Coins);
		game.Taps("complete_to_garage");
		Assert.True(Menu.is_garage);
		Assert.Equal("w_garage", Play.Window);
		Assert.Equal(70, Coins);
	}

	[Fact]
	public void CarPurchaseRules()
	{
		var game = Garage(("co", 999));
		game.Taps("car_next", "car_buy");
		Assert.Equal("w_garage_no_money", Play.Child);
		Assert.Equal(999, Coins);
		Assert.False(Car.CurrentAvailable(1));
		Assert.Equal(-1, Car.GetLastCarBoughtID());
		// no_money_ok grants 500 coins, so 999 + 500 = 1499, enough for the 1000 purchase that
		// follows.
		game.Taps("no_money_ok");
		Assert.Null(Play.Child);
		Assert.Equal(1499, Coins);
		game.Taps("car_buy");
		Assert.Equal(499, Coins);
		Assert.True(Car.CurrentAvailable(1));
		Assert.Equal(1, Car.GetLastCarBoughtID());

		game = Garage(("co", 1000));
		game.Taps("car_next", "car_buy");
		Assert.Equal(0, Coins);
		Assert.True(Car.CurrentAvailable(1));
		// The bought car stays selected after a restart.
		game = Play.Again();
		Assert.Equal(1, Main.current_car_id);
	}

	[Fact]
	public void TutorialCarWhileLevelZeroHasNoPoints()
	{
		// Without points on level 0, the race uses car 9, Trainer, whatever the last car was, and
		// spends no fuel.
		var game = Play.WithProgress(("c1", 1), ("last_car", 1));
		game.Taps("main_play", "l0/lvl_1", "map_go");
		Assert.True(InRace);
		Assert.Equal(9, Main.current_car_id);
		Assert.Equal("Trainer", Car.Current.name);
		Assert.Equal(5, Fuel.GetGlobalFuel());

		game = Garage();
		Assert.Equal(0, Main.current_car_id);
		game.Taps("butt_back", "l0/lvl_1", "map_go");
		Assert.True(InRace);
		Assert.Equal(9, Main.current_car_id);
	}

	[Fact]
	public void UpgradeLevelsPricesAndDecals()
	{
		var game = Garage(("co", 5000));
		// These are the gun prices for levels 2 to 5. After all four, 5000 − 3750 = 1250 coins
		// remain.
		int[] prices = { 250, 500, 1000, 2000 };
		int coins = 5000;
		for (int lvl = 1; lvl < 5; lvl++)
		{
			string screen = game.Taps("gun");
			Assert.Contains("item_title: Gun " + (lvl + 1) + " lvl", screen);
			Assert.Contains("item_price: " + prices[lvl - 1], screen);
			game.Taps("item_ok");
			coins -= prices[lvl - 1];
			Assert.Equal(coins, Coins);
			Assert.Equal(lvl + 1, Main.GET_SecurePlayersPrefs("c0gun"));
		}
		// At level 5 the gun shows Bought and the buy window hides its ok button. Levels are kept
		// per car, so car 1's gun is still 0.
		Assert.Contains("gun_price: Bought", game.Render());
		Assert.Contains("buy_window_title: Bought", game.Taps("gun"));
		Assert.False(Menu.I.buy_button_item_ok.gameObject.activeSelf);
		Assert.Equal(5, Main.GET_SecurePlayersPrefs("c0gun"));
		Assert.Equal(coins, Coins);
		Assert.Equal(0, Main.GET_SecurePlayersPrefs("c1gun"));

		game.Taps("item_cancel", "butt_paint_or_upgrades", "d_2", "item_ok");
		Assert.Equal(coins - 300, Coins);
		// Choosing the empty slot hides the decal. Tapping an owned decal equips it at once,
		// stores its index in c0sd and costs nothing, while an unowned one opens the buy window
		// and leaves c0sd as it was.
		game.Taps("d_empty");
		Assert.False(CarController.I.decal_ren.enabled);
		game.Taps("d_2");
		Assert.Null(Play.Child);
		Assert.True(CarController.I.decal_ren.enabled);
		Assert.Equal(2, Main.GET_SecurePlayersPrefs("c0sd", -1));
		Assert.Equal(coins - 300, Coins);
		game.Taps("d_3");
		Assert.Equal("w_item_buy", Play.Child);
		Assert.Equal(2, Main.GET_SecurePlayersPrefs("c0sd", -1));
	}

	[Fact]
	public void GoWithNoFuelWrongCarAndAfterBadCarGo()
	{
		var game = Garage(("gf", 0));
		game.Taps("butt_go");
		Assert.Equal("w_fuel_low", Play.Child);
		Assert.Equal("no such button: fuel", game.Do("fuel"));
		Assert.True(Menu.is_garage);
		Assert.Equal(0, Fuel.GetGlobalFuel());
		game.Taps("rewarded_fuel");
		Assert.Null(Play.Child);
		Assert.Equal(1, Fuel.GetGlobalFuel());

		game = Garage(("c1", 1));
		game.Taps("butt_back", "l2/lvl_1", "map_go");
		// Level 2 with car 0 brings the bad-car window recommending the Pickup, and fuel is spent
		// only if bad_car_go is chosen.
		game.Taps("butt_go");
		Assert.Equal("w_bad_car", Play.Child);
		Assert.Equal("Pickup", Menu.I.recommended_car_name_garage.text);
		Assert.Equal(5, Fuel.GetGlobalFuel());
		game.Taps("bad_car_cancel");
		Assert.Null(Play.Child);
		game.Taps("butt_go", "bad_car_go");
		Assert.True(InRace);
		Assert.Equal(0, Main.current_car_id);
		Assert.Equal(4, Fuel.GetGlobalFuel());
	}

	[Fact]
	public void RestartWithAndWithoutFuel()
	{
		var game = Race();
		int loads = 0;
		SceneManager.sceneLoaded += (s, m) => loads++;
		Menu.I.ShowSaveFuelWindow(80);
		// Restarting with fuel reloads the scene and spends one, taking fuel from 4 to 3.
		// Restarting without fuel reloads it again and leaves 3.
		game.Taps("restart_with_fuel");
		Assert.Equal(1, loads);
		Assert.True(InRace);
		Assert.Equal("w_gameplay", Play.Window);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(3, Fuel.GetGlobalFuel());
		Menu.I.ShowSaveFuelWindow(80);
		game.Taps("restart_without_fuel");
		Assert.Equal(2, loads);
		Assert.True(InRace);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(3, Fuel.GetGlobalFuel());
	}
}
