/*
 * Plain Exception, not a DifferentPublishException, raised when buffered data grows too large. The
 * long size is formatted into the message, and no publish variant is set.
 */
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class BufferOverflowException : Exception
    {
        #region Конструкторы

        /// <param name="size">Размер буфферизируемых данных.</param>
        public BufferOverflowException(long size)
            : base(string.Format(ErrorMessages.BufferOverflowException, size))
        {
        }

        protected BufferOverflowException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
