/*
 * Enum of five rating states, 0 to 4; None is the default.
 */
namespace LORVINEX
{
    public enum RateState
    {
        None,
        Rated,
        SentFeedback,
        ShowOnWorldMap,
        Stop,
    }
}
