/// <summary>
/// Two kinds of prize: money or a knife.
/// </summary>
public enum PrizeType
{
    Money,
    Knife
}
