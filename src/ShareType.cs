/// <summary>
/// The target passed to Screenshoter.Share; only to_facebook changes what it does.
/// </summary>
public enum ShareType { to_facebook, to_vk, to_disk }
