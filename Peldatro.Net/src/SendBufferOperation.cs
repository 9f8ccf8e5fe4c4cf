/*
 * Enumerates two send-buffer operations, Fill and Free.
 */
namespace Peldatro.Net
{
    public enum SendBufferOperation
    {
        Fill,
        Free
    }
}
