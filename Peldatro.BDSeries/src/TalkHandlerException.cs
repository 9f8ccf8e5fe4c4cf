/*
 * Serializable exception for a talk handler failure, carrying the device IP in a formatted message
 * and published through the SendMdd variant.
 */
using System;
using VideoSource;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class TalkHandlerException : DifferentPublishException
	{
        /// <summary>
        /// A null connParams puts an empty string in place of the IP instead of failing.
        /// </summary>
        public TalkHandlerException(ConString connParams)
            : base(String.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip))
		{
            publishVariant = PublishVariants.SendMdd;
		}

        public TalkHandlerException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip), inner)
        {
            publishVariant = PublishVariants.SendMdd;
        }

		/// <summary>
		/// Deserialization constructor, needed so the Serializable exception can be rebuilt from
		/// stored data.
		/// </summary>
		protected TalkHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
