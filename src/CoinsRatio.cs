/// <summary>
/// Three coin multiplier choices; x1 has underlying value 0, not 1.
/// </summary>
public enum CoinsRatio
{
    x1,
    x2,
    x3
}
