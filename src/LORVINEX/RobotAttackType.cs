/*
 * Enum of attack kinds; RobotAttackTypeC equals 9, the number of members before it.
 */
namespace LORVINEX
{
    public enum RobotAttackType
    {
        Null,
        Punch,
        Rocket,
        Sword,
        Heal,
        Shield,
        Counter,
        Bazooka,
        Grenade,
        RobotAttackTypeC,
    }
}
