// Stand-in for the Google Mobile Ads (AdMob) SDK (the ad network is not here): banner views and sizes only.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50), IABBanner = new AdSize(468, 60), Leaderboard = new AdSize(728, 90);
		public int Width { get; }
		public int Height { get; }
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class BannerView
	{
		public bool is_visible = true;
		public void Hide() { is_visible = false; }
	}
}
