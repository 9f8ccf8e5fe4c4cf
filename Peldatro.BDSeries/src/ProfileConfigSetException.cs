/*
 * Signals a failed profile configuration set on a connection, puts the connection's host into the
 * message and limits publishing to local.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class ProfileConfigSetException : DifferentPublishException
	{
		/// <summary>
		/// The host is read while the base call is being built, so a null connParams throws
		/// NullReferenceException before this exception exists.
		/// </summary>
		public ProfileConfigSetException(ConString connParams)
			: base(String.Format(ErrorMessages.ProfileConfigSetException, connParams.Host))
		{
			base.publishVariant = PublishVariants.OnlyLocal;
		}

		public ProfileConfigSetException(ConString connParams, Exception inner)
			: base(String.Format(ErrorMessages.ProfileConfigSetException, connParams.Host), inner)
		{
			base.publishVariant = PublishVariants.OnlyLocal;
		}

		protected ProfileConfigSetException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
