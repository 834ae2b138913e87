/*
 * Outcomes of a promo code check, as three enum values.
 */
namespace Scripts.Data
{
    public enum PromoResult
    {
        Succes,
        AlreadyUse,
        Nothing
    }
}
