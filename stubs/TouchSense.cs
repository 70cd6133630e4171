// Stand-in for the TouchSense haptics plug-in (no vibration device here): nothing plays, so stopping does nothing.
public class TouchSense
{
	static TouchSense the_instance;
	public static TouchSense instance => the_instance ??= new TouchSense();
	public static bool is_vibro_enabled, is_vibro_init_failed;
	public void stopPlayingBuiltinEffect() { }
}
