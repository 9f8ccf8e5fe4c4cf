/*
 * Fixed-size byte buffer with a movable fill position; RemainLength is the space left after
 * Offset.
 */
using System;


namespace Peldatro.Net
{
    public class QueryBufferState
    {
        #region Конструкторы

        public QueryBufferState(int bufferLength)
        {
            // Zero and negative lengths throw, so Buffer is never null or empty after
            // construction.
            if(bufferLength <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferLength), bufferLength, string.Format(ErrorMessages.ArgumentOutOfRange, nameof(bufferLength), bufferLength, 0, int.MaxValue));
            }
            else
            {
                Buffer = new byte[bufferLength];
            }
        }

        #endregion

        #region Свойства

        public byte[] Buffer { get; private set; }

        public int BufferLength

        {
            get
            {
                return Buffer.Length;
            }
        }

        public int Offset
        {
            get;
            set;
        }

        public int RemainLength
        {
            get
            {
                // For example, a 1024-byte buffer with Offset 300 leaves 724. Offset is not
                // range-checked, so the result follows whatever Offset holds.
                return Buffer.Length-Offset;
            }
        }
     
        #endregion
       
    }
}
