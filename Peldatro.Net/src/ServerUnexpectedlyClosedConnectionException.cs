using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Net
{
	/// <summary> Exception for sigbalizatiom of unexpectedly closed connection from server side. </summary>
	[Serializable]
	public class ServerUnexpectedlyClosedConnectionException : DifferentPublishException
	{
        /// <summary> Constructor </summary>
        public ServerUnexpectedlyClosedConnectionException() : 
            base(ErrorMessages.ServerUnexpectedlyClosedConnectionException)
        {
            publishVariant = PublishVariants.FailureAudit;
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ServerUnexpectedlyClosedConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
