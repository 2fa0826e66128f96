/*
 * Enum of five timing outcomes; Null is 0 and the default.
 */
namespace LORVINEX
{
    public enum TimingResult
    {
        Null,
        Early,
        Perfect,
        Late,
        Miss,
    }
}
