// Stand-in for Unity's networking, social and ads services (the engine is not here): no network; sign-in and ads answer at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour { }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
		void SignOut();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
			public void SignOut() => authenticated = false;
		}
		static LocalUser user = new LocalUser();
		public static ILocalUser localUser => user;
		internal static void Reset() => user = new LocalUser();
		public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboard shown");
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public static class Advertisement
	{
		public static bool isSupported => true;
		public static bool isInitialized { get; private set; }
		public static string version => "stand-in";
		/// <summary>
		/// Initialization completes at once here and ignores both arguments, while Unity Ads
		/// initializes asynchronously.
		/// </summary>
		public static void Initialize(string gameId, bool testMode) => isInitialized = true;
		internal static void Reset() => isInitialized = false;
		public static bool IsReady(string placementId) => isInitialized;
		/// <summary>
		/// This only logs, while Unity Ads would display the ad.
		/// </summary>
		public static void Show(string placementId) => Debug.Log("Advertisement: " + placementId + " shown");
	}
}
