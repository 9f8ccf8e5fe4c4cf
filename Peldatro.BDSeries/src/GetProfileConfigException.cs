/*
 * Defines a serializable exception for profile configuration errors; both public constructors run
 * the base constructor first and then set the publish variant to CONSOLE_SHOW_CONTROLLED.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class GetProfileConfigException : DifferentPublishException
	{
		public GetProfileConfigException(string parameter)
			: base(parameter)
		{
			this.publishVariant = PublishVariants.CONSOLE_SHOW_CONTROLLED;
		}

		public GetProfileConfigException(string parameter, Exception inner)
			: base(parameter, inner)
		{
			this.publishVariant = PublishVariants.CONSOLE_SHOW_CONTROLLED;
		}

		/// <summary>
		/// The deserialization constructor does not set the publish variant itself.
		/// </summary>
		protected GetProfileConfigException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
