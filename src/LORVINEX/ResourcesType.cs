/*
 * Values run 0 to 3, then explicitly 5 to 8, skipping 4.
 */
namespace LORVINEX
{
    public enum ResourcesType
    {
        Default,
        RunData,
        RunSection,
        RunChar,
        RunTheme = 5,
        RobotData = 6,
        RobotChar = 7,
        RobotTheme = 8,
    }
}
