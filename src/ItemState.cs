/// <summary>
/// Three states of a shop item, from closed to selected.
/// </summary>
public enum ItemState
{
    Closed,
    Open,
    Selected
}
