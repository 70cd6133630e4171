/*
 * Coordinates interstitial and rewarded ads across Chartboost, Unity Ads and a rewarded-video SDK.
 * Init schedules the first interstitial and starts the networks. ShowAdv shows an interstitial
 * once the interval has passed, rotating partners and falling back to the other one when nothing
 * is ready. Update runs caching on a timer and polls reward availability to refresh menu buttons.
 * ShowRewardedVideo stores the reward type, so OnRewardedVideoFinish, reached from the SDK
 * callback, Chartboost completion or a finished Unity Ads result, can grant it through Menu.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using ChartboostSDK;

public class MyAdvertising : MonoBehaviour {
  bool is_init;
  public enum AdvPartner { UnityADS, Charstboost };
  public enum RewardType { None, Coins, Fuel, Revive, Upgrade, DonateCoins };
  /// <summary>
  /// Minutes between interstitials; the times below multiply it by 60, so 6 gives 360 seconds.
  /// </summary>
  float adv_interval = 6f;
  float adv_next_show_time;
  /// <summary>
  /// Time before which CacheAdv is not repeated; 0 means no cache has run yet.
  /// </summary>
  float adv_next_time_check_CACHE;
  bool is_loaded_rewarded_on_start;
  bool is_set_volume;

  static public float AdmobPercentHeight = 100f;
  BannerView AdmobBannerView;
  static public bool AdmobIsAdvLoaded;
  AdSize[] ad_sizes = new AdSize[3] { AdSize.Leaderboard, AdSize.IABBanner, AdSize.Banner };
  bool is_already_hide;

  string adUnitId = "YOUR_ADMOB_AD_UNIT_ID";
  bool enableTestMode = false;
  public static string unity_default_zone = "video";
  public static string unity_reward_zone = "rewardedVideo";
  string iosGameId = "YOUR_UNITY_ADS_IOS_GAME_ID";
  string androidGameId = "YOUR_UNITY_ADS_ANDROID_GAME_ID";

  float period_check = 1f;
  float nextActionTime;
  bool is_rewarded_loaded;

  AdvPartner adv_partner;
  int unity_ads_counter;

  RewardType reward_type;

  public void Init() {
    if(is_init) return;

    // The first interstitial may come after half the interval: 60 * 6 / 2 = 180 seconds after
    // Init.
    adv_next_show_time = Time.time + 60 * adv_interval / 2;
    if(Menu.is_adv_show_interstitial) {
      AdMobInit();
    }
    // The integer Range(0, 2) yields 0 or 1, which picks one of the two partners at random.
    adv_partner = (AdvPartner)UnityEngine.Random.Range(0, 2);
    if(Menu.is_adv_show_interstitial) {
      ChartboostInit();
      UnityAdsInit();
    }

    Main.DebugLog("MyAdvertising Init(), Adv: " + adv_partner);

    is_init = true;
  }

  void CacheAdv(bool cache_interstitial) {
    Main.DebugLog("Cache Adv: " + adv_next_time_check_CACHE);

    adv_next_time_check_CACHE = Time.time + 60;
    // Only these store platforms use Chartboost; on any other platform caching does nothing.
    if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON) {
      if(Chartboost.isInitialized()) {
        // Interstitials are cached only when asked. The call made after a reward therefore
        // refreshes only the rewarded video.
        if(cache_interstitial && Menu.is_adv_show_interstitial && !Chartboost.hasInterstitial(CBLocation.Default)) {
          Chartboost.cacheInterstitial(CBLocation.Default);
        }
        if(!Chartboost.hasRewardedVideo(CBLocation.Default)) {
          Chartboost.cacheRewardedVideo(CBLocation.Default);
        }
      }
    }
  }

  void UpdateTimer() {
    adv_next_show_time = Time.time + 60 * adv_interval;
  }
  
  public void ShowAdv() {
    Debug.Log("+++ ShowAdv");

		// The timer resets and the partner switches before anything is shown, so a failed attempt
		// still rotates the partner. The fallback branches then move the next try to 60 seconds
		// from now.
		if (Menu.is_adv_show_interstitial && is_init && Menu.I != null && Time.time > adv_next_show_time && Car.CurrentAvailable(0)) {
			UpdateTimer();
			SwitchAdvPartner();

      Main.DebugLog("SHOW ADV!!!! " + adv_partner + "Next show: " + adv_next_show_time + " (" + (adv_next_show_time - Time.time) + ")");
		  
			if(adv_partner == AdvPartner.UnityADS) {
				if(Advertisement.isInitialized && Advertisement.IsReady(unity_default_zone)) {
          Advertisement.Show(unity_default_zone);
					Main.DebugLog("ADV: SHOW UnityADS!");
				} else {
					if(Chartboost.isInitialized() && Chartboost.hasInterstitial(CBLocation.Default)) {
						Chartboost.showInterstitial(CBLocation.Default);
						Main.DebugLog("ADV: NO Fyber, BUT show Charstboost!!!");
					} else {
						Main.DebugLog("NO Two adv. Try to show after 60 seconds.");
						adv_next_show_time = Time.time + 60f;
					}
				}
			} else if(adv_partner == AdvPartner.Charstboost) {
				if(Chartboost.isInitialized() && Chartboost.hasInterstitial(CBLocation.Default)) {
					Chartboost.showInterstitial(CBLocation.Default);
					Main.DebugLog("ADV: SHOW Charstboost!");
				} else {
          if(Advertisement.isInitialized && Advertisement.IsReady(unity_default_zone)) {
            Advertisement.Show(unity_default_zone);
						Main.DebugLog("ADV: NO Charstboost, BUT show UnityADS!!!");
					} else {
						Main.DebugLog("NO Two adv. Try to show after 60 seconds.");
						adv_next_show_time = Time.time + 60f;
					}
				}
			}
		}
  }

  public bool IsRewardAvailable() {
    return true;
  }

  void OnRewardedVideoLoaded() {
    // Refreshes the donate button, passing whether the donate window is the current one. It also
    // refreshes the shop list when the garage is open with no child window.
    Menu.I.DonateCoinsRewardCheckButton(Menu.I.w_donate == WindowGUI.current);

    if(WindowGUI.current == Menu.I.w_garage && WindowGUI.current_child == null) {
		  Menu.I.RefreshShopItems();
    }

    Main.DebugLog("OnRewardedVideoLoaded");
  }

  public void ShowRewardedVideo(RewardType _reward_type) {
    if(!IsRewardAvailable()) {
      return;
    }

		reward_type = _reward_type;
    // The reward type is stored first, because the finish callback reads it to decide what to
    // grant.
    Adunion4Unity.Instance.ShowVideoAd("14");
		AdVedioCallBack.Instance.SetCallback (OnRewardedVideoFinish);
  }

  void OnRewardedVideoFinish() {
    Main.DebugLog("OnRewardedVideoFinish: " + reward_type);

    // None, or any type not listed here, grants nothing, but caching still runs.
    switch(reward_type) {
      case RewardType.Coins:
        Menu.I.CoinsReward();
        break;

			case RewardType.DonateCoins:
      Menu.I.DonateCoinsReward();
      break;

      case RewardType.Fuel:
        Menu.I.FuelReward();
        break;

      case RewardType.Revive:
        if(CarController.I != null) {
          CarController.I.ReviveCar();
        }
        break;

      case RewardType.Upgrade:
        Menu.I.UpgradeReward();
        break;
    }
    // After a reward, only the rewarded video is recached.
    CacheAdv(false);
  }

  void Update() {
    // Nothing runs in the first 10 seconds. After 20 seconds, one rewarded-only cache runs once.
    if(!is_init || Time.time < 10f) return;

    if(!is_loaded_rewarded_on_start && Time.time > 20f) {
      is_loaded_rewarded_on_start = true;
      CacheAdv(false);//for slow load reward after restart (bug 2-3 minutes after restart app slow select coins or delay)
    }

    // Caching starts 120 seconds before the next interstitial is due and repeats at most once a
    // minute. With a show due at 360 seconds, caching begins at 240.
    if(Time.time > adv_next_show_time - 120f) {
      if(adv_next_time_check_CACHE == 0 || Time.time > adv_next_time_check_CACHE) {
        CacheAdv(true);
      }
    }

    // Once per period_check second, OnRewardedVideoLoaded fires only on the change from not
    // available to available, not on every poll.
    if(Time.time > nextActionTime) {
      nextActionTime = Time.time + period_check;

      if(!is_rewarded_loaded && IsRewardAvailable()) {
        OnRewardedVideoLoaded();
      }
      is_rewarded_loaded = IsRewardAvailable();
    }
  }

  /// <summary>
  /// Amazon always uses Chartboost. Elsewhere, coming from Unity Ads with the counter at 0 or 3
  /// switches to Chartboost and resets the counter, while coming from Chartboost returns to Unity
  /// Ads and counts. After the first switch, the pattern repeats as three Unity Ads shows, then one
  /// Chartboost.
  /// </summary>
  void SwitchAdvPartner() {
    if(BridgePHP.sn == SN_PLATFORM.AMAZON) {
      adv_partner = AdvPartner.Charstboost;
    } else if(adv_partner == AdvPartner.UnityADS) {
      if(unity_ads_counter == 0 || unity_ads_counter == 3) {
        adv_partner = AdvPartner.Charstboost;
				unity_ads_counter = 0;
      } else {
        adv_partner = AdvPartner.UnityADS;
        unity_ads_counter++;
      }
    } else {
      adv_partner = AdvPartner.UnityADS;
      unity_ads_counter++;
    }
  }

  void ChartboostInit() {
    if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON) {
      Chartboost.Create();
      // With auto-caching on, the Chartboost SDK also caches ads by itself, besides the calls made
      // in CacheAdv.
      Chartboost.setAutoCacheAds(true);
    }
  }

  void didInitialize(bool status) {
    Main.DebugLog(string.Format("didInitialize: {0}", status));
  }

  void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
    Main.DebugLog(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
  }

  void didDismissInterstitial(CBLocation location) {
    Main.DebugLog("didDismissInterstitial: " + location);

    // Volume is restored only if didDisplayInterstitial muted it. The flag is then cleared, so
    // dismiss and close do not both restore.
    if(is_set_volume) {
      AudioListener.volume = Menu.last_volume;
      is_set_volume = false;
    }
  }

  void didCloseInterstitial(CBLocation location) {
    Main.DebugLog("didCloseInterstitial: " + location);

    if(is_set_volume) {
      AudioListener.volume = Menu.last_volume;
      is_set_volume = false;
    }
  }

  void didClickInterstitial(CBLocation location) {
    Main.DebugLog("didClickInterstitial: " + location);
  }

  void didCacheInterstitial(CBLocation location) {
    Main.DebugLog("didCacheInterstitial: " + location);
  }

  void didDisplayInterstitial(CBLocation location) {
    Main.DebugLog("didDisplayInterstitial: " + location);

    // Saves the current volume in Menu.last_volume and mutes sound while the interstitial shows;
    // dismiss or close restores it.
    Menu.last_volume = AudioListener.volume;
    AudioListener.volume = 0f;
    is_set_volume = true;
  }

  void Chartboost_willDisplayVideo(CBLocation location) {
    Main.DebugLog("Chartboost_willDisplayVideo: " + location);
  }

  void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
    Main.DebugLog(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
  }

  void didDismissRewardedVideo(CBLocation location) {
    Main.DebugLog("didDismissRewardedVideo: " + location);
  }

  void didCloseRewardedVideo(CBLocation location) {
    Main.DebugLog("didCloseRewardedVideo: " + location);
  }

  void didClickRewardedVideo(CBLocation location) {
    Main.DebugLog("didClickRewardedVideo: " + location);
  }

  void didCacheRewardedVideo(CBLocation location) {
    Main.DebugLog("didCacheRewardedVideo: " + location);
  }

  void didCompleteRewardedVideo(CBLocation location, int reward) {
    Main.DebugLog(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));

    // A completed Chartboost rewarded video grants the stored reward type, the same way as the
    // other paths.
    OnRewardedVideoFinish();
  }

  void didDisplayRewardedVideo(CBLocation location) {
    Main.DebugLog("didDisplayRewardedVideo: " + location);
  }

  //--------UNITY ADS-----------

  public void UnityAdsInit() {
    // Unity Ads starts only on Google Play and App Store, not on Amazon, where SwitchAdvPartner
    // always picks Chartboost.
    if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE) {
      if(string.IsNullOrEmpty(androidGameId)) {
        Main.DebugLogError("Failed to initialize Unity Ads. Game ID is null or empty.");
      } else if(!Advertisement.isSupported) {
        Main.DebugLog("Unable to initialize Unity Ads. Platform not supported.");
      } else if(Advertisement.isInitialized) {
        Main.DebugLog("Unity Ads is already initialized.");
      } else {
        Main.DebugLog(string.Format("Initialize Unity Ads {0} using Game ID {1} with Test Mode {2}.", Advertisement.version, androidGameId, enableTestMode));
        Advertisement.Initialize(androidGameId, enableTestMode);
      }
    }
  }

  /// <summary>
  /// Only a finished video grants the reward; skipped and failed results are just logged.
  /// </summary>
  void HandleUnityShowResult(ShowResult result) {
    switch(result) {
      case ShowResult.Finished:
        Main.DebugLog("Video completed. User rewarded.");

        OnRewardedVideoFinish();
        break;
      case ShowResult.Skipped:
        Main.DebugLog("Video was skipped.");
        break;
      case ShowResult.Failed:
        Main.DebugLogError("Video failed to show.");
        break;
    }
  }

  public bool ShowPromo(int value, bool is_test = false) {
    bool is_success = false;
    string promo_name = "promoPack" + value;

    // Each promo pack shows once, because a stored key marks it as shown. is_test skips that check
    // but still sets the key and sends the analytics event.
    if(!Main.HAS_KeyPlayersPrefs(promo_name) || is_test) {
      Advertisement.Show(promo_name);
      Main.SET_SecurePlayersPrefs(promo_name, 1);
      Main.DebugLog("Show " + promo_name);

      Main.AnalyticsPromo(promo_name);

      is_success = true;
    } else {
      Main.DebugLog("Already shown: " + promo_name);
    }

    return is_success;
  }

  //--------------ADMOB------------

  void AdMobInit() {
   Debug.Log("+++ AdMobInit");
  }

	public void AdMobShow() {
    Debug.Log("+++ AdMobShow");
 }

  public void AdMobHide() {
    // is_already_hide turns every later call into a no-op after the first hide.
    if(Menu.is_adv_show_interstitial && AdmobBannerView != null && !is_already_hide) {
      AdmobBannerView.Hide();
      is_already_hide = true;
    }
  }

  void BannerView_OnAdOpening(object sender, System.EventArgs e) {
    Main.DebugLog("Admob OnAdOpening.");

    // Reports which window was open when the banner was tapped. The windows are checked in this
    // order, the first active one wins, and "NA" is sent if none is active.
    string panel_name = "NA";
    if(Menu.I.w_complete.gameObject.activeSelf) {
      panel_name = "Results";
    } else if(Menu.I.w_pause.gameObject.activeSelf) {
      panel_name = "Pause";
    } else if(Menu.I.w_exit.gameObject.activeSelf) {
      panel_name = "Exit";
    } else if(Menu.I.w_fuel_low.gameObject.activeSelf) {
      panel_name = "LowFuel";
    } else if(Menu.I.w_garage_no_money.gameObject.activeSelf) {
      panel_name = "NoMoney";
    } else if(Menu.I.w_item_buy.gameObject.activeSelf) {
      panel_name = "ItemBuy";
    }

    Main.AnalyticsAdmobClick(panel_name);
  }

  void BannerView_OnAdLoaded(object sender, System.EventArgs e) {
    AdmobIsAdvLoaded = true;
    Main.DebugLog("Admob OnAdLoaded.");
  }

  void BannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
    Main.DebugLog("Admob OnFailed: " + e.Message);
  }

  //-------------------------------

  void OnEnable() {
    // Handlers attach on enable and detach under the same platform check on disable, so none stay
    // on Chartboost's static events while this object is disabled.
    if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON) {
      Chartboost.didInitialize += didInitialize;
      Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
      Chartboost.didDismissInterstitial += didDismissInterstitial;
      Chartboost.didCloseInterstitial += didCloseInterstitial;
      Chartboost.didClickInterstitial += didClickInterstitial;
      Chartboost.didCacheInterstitial += didCacheInterstitial;
      Chartboost.didDisplayInterstitial += didDisplayInterstitial;
      Chartboost.willDisplayVideo += Chartboost_willDisplayVideo;
      Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
      Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
      Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
      Chartboost.didClickRewardedVideo += didClickRewardedVideo;
      Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
      Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
      Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
    }
  }

  void OnDisable() {
    if(BridgePHP.sn == SN_PLATFORM.GOOGLE_PLAY || BridgePHP.sn == SN_PLATFORM.APP_STORE || BridgePHP.sn == SN_PLATFORM.AMAZON) {
      Chartboost.didInitialize -= didInitialize;
      Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
      Chartboost.didDismissInterstitial -= didDismissInterstitial;
      Chartboost.didCloseInterstitial -= didCloseInterstitial;
      Chartboost.didClickInterstitial -= didClickInterstitial;
      Chartboost.didCacheInterstitial -= didCacheInterstitial;
      Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
      Chartboost.willDisplayVideo -= Chartboost_willDisplayVideo;
      Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
      Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
      Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
      Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
      Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
      Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
      Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
	  
    }
  }
}
