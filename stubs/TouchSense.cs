// Stand-in for the TouchSense haptics plug-in (no vibration device here): nothing plays, so stopping does nothing.
public class TouchSense
{
	public static TouchSense instance = new TouchSense();
	public static bool is_vibro_enabled, is_vibro_init_failed;
	public void stopPlayingBuiltinEffect() { }
}
