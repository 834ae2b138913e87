/// <summary>
/// Nine scroll states; with no values set they number 0 to 8 in order.
/// </summary>
public enum ScrolState
{
    L,
    L2,
    M,
    H,
    M2,
    M3,
    M4,
    M5,
    M6
}
