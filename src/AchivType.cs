// COMMON: an achievement counted from its prefs only; the other two are also counted from the shop levels.
public enum AchivType { COMMON, UPGRADE_ALL_CARS, DECAL_TUNING }
