/// <summary>
/// Level status with a single member, Start, whose value is 0.
/// </summary>
public enum LevelStatus { Start }
