/*
 * Enumerates device cloud services; None is zero and the default, separate from Unknown and Other.
 */
namespace Peldatro.Camera
{
    /// <summary>
    /// Облачный сервис устройства
    /// </summary>
    public enum CloudType
    {
        None,
        Unknown,
        ZenroRel,
        KtoTam,
        CloudBward,
        Dyndrive,
        PeldatroCloud,
        PeldatroLocalServer,
        Other,
        v1
    }
}
