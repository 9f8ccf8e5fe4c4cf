/*
 * Names two network file-share protocols, with CIFS as 0 and NFS as 1.
 */
namespace VideoSource
{
    public enum NAS_FS_TYPE
    {
        CIFS = 0,
        NFS = 1
    }
}
