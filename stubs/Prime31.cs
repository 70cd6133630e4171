// Stand-in for the Prime31 Facebook and Twitter plug-ins (no social network here): log-in opens the session, log-out ends it.
namespace Prime31
{
	public static class FacebookCombo
	{
		static bool session_valid;
		public static bool isSessionValid() { return session_valid; }
		public static void loginWithReadPermissions(string[] permissions) { session_valid = true; }
		public static void logout() { session_valid = false; }
	}

	public static class TwitterCombo
	{
		static bool logged_in;
		public static bool isLoggedIn() { return logged_in; }
		public static void showLoginDialog() { logged_in = true; }
		public static void logout() { logged_in = false; }
	}
}
