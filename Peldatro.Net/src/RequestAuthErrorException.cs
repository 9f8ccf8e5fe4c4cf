using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Net
{
	/// <summary> Exception of impossibility of authorization. </summary>
	[Serializable]
	public class RequestAuthErrorException : DifferentPublishException
	{
        /// <summary> Constructor </summary>
        /// <param name="request">   More Current HTTP-request</param>
        /// <param name="inner">   (Optional) More Inner exception</param>
        public RequestAuthErrorException(object request, Exception inner = null)
            : base(string.Format(ErrorMessages.RequestAuthErrorException, request), inner)
		{
            publishVariant = PublishVariants.FailureAudit;
        }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="info"> Serialized instance</param>
        /// <param name="context">   Serialization context</param>
        protected RequestAuthErrorException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
