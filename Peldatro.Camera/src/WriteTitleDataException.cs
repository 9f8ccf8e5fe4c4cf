/*
 * Exception for a failed title-data write, whose public constructors put the connection's ip into
 * ErrorMessages.WriteTitleDataException, optionally wrapping a cause.
 */
using System;
using VideoSource;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    [Serializable]
    public class WriteTitleDataException : BaseApplicationException
    {
		/// <summary>
		/// connParams must not be null, because ip is read while building the message.
		/// </summary>
		public WriteTitleDataException(ConString connParams) : base(string.Format(ErrorMessages.WriteTitleDataException, connParams.ip))
        {
        }

		public WriteTitleDataException(ConString connParams, Exception inner) :
			base(string.Format(ErrorMessages.WriteTitleDataException, connParams.ip), inner)
        {
        }

        protected WriteTitleDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
