/*
 * Enum of three achievement states; None is 0 and the default.
 */
namespace LORVINEX
{
    public enum AchievementState
    {
        None,
        Started,
        Completed,
    }
}
