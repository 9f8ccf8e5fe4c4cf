/*
 * Two int-backed values: PlayerForm is 0 and MonthGridPlayerForm is 1.
 */
namespace OEMResources
{
    public enum FilePlayerClass
    {
        PlayerForm,
        MonthGridPlayerForm,
    }
}
