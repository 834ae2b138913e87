/// <summary>
/// Two kinds of points, as plain enum values.
/// </summary>
public enum PoinsType
{
    Turn,
    Thrust
}
