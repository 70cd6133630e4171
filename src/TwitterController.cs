using Prime31;
using UnityEngine;

// Twitter sign-in through the Prime31 plug-in.
public class TwitterController : MonoBehaviour
{
	public void Login()
	{
		TwitterCombo.showLoginDialog();
	}

	public void Logout()
	{
		TwitterCombo.logout();
	}
}
