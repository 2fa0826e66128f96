/*
 * Enum of robot animation kinds; the last member, RobotAnimC, equals 10, the number of members
 * before it.
 */
namespace LORVINEX
{
    public enum RobotAnimType
    {
        Null,
        Idle,
        Hurt,
        Death,
        Dead,
        Punch,
        Rocket,
        Sword,
        Shield,
        Heal,
        RobotAnimC,
    }
}
