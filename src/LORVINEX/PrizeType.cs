/*
 * Enum of five prize kinds; None is 0 and the default value.
 */
namespace LORVINEX
{
    public enum PrizeType
    {
        None,
        Physical,
        Gems,
        Coins,
        Item,
    }
}
