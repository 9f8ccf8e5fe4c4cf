/*
 * Numbers the brands from 0 upward; hard-coded VersionItems values match this order, so new brands
 * go last.
 */
namespace OEMResources
{
    // General enum to implement operations on customization
    public enum Customization : ushort
    {
        Peldatro = 0,
        PeldatroProduction,
        Velvano,
        NoName,
        Safe,
        BrataVioPeldatro,
        CALLEVEL,
        VelvevoTelecom,
        Karabiner,
        NJ,
        NoLogo,
        Torlelin,
    }
}
