/*
 * Enum of two sides; Player is 0 and the default value.
 */
namespace LORVINEX
{
    public enum Team
    {
        Player,
        Enemy,
    }
}
