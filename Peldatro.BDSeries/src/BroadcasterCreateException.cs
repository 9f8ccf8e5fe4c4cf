/*
 * Serializable application exception for a UDP sender that could not be set up, with the IP and
 * port formatted into a message template and an optional wrapped cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class BroadcasterCreateException : BaseApplicationException
	{
		public BroadcasterCreateException(String ip, Int32 port)
            : base(String.Format(ErrorMessages.BroadcasterCreateException, ip, port))
		{
		}

        public BroadcasterCreateException(String ip, Int32 port, Exception inner)
            : base(String.Format(ErrorMessages.BroadcasterCreateException, ip, port), inner)
        {
        }
		/// <summary>
		/// Deserialization constructor, needed so the Serializable exception can be rebuilt from
		/// stored data.
		/// </summary>
		protected BroadcasterCreateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
