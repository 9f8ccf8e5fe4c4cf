/*
 * Exception for an unexpected device response during a firmware update. Both public constructors
 * fill the localized template with the file name and the camera's IP, then select the SendInfo
 * publish variant; one of them also keeps the causing exception. A null connParams puts an empty
 * string in the IP slot, and a null ip renders as empty text too, because string.Format prints
 * null arguments that way. The serialization constructor only defers to the base.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Runtime.Serialization;
	using Peldatro.DifferentPublishExceptions;
	using VideoSource;

	/// <summary>
	/// Одна из согласующих система команд дала неожиданный ответ для обновления прошивки {0} на устройстве IP ={1}.
	/// </summary>
	/// <remarks>
	/// Используется DifferentPublishException.
	/// </remarks>
	[Serializable]
    public class FirmwareUpdateResponseException : DifferentPublishException
    {
        /// <summary>
        /// Initializes a new instance of the FirmwareUpdateResponseException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="connParams">Адрес камеры</param>
		public FirmwareUpdateResponseException(string file, ConString connParams)
            : base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? string.Empty : connParams.ip))
        {
            // Set in both public constructors, so the two message variants publish the same way.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the FirmwareUpdateResponseException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="connParams">Адрес камеры</param>
        /// <param name="inner">Inner exception.</param>
		public FirmwareUpdateResponseException(string file, ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? string.Empty : connParams.ip), inner)
        {
            // Mirrors the two-argument constructor; only the stored inner exception differs.
            this.publishVariant = PublishVariants.SendInfo;
        }

        /// <summary>
        /// Initializes a new instance of the FirmwareUpdateResponseException class with a specified error message and serialized data.
        /// </summary>
        /// <param name="info">Serialization data.</param>
        /// <param name="context">Context of serialization data.</param>
        protected FirmwareUpdateResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
