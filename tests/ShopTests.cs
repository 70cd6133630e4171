/*
 * Checks the donate shop, purchase callbacks, special packs and advertising: rewarded videos,
 * Chartboost interstitials and one-time promos. Garage starts a fresh game for a given store with
 * level 0 finished and goes to the garage of level 1. Interstitials are detected through
 * Chartboost.didDisplayInterstitial, whose handler records the listener volume at display time.
 * Each test removes that handler in a finally block, as the event and the list are static. Seconds
 * advances game time in whole seconds by setting frame_time to 1, then restores 0.02.
 */
using System.Collections.Generic;
using System.Linq;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ShopTests
{
	static SceneBuilder Garage(string store, params (string, int)[] prefs)
	{
		// Prepend puts l0 and is_notifications first, so the start does not stop on the
		// notifications prompt.
		var game = Play.Fresh(store, prefs.Prepend(("is_notifications", 1)).Prepend(("l0", 100)).ToArray());
		game.Taps("main_play", "l1/lvl_1", "map_go");
		Assert.Equal("w_garage", Play.Window);
		return game;
	}

	static int Pref(string key) => Main.GET_SecurePlayersPrefs(key, 0);
	/// <summary>
	/// Reads the last "buttons:" line of the rendered screen, which lists the tappable buttons
	/// separated by spaces.
	/// </summary>
	static bool Tappable(SceneBuilder game, string button) => game.Render().Split('\n').Last(l => l.StartsWith("buttons:")).Split(' ').Contains(button);
	static void RaceAndBack(SceneBuilder game) { game.Taps("butt_go", "key Escape", "pause_to_garage"); Assert.Equal("w_garage", Play.Window); }

	// The volume heard during each Chartboost interstitial.
	static List<float> chartboost_volumes = new List<float>();
	static void OnDisplay(CBLocation l) => chartboost_volumes.Add(AudioListener.volume);

	static void Seconds(SceneBuilder game, float s)
	{
		Engine.frame_time = 1f;
		try { game.Wait(s); } finally { Engine.frame_time = 0.02f; }
	}

	[Fact]
	public void DonateShop()
	{
		var game = Garage("GOOGLE_PLAY", ("d4", 1));
		game.Taps("donate_button");
		Assert.Equal("w_donate", Play.Window);
		Assert.False(Menu.I.donate_items[0].gameObject.activeSelf);
		Assert.False(Menu.I.donate_items[1].gameObject.activeSelf);
		// With d4 owned, the first two items are hidden and d3, d4 and d9 cannot be tapped.
		foreach (string d in new[] { "d3", "d4", "d9" }) Assert.False(Tappable(game, d));
		Assert.NotNull(game.Do("d4"));
		game.Taps("d5");
		// Tapping a pack alone grants nothing, and the window stays.
		Assert.Equal(0, Menu.GetCoins());
		Assert.Equal("w_donate", Play.Window);
		Assert.Contains("No purchases to restore", game.Taps("restore_purchase"));
		game.Taps("restore_purchases_cancel", "donate_coins_rewarded");
		Assert.Equal(500, Menu.GetCoins());
		game.Taps("donate_cancel");
		Assert.Equal("w_garage", Play.Window);
	}

	[Fact]
	public void PaidPacksKeptAfterRestart()
	{
		var game = Garage("GOOGLE_PLAY");
		game.Taps("donate_button", "d4");
		// Paid(8) reports the payment, and afterwards d3 can no longer be tapped.
		AdPayCallback.Instance.Paid(8);
		Assert.False(Tappable(game, "d3"));
		game = Play.Again();
		// After a restart the effects hold: coins doubler, unlimited fuel, no interstitials and
		// item 3 disabled.
		Assert.True(Menu.is_coins_doubler && Fuel.is_unlimit);
		Assert.False(Menu.is_adv_show_interstitial);
		Assert.False(Menu.I.donate_items[3].GetComponent<Collider>().enabled);
	}

	[Fact]
	public void PayCallBackKinds()
	{
		var game = Garage("GOOGLE_PLAY", ("gf", 2));
		// Kind 0 adds 1000 coins and keeps interstitials. Kind 12 raises max fuel by one, leaves
		// fuel at 6, starts first_donate_and_attempts at 0 and stops interstitials.
		Menu.I.PayCallBack(0);
		Assert.Equal(1000, Menu.GetCoins());
		Assert.True(Menu.is_adv_show_interstitial);
		Assert.False(PlayerPrefs.HasKey("first_donate_and_attempts"));
		Menu.I.PayCallBack(12);
		Assert.Equal(1, Fuel.I.GetAdditionalMaxFuel());
		Assert.Equal(6, Fuel.GetGlobalFuel());
		Assert.Equal(0, Pref("first_donate_and_attempts"));
		Assert.False(Menu.is_adv_show_interstitial);
		Menu.I.PayCallBack(9);
		// Kind 9 adds 5000, so 1000 + 5000 = 6000. It records d6, maxes car 0's upgrades, and
		// gives decals to cars 0 to 8 but not 9.
		Assert.Equal(6000, Menu.GetCoins());
		Assert.Equal(1, Pref("d6"));
		foreach (ShopItem si in Menu.I.shop_items)
		{
			if (!si.is_decal) Assert.Equal(si.MaxLvl(), si.CurrentLvl(0));
			else for (int car = 0; car < 10; car++) Assert.Equal(car < 9 ? 1 : 0, si.CurrentLvl(car));
		}
		Menu.I.PayCallBack(10);
		// Kind 10 adds 15000, so 6000 + 15000 = 21000, and maxes car 2's upgrades.
		Assert.Equal(21000, Menu.GetCoins());
		Assert.All(Menu.I.shop_items.Where(s => !s.is_decal), s => Assert.Equal(s.MaxLvl(), s.CurrentLvl(2)));
		// Kind 11 turns on the pumpkin magnet, 7 the coins doubler without unlimited fuel, and 8
		// unlimited fuel. Kind 6 records d2, d3, d4, d7 and d8.
		Menu.I.PayCallBack(11);
		Assert.True(Menu.is_magnet_pumpkins);
		Menu.I.PayCallBack(7);
		Assert.True(Menu.is_coins_doubler);
		Assert.False(Fuel.is_unlimit);
		Menu.I.PayCallBack(8);
		Assert.True(Fuel.is_unlimit);
		Menu.I.PayCallBack(6);
		foreach (string d in new[] { "d2", "d3", "d4", "d7", "d8" }) Assert.Equal(1, Pref(d));
	}

	[Fact]
	public void CheckDonateItemsHidesDisablesAndGrants()
	{
		Garage("GOOGLE_PLAY");
		// By default the first two donate items are hidden and every collider is on.
		Assert.Equal(new[] { false, false, true, true, true, true, true, true, true, true }, Menu.I.donate_items.Select(d => d.gameObject.activeSelf));
		Assert.True(Menu.I.donate_items.All(d => d.GetComponent<Collider>().enabled));
		Assert.True(Menu.is_adv_show_interstitial);
		Assert.False(Menu.is_coins_doubler || Fuel.is_unlimit);

		Garage("GOOGLE_PLAY", ("d3", 1), ("d1", 1));
		// d1 and d3 disable items 1 and 2, turn the coins doubler on and turn interstitials off.
		Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, 10).Where(i => !Menu.I.donate_items[i].GetComponent<Collider>().enabled));
		Assert.True(Menu.is_coins_doubler);
		Assert.False(Menu.is_adv_show_interstitial || Fuel.is_unlimit);

		var game = Garage("GOOGLE_PLAY", ("d4", 1));
		// d4 disables items 1, 2, 3 and 8, gives unlimited fuel and the doubler, and hides the
		// fuel label.
		Assert.Equal(new[] { 1, 2, 3, 8 }, Enumerable.Range(0, 10).Where(i => !Menu.I.donate_items[i].GetComponent<Collider>().enabled));
		Assert.True(Fuel.is_unlimit && Menu.is_coins_doubler);
		Assert.DoesNotContain("fuel_label", game.Render());

		Garage("GOOGLE_PLAY", ("d7", 1));
		// d7 turns interstitials off without the doubler. AMAZON with no purchase keeps them on.
		Assert.False(Menu.is_adv_show_interstitial || Menu.is_coins_doubler);
		Garage("AMAZON");
		Assert.True(Menu.is_adv_show_interstitial);
	}

	[Fact]
	public void RewardedVideos()
	{
		var game = Garage("GOOGLE_PLAY", ("l1", 100), ("gf", 0), ("c1", 1), ("last_car", 1), ("last_car_bought", 1), ("rewarded_item_id", 2));
		Adunion4Unity.icon_car_id = 2;
		game.Taps("butt_go");
		Assert.Equal("w_fuel_low", Play.Child);
		game.Taps("rewarded_fuel");
		Assert.Equal(1, Fuel.GetGlobalFuel());
		Assert.Null(Play.Child);
		// With rewarded_item_id 2, the wh upgrade (item 2) comes through the rewarded button. It
		// reaches level 1 on car 1 with no coins spent.
		game.Taps("wh", "item_ok_rewarded");
		Assert.Equal(1, Menu.I.shop_items[2].CurrentLvl(1));
		Assert.Equal(0, Menu.GetCoins());
		game.Taps("car_next");
		Assert.False(Tappable(game, "car_buy"));
		// With icon_car_id 2, the video icon makes car 2 buyable, where it was not before.
		game.Taps("video_icon");
		Assert.True(Tappable(game, "car_buy"));
		game.Taps("500coins_icon");
		Assert.Equal(500, Menu.GetCoins());
	}

	[Fact]
	public void EachRewardTypeGrantsOnce()
	{
		var game = Garage("GOOGLE_PLAY", ("gf", 3), ("c1", 1), ("last_car", 1), ("last_car_bought", 1), ("rewarded_item_id", 3));
		var adv = Menu.I.adv_contoller;
		game.Taps("nit");
		adv.ShowRewardedVideo(MyAdvertising.RewardType.Upgrade);
		game.Wait(1);
		Assert.Equal(1, Menu.I.shop_items[3].CurrentLvl(1));
		adv.ShowRewardedVideo(MyAdvertising.RewardType.Fuel);
		// Of two requests made before one wait, only the second is granted: fuel stays 3 and
		// DonateCoins gives 500. A lone fuel request then adds one.
		adv.ShowRewardedVideo(MyAdvertising.RewardType.DonateCoins);
		game.Wait(1);
		Assert.Equal(3, Fuel.GetGlobalFuel());
		Assert.Equal(500, Menu.GetCoins());
		adv.ShowRewardedVideo(MyAdvertising.RewardType.Fuel);
		game.Wait(1);
		Assert.Equal(4, Fuel.GetGlobalFuel());
		Menu.coins_rewarded = 70;
		Menu.is_already_use_rewarded = false;
		adv.ShowRewardedVideo(MyAdvertising.RewardType.Coins);
		game.Wait(1);
		// Coins grants coins_rewarded once, so 500 + 70 = 570. The repeat and None add nothing.
		adv.ShowRewardedVideo(MyAdvertising.RewardType.Coins);
		game.Wait(1);
		Assert.Equal(570, Menu.GetCoins());
		adv.ShowRewardedVideo(MyAdvertising.RewardType.None);
		game.Wait(1);
		Assert.Equal(570, Menu.GetCoins());
	}

	[Fact]
	public void AdsOnGarageReturnAndPromoOnce()
	{
		var game = Garage("AMAZON");
		chartboost_volumes.Clear();
		Chartboost.didDisplayInterstitial += OnDisplay;
		try
		{
			RaceAndBack(game);
			// No interstitial shows on the first return. After 180 more seconds one shows, heard
			// at volume 0, and the 0.7 volume comes back afterwards.
			Assert.Empty(chartboost_volumes);
			Seconds(game, 180);
			AudioListener.volume = 0.7f;
			RaceAndBack(game);
			Assert.Equal(new[] { 0f }, chartboost_volumes);
			Assert.Equal(0.7f, AudioListener.volume);
		}
		finally { Chartboost.didDisplayInterstitial -= OnDisplay; }
		Assert.True(Menu.I.adv_contoller.ShowPromo(1));
		Assert.False(Menu.I.adv_contoller.ShowPromo(1));
	}

	[Fact]
	public void InterstitialIntervalAndPartnerOrder()
	{
		var game = Garage("GOOGLE_PLAY");
		var adv = Menu.I.adv_contoller;
		chartboost_volumes.Clear();
		var order = "";
		Chartboost.didDisplayInterstitial += OnDisplay;
		try
		{
			Seconds(game, 170);
			adv.ShowAdv();
			Assert.True(Time.time < 180 && chartboost_volumes.Count == 0);
			Seconds(game, 12);
			for (int i = 0; i < 8; i++)
			{
				int before = chartboost_volumes.Count;
				adv.ShowAdv();
				adv.ShowAdv();
				// C marks a round with a Chartboost display. With 361 seconds between rounds it
				// comes every fourth round, starting at the first or the fourth.
				order += chartboost_volumes.Count > before ? "C" : "U";
				Seconds(game, 361);
			}
		}
		finally { Chartboost.didDisplayInterstitial -= OnDisplay; }
		Assert.Contains(order, new[] { "CUUUCUUU", "UUUCUUUC" });
		Assert.All(chartboost_volumes, v => Assert.Equal(0f, v));
		Assert.Equal(1f, AudioListener.volume);

		game = Garage("AMAZON");
		Advertisement.Initialize("test", false);
		Chartboost.didDisplayInterstitial += OnDisplay;
		chartboost_volumes.Clear();
		try
		{
			for (int i = 0; i < 3; i++) { Seconds(game, 361); Menu.I.adv_contoller.ShowAdv(); }
		}
		finally { Chartboost.didDisplayInterstitial -= OnDisplay; }
		// On AMAZON every spaced-out call shows Chartboost, even with Advertisement initialized.
		Assert.Equal(3, chartboost_volumes.Count);
	}

	[Fact]
	public void PromoOncePerInstallAndGarageReturnCounter()
	{
		var game = Garage("GOOGLE_PLAY", ("gf", 1));
		RaceAndBack(game);
		Assert.Equal(1, Pref("promoPack1"));
		// The promo seen on the garage return is recorded in promoPack1. ShowPromo(3, true)
		// succeeds twice, but after a restart ShowPromo fails for both packs.
		Assert.True(Menu.I.adv_contoller.ShowPromo(3, true));
		Assert.True(Menu.I.adv_contoller.ShowPromo(3, true));
		game = Play.Again();
		Assert.False(Menu.I.adv_contoller.ShowPromo(3));
		Assert.False(Menu.I.adv_contoller.ShowPromo(1));

		game = Garage("GOOGLE_PLAY", ("d2", 1), ("first_donate_and_attempts", 0));
		var counts = new List<int>();
		for (int i = 0; i < 4; i++) { RaceAndBack(game); counts.Add(Pref("first_donate_and_attempts")); }
		// With d2 owned, each return adds one to first_donate_and_attempts until 3, and promoPack2
		// ends as 1. Once promoPack2 is set, the counter no longer moves.
		Assert.Equal(new[] { 1, 2, 3, 3 }, counts);
		Assert.Equal(1, Pref("promoPack2"));

		game = Garage("GOOGLE_PLAY", ("d2", 1), ("first_donate_and_attempts", 2), ("promoPack2", 1));
		RaceAndBack(game);
		Assert.Equal(2, Pref("first_donate_and_attempts"));
	}

	[Fact]
	public void SpecialPacks()
	{
		var game = Garage("GOOGLE_PLAY", ("l1att", 3));
		Assert.True(Menu.is_starter_pack);
		game.Taps("starter_pack_button");
		Assert.Equal("w_starter_pack", Play.Window);
		game.Taps("starter_pack_close", "halloween_pack_button");
		Assert.Equal("w_halloween_pack", Play.Window);
		game.Taps("halloween_pack_close");
		Assert.Equal("w_garage", Play.Window);
	}

	[Fact]
	public void SpecialPackRules()
	{
		Garage("GOOGLE_PLAY", ("l1att", 2), ("l3att", 1));
		// Two attempts on level 1 or one on level 3 are not enough. Owning d6 blocks the starter
		// pack, and so does AMAZON with l1 points.
		Assert.False(Menu.is_starter_pack || Menu.is_special_pack_2);
		Garage("GOOGLE_PLAY", ("l1att", 3), ("d6", 1));
		Assert.False(Menu.is_starter_pack);
		Garage("AMAZON", ("l1att", 4), ("l1", 10));
		Assert.False(Menu.is_starter_pack);
		var game = Garage("GOOGLE_PLAY", ("l3att", 2));
		// Two attempts on level 3 offer special pack 2, which PayCallBack(10) closes and clears.
		Assert.True(Menu.is_special_pack_2 && !Menu.is_starter_pack);
		game.Taps("starter_pack_button");
		Assert.Equal("w_special_pack_2", Play.Window);
		Menu.I.PayCallBack(10);
		Assert.Equal("w_garage", Play.Window);
		Assert.False(Menu.is_special_pack_2);
	}
}
