using OEMResources;

namespace VideoSource
{
    /// <summary>Версия (OEM) программы по умолчанию.</summary>
    internal static class PELDATRO
    {
        public const VersionItems DEFAULT_VERSION = VersionItems.CALLEVEL_IP_Searcher;
    }
}
