using Xunit;

public class StartTests
{
	[Fact]
	public void FreshStartAsksForNotificationsThenShowsTheMainMenu()
	{
		var game = Play.Fresh();
		Assert.Equal("w_notifications", Play.Window);
		game.Taps("notif_ok");
		Assert.Equal("w_main_menu", Play.Window);
	}
}
