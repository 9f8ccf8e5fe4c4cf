/*
 * Exception for a failure while getting network settings. Unlike its siblings, the publish variant
 * is chosen by the caller.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае ошибки при получении сетевых настроек
	/// </summary>
	[Serializable()]
	public class ShowNetworkConfigException : DifferentPublishException
	{
       
        /// <summary>
        /// publishVariants defaults to PublishVariants.None, not LogError, so callers must pass a
        /// variant explicitly to change how the exception is published. A null connParams throws
        /// while the ip is read.
        /// </summary>
        public ShowNetworkConfigException(ConString connParams, PublishVariants publishVariants = PublishVariants.None) : base(string.Format(ErrorMessages.ShowNetworkConfigException, connParams.ip))
		{
			this.publishVariant = publishVariants;
		}

		public ShowNetworkConfigException(ConString connParams, Exception inner, PublishVariants publishVariants = PublishVariants.None) : base(string.Format(ErrorMessages.ShowNetworkConfigException, connParams.ip), inner)
		{
            this.publishVariant = publishVariants;
        }

		protected ShowNetworkConfigException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
