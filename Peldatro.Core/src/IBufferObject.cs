/*
 * Contract for objects filled from, and turned into, byte arrays.
 */
namespace Peldatro
{
    public interface IBufferObject
    {
        void Fill(byte[] buffer, int offset = 0, int bufferLength = -1);
        byte[] ToByteArray();
    }
}
