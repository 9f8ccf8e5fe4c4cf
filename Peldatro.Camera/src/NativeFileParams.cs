/*
 * Implements IFileParams with one settable boolean flag, isIntraFrameSended.
 */
namespace Peldatro.Camera
{
    public class NativeFileParams : Peldatro.AVIWrapper.IFileParams
    {
        public bool isIntraFrameSended { get; set; }
    }
}
