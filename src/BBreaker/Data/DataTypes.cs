/*
 * Enumerations for items, payments, shop products and rewards; each one keeps Unknown at 0, so a
 * default-initialized field of any of these types reads as Unknown.
 */
namespace BBreaker.Data
{
    public enum ItemCategory
    {
        Unknown = 0,
        Action = 1,
        Consume = 2,
    }

    public enum ItemType
    {
        Unknown = 0,
        Bomb = 1,
        AdditionalBall = 2,
        Reset = 3,
        Remove3Line = 4,
        Part = 5,
        LineBomb = 6,
        PowerBall = 7,
        ReflectBall = 8,
    }

    public enum PaymentType
    {
        Unknown = 0,
        GamePoint = 1,
        IAP = 2,
        IAPNonConsumable = 3,
    }

    public enum ProductCategory
    {
        Unknown = 0,
        GamePoint = 1,
        Booster = 2,
        Package = 3,
    }

    public enum RewardType
    {
        Unknown = 0,
        GamePoint = 1,
        StarPoint = 2,
        Item = 3,
    }
}
