/// <summary>
/// Car names with explicit values 0 and 2; no member has value 1.
/// </summary>
public enum CarName { Veteran = 0, Slogger = 2 }
