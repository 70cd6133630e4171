// Stand-in for the Chartboost ads SDK (the ad network is not here): a cache call after Create always fills; an interstitial or rewarded video shows only once cached, and closes at once.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public enum CBImpressionError { Internal, NoAdFound, SessionNotStarted }

	public static class Chartboost
	{
		public static event Action<bool> didInitialize;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didCacheInterstitial, didDisplayInterstitial;
		public static event Action<CBLocation> willDisplayVideo, didDismissRewardedVideo, didCloseRewardedVideo, didCacheRewardedVideo, didDisplayRewardedVideo;
#pragma warning disable CS0067 // nobody clicks an ad here
		public static event Action<CBLocation> didClickInterstitial, didClickRewardedVideo;
#pragma warning restore CS0067
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public const int reward = 1;
		static bool initialized, auto_cache_off, interstitial_ready, rewarded_ready;

		public static void Create()
		{
			initialized = true;
			didInitialize?.Invoke(true);
		}
		public static bool isInitialized() { return initialized; }
		public static void setAutoCacheAds(bool autoCacheAds) { auto_cache_off = !autoCacheAds; }
		/// <summary>
		/// This stub always returns false, unlike the real SDK, which reports whether an ad is
		/// currently on screen.
		/// </summary>
		public static bool isImpressionVisible() { return false; }
		/// <summary>
		/// This stub keeps one readiness flag for every location, unlike the real SDK, which tracks
		/// cached ads per location.
		/// </summary>
		public static bool hasInterstitial(CBLocation location) { return interstitial_ready; }
		public static bool hasRewardedVideo(CBLocation location) { return rewarded_ready; }

		public static void cacheInterstitial(CBLocation location)
		{
			if (!initialized) { didFailToLoadInterstitial?.Invoke(location, CBImpressionError.SessionNotStarted); return; }
			interstitial_ready = true;
			didCacheInterstitial?.Invoke(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (!initialized) { didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.SessionNotStarted); return; }
			rewarded_ready = true;
			didCacheRewardedVideo?.Invoke(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!initialized || !interstitial_ready) { didFailToLoadInterstitial?.Invoke(location, initialized ? CBImpressionError.NoAdFound : CBImpressionError.SessionNotStarted); return; }
			interstitial_ready = false;
			Console.WriteLine("[chartboost] interstitial at " + location);
			didDisplayInterstitial?.Invoke(location);
			didDismissInterstitial?.Invoke(location);
			didCloseInterstitial?.Invoke(location);
			if (!auto_cache_off) cacheInterstitial(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!initialized || !rewarded_ready) { didFailToLoadRewardedVideo?.Invoke(location, initialized ? CBImpressionError.NoAdFound : CBImpressionError.SessionNotStarted); return; }
			rewarded_ready = false;
			Console.WriteLine("[chartboost] rewarded video at " + location);
			willDisplayVideo?.Invoke(location);
			didDisplayRewardedVideo?.Invoke(location);
			// The reward here is always the constant 1, unlike the real SDK, which passes the
			// amount configured for the app.
			didCompleteRewardedVideo?.Invoke(location, reward);
			didDismissRewardedVideo?.Invoke(location);
			didCloseRewardedVideo?.Invoke(location);
			if (!auto_cache_off) cacheRewardedVideo(location);
		}
	}
}
