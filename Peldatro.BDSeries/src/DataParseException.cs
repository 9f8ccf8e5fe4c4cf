/*
 * Serializable application exception reporting that data for a named object class could not be
 * parsed, optionally wrapping the cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class DataParseException : BaseApplicationException
	{
		public DataParseException(string objectClass)
            : base(String.Format(ErrorMessages.DataParseException, objectClass))
		{
		}

        public DataParseException(string objectClass, Exception inner)
            : base(String.Format(ErrorMessages.DataParseException, objectClass), inner)
        {
        }
		/// <summary>
		/// Deserialization constructor, needed so the Serializable exception can be rebuilt from
		/// stored data.
		/// </summary>
		protected DataParseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
