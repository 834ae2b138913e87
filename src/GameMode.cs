/// <summary>
/// Four game modes, kept as plain enum values.
/// </summary>
public enum GameMode
{
    Endless,
    Meditation,
    Trees,
    Target
}
