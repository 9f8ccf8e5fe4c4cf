/*
 * Gives each brand's product a uint code equal to its Customization times 65536 plus its
 * MainProduct, putting the brand in the high 16 bits and the product in the low 16.
 */
namespace OEMResources
{
    public enum VersionItems : uint
    {
        PeldatroProduct,
        RenveBex,
        Peldatro_BRC,
        PeldatroIntercom,
        Peldatro_IP_Searcher,
        Peldatro_IP_Searcher_Pro,
        PeldatroFileConverter,
        PeldatroFileMultiplayer,
        PeldatroDevicesServiceTool,
        /// <summary>
        /// PeldatroProduction is 1 and IPVisor is 1, so 65537; later members stay explicit, else
        /// they would count on from 65538.
        /// </summary>
        PeldatroProductionIPVisor = 65537,
        Peldatro_UVDetectorFourChannel = 9,
        Peldatro_FocusMaster = 10,

        VELVANO_Product = 131072,
        VELVANO_IPVisor,
        VELVANO_BRC,
        VelvanoIntercom,
        VELVANO_IP_Searcher,

        NoNameProduct = 196608,
        NoNameIPVisor,
        NoNameBRC,
        NoNameIntercom,
        NoName_IP_Searcher,

        SafeProduct = 262144,
        Safe_IPVisor,
        Safe_BRC,
        SafeIntercom,
        Safe_IP_Searcher,

        CALLEVEL_Product = 393216,
        CALLEVEL_IP_Searcher = 393220,

        VelvevoTelecom = 458752,
        Karabiner = 524288,
        NJ = 589824,
        NoLogo = 655360,
        Torlelin = 720896,

        BrataVioPeldatro_Product = 327680,
        BrataVioPeldatro_UVDetectorFourChannel = 327689,

        // Builds with no Customization entry: each takes its own brand number past Torlelin (11),
        // so Items gives them the Peldatro resources; the low 16 bits still name the product.
        v20012012 = 12 << 16 | 1,
        v20013818 = 13 << 16 | 1,
        v803954 = 14 << 16 | 1,
        Entire = 15 << 16 | 1,
        EntireNoLogo = 16 << 16 | 1,
        BasicVersion = 17 << 16 | 1,
        ProfessionalVersion = 18 << 16 | 1,
        Selbevo = 19 << 16 | 1,
        BAE = 20 << 16 | 1,
        COMMEND2 = 21 << 16 | 1,
        UOS = 22 << 16 | 1,
        BUH_debug = 23 << 16 | 1,
        PELDATRO_debug = 24 << 16 | 1,
        eIPVigrid = 25 << 16 | 1,
        ePower = 26 << 16 | 1,
        eAddi = 27 << 16 | 1,
        eSafeProtect = 28 << 16 | 1,
        ePGPBrazil = 29 << 16 | 1,
        RCF = 30 << 16 | 2,
        TorteRio = 31 << 16 | 4,
        BeewardBuild = 32 << 16,
    }
}
