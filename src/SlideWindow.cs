/// <summary>
/// A two-valued state, Show or Hide, with no other values.
/// </summary>
public enum SlideWindow { Show, Hide }
