/// <summary>
/// Three kinds of price: in-game currency, ads or US dollars.
/// </summary>
public enum PriceType
{
    InGame,
    Ads,
    USD
}
