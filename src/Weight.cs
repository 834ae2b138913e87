/// <summary>
/// Three weight levels; with no values set they number 0 to 2 in order.
/// </summary>
public enum Weight
{
    L,
    M,
    H
}
