using System.Collections.Generic;
using Prime31;
using UnityEngine;

// Facebook sign-in through the Prime31 plug-in, and the friends list for the replay tab.
public class FacebookController : MonoBehaviour
{
	public List<string> friends = new List<string>();

	public void LoginForRead()
	{
		FacebookCombo.loginWithReadPermissions(new string[] { "public_profile", "user_friends" });
	}

	public void Logout()
	{
		FacebookCombo.logout();
		friends.Clear();
	}

	public void GetFriends()
	{
		if (!FacebookCombo.isSessionValid()) LoginForRead();
		// The friends request answers with none here (no Facebook service).
		friends.Clear();
		if (Menu.I != null) Menu.I.replay_facebook_login.SetActive(!FacebookCombo.isSessionValid());
	}
}
