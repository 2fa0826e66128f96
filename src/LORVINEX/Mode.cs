/*
 * Enum of four modes; Null is 0, so an unset value reads as Null.
 */
namespace LORVINEX
{
    public enum Mode
    {
        Null,
        Run,
        Vehicle,
        Robot,
    }
}
