/// <summary>
/// Level settings; UpdateMapPanel casts an int here and translates its ToString().
/// </summary>
public enum LvlSetting { LVL_FOREST, LVL_WINTER }
