/*
 * Enum of three condition kinds; Start is 0 and the default.
 */
namespace LORVINEX
{
    public enum AchievementCondType
    {
        Start,
        Track,
        Reset,
    }
}
