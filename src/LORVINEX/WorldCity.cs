/*
 * Enum of eight named cities plus None, which is 0 and the default.
 */
namespace LORVINEX
{
    public enum WorldCity
    {
        None,
        Beach,
        DustyDunes,
        FrostValley,
        LavaLands,
        SilverCity,
        Technopolis,
        GreatJungle,
        WallOfOrient,
    }
}
