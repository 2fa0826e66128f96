/*
 * Enum of three lowercase-named selection modes; locked is 0, the default.
 */
namespace LORVINEX
{
    public enum KaijuSelectMode
    {
        locked,
        fight,
        fastUnlock,
    }
}
