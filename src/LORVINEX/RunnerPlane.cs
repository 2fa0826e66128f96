/*
 * Enum of two planes; Count equals 2, the number of members before it.
 */
namespace LORVINEX
{
    public enum RunnerPlane
    {
        Ground,
        Sky,
        Count,
    }
}
