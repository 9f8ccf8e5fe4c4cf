using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Net
{
	/// <summary> Exception for signalling wrong format of request data. </summary>
	[Serializable]
	public class RequestDataWrongFormatException : DifferentPublishException
	{
        private static int descriptionOrDataMaxLength = 1000;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="request"> HTTP-request</param>
        /// <param name="descriptionOrData">   Text description or HTTP-response data</param>
        /// <param name="inner"> (Optional) Inner exception</param>
        public RequestDataWrongFormatException(object request, string descriptionOrData, Exception inner = null)
            : base(string.Format(ErrorMessages.RequestDataWrongFormatException, request,
                                 descriptionOrData.Length <= descriptionOrDataMaxLength
                                     ? descriptionOrData
                                     : descriptionOrData.Substring(0, descriptionOrDataMaxLength - 3) + "..."), inner)
		{
            publishVariant = PublishVariants.FailureAudit;
		}

		/// <summary>
		/// Deserialization contructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected RequestDataWrongFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
