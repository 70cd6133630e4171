// Stand-in for the AdUnion ads and billing SDK (the service is not here): videos end a frame later, payments answer unpaid.
using System;
using UnityEngine;

public class Adunion4Unity
{
	static Adunion4Unity instance;
	public static Adunion4Unity Instance => instance ??= new Adunion4Unity();
	public static bool coinsIcon, garageShow = true;
	public static int icon_car_id = 1;
	public string video_icon;
	bool icon_tapped;

	// The car the service offers a free unlock video for (test/host may set icon_car_id).
	public static int ShowIconCar() { return icon_car_id; }

	public void ShowVideoAd(string id)
	{
		Print("video " + id);
		new GameObject("[adunion video]").AddComponent<AdunionVideo>();
	}

	public void ShowVideoIcon(string icon = "video_icon")
	{
		video_icon = icon;
		Print("icon " + icon);
	}

	public void HiddenVideoIcon() { video_icon = null; icon_tapped = false; }

	// Host hook: the player taps the shown video icon.
	public void TapVideoIcon() { icon_tapped = video_icon != null; }

	public bool CheckInVideoIconArea()
	{
		bool tapped = icon_tapped;
		icon_tapped = false;
		return tapped;
	}

	public void Pay(string id) { Print("pay " + id + ": not paid"); }
	public void Toast(string text) { Print("toast: " + text); }
	public void ShowVideoRewardDlg(int coins) { Print("reward: +" + coins); }
	public void ShareFB() { Print("share on Facebook"); }
	public void SetPause() { AdVedioCallBack.pause = true; Print("pause ad"); }
	public void CloseBanner() { Print("banner closed"); }

	public void PrintChild(Transform t)
	{
		string names = "";
		foreach (Transform child in t) names += (names.Length > 0 ? ", " : "") + child.name;
		Print("children of " + t.name + ": " + names);
	}

	static void Print(string text) { Console.WriteLine("[adunion] " + text); }
}

public class AdunionVideo : MonoBehaviour
{
	void Awake() { DontDestroyOnLoad(gameObject); }

	void Update()
	{
		Destroy(gameObject);
		AdVedioCallBack.Instance.VideoEnded();
	}
}

public class AdVedioCallBack
{
	static AdVedioCallBack instance;
	public static AdVedioCallBack Instance => instance ??= new AdVedioCallBack();
	public static bool pause, garage;
	Action callback;

	public void SetCallback(Action callback) { this.callback = callback; }

	public void VideoEnded()
	{
		Action c = callback;
		callback = null;
		c?.Invoke();
	}
}

public class AdPayCallback
{
	static AdPayCallback instance;
	public static AdPayCallback Instance => instance ??= new AdPayCallback();
	Action<int> callback;

	public void SetCallback(Action<int> callback) { this.callback = callback; }

	// Test hook: the store answers paid for pay_id.
	public void Paid(int pay_id) { callback?.Invoke(pay_id); }
}
