/// <summary>
/// Graphics quality levels, ordered LOW, HIGH, ULTRA with values 0, 1, 2.
/// </summary>
public enum GFX { LOW, HIGH, ULTRA }
