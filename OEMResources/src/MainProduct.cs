/*
 * Numbers products from Unknown at 0; these codes form the low 16 bits of VersionItems.
 */
namespace OEMResources
{
    public enum MainProduct : ushort
    {
        Unknown = 0,
        IPVisor,
        RC,
        Intercom,
        IPSearcher,
        IPSearcherPro,
        FileConverter,
        FileMultiplayer,
        DevicesServiceTool,
        UVDetectorFourChannel,
        FocusMaster
    }
}
