/*
 * Holds a pending write's buffer offset and length, so its completion can free that region.
 */
namespace Peldatro.Net
{
    public class SendState
    {
        public int usedBeg;
        public int length;
        public SendState(int usedBeg, int length)
        {
            this.usedBeg = usedBeg;
            this.length = length;
        }        
    }
}
