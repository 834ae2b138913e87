public enum PriceType
{
    InGame,
    Ads,
    USD,
    Coins = InGame
}
