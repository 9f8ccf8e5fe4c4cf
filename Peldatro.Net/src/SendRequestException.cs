using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Net
{
	/// <summary>	Exception for signalling that send request error. </summary>

	[Serializable]
	public class SendRequestException : DifferentPublishException
	{
        /// <summary> Constructor </summary>
        /// <param name="request">Тhe request</param>
        /// <param name="address">   Тhe address whitch request isn't sent </param>
        /// <param name="inner">   (Optional) Inner exception</param>
        public SendRequestException(string request, string address, Exception inner = null)
            :base(string.Format(ErrorMessages.SendRequestException, request, address), inner)
		{
            publishVariant = PublishVariants.FailureAudit;
		}

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"> serialized instance</param>
        /// <param name="context">   Serialization context</param>
        protected SendRequestException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
