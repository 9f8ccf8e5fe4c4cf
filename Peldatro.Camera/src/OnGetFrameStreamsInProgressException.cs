/*
 * Exception raised when a session for getting media streams fails. Its message puts the camera ip
 * and a caller-given member name into a resource template, and its public constructors tag it
 * LogError for the DifferentPublishException base.
 */
using System;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при провале сеанса получения медиапотоков
	/// </summary>
	[Serializable()]
	public class OnGetFrameStreamsInProgressException : DifferentPublishException
	{
        /// <summary>
        /// cStr.ip is read before the base constructor runs, so a null cStr throws
        /// NullReferenceException instead of building this exception. ip fills format slot 0 and
        /// memberName fills slot 1.
        /// </summary>
        public OnGetFrameStreamsInProgressException(ConString cStr, string memberName) : base(string.Format(ErrorMessages.OnGetFrameStreamsInProgressException, cStr.ip, memberName)) 
        {
            this.publishVariant = PublishVariants.LogError;
        }

        public OnGetFrameStreamsInProgressException(ConString cStr, string memberName, Exception inner) : base(string.Format(ErrorMessages.OnGetFrameStreamsInProgressException, cStr.ip, memberName), inner) 
        {
            this.publishVariant = PublishVariants.LogError;
        }

  
        /// <summary>
        /// The deserialization constructor only forwards to the base and does not assign
        /// publishVariant itself.
        /// </summary>
        protected OnGetFrameStreamsInProgressException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
