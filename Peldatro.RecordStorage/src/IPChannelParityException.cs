/*
 * Internal, serializable exception for an IP number and a channel number that do not match; it has
 * no constructor taking an inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class IPChannelParityException : BaseApplicationException
    {
        /// <summary>
        /// Turns both ints into strings before formatting, so 3 and 7 fill the first and second
        /// slots as "3" and "7".
        /// </summary>
        public IPChannelParityException(int ipNumber, int channelNumber)
            : base(String.Format(ErrorMessages.IPChannelParityException, ipNumber.ToString(), channelNumber.ToString()))
        { }

        protected IPChannelParityException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
