/// <summary>
/// Achievement states, which CloudSave stores as ints 0, 1 and 2, so this order matters.
/// </summary>
public enum AchivmentState
{
    Closed,
    Open,
    Rewarded
}
