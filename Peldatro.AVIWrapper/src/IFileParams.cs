/*
 * Defines an interface whose implementers expose one readable and writable boolean flag.
 */
namespace Peldatro.AVIWrapper
{
    public interface IFileParams
    {
        bool isIntraFrameSended { get; set; }
    }
}
