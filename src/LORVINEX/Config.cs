/*
 * Enum of two configuration values; Dev is 0 and the default.
 */
namespace LORVINEX
{
    public enum Config
    {
        Dev,
        Lantevia,
    }
}
