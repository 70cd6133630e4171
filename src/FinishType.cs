/// <summary>
/// Two race finish kinds, valued 0 and 1 by declaration order.
/// </summary>
public enum FinishType { usual, space_rocket }
