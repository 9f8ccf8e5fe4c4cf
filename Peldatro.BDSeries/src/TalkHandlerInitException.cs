/*
 * Serializable application exception for a talk handler that failed to initialize, with the device
 * IP formatted into a message template.
 */
using System;
using VideoSource;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class TalkHandlerInitException : BaseApplicationException
    {
        /// <summary>
        /// A null connParams puts an empty string in place of the IP instead of failing.
        /// </summary>
        public TalkHandlerInitException(ConString connParams)
            : base(String.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip))
		{
		}

        public TalkHandlerInitException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip), inner)
        {
        }

        /// <summary>
        /// Deserialization constructor, needed so the Serializable exception can be rebuilt from
        /// stored data.
        /// </summary>
        protected TalkHandlerInitException(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
