/*
 * Enum of five colors; RobotAttackColorC equals 5, the number of members before it.
 */
namespace LORVINEX
{
    public enum RobotAttackColor
    {
        Red,
        Pink,
        Blue,
        Green,
        Yellow,
        RobotAttackColorC,
    }
}
