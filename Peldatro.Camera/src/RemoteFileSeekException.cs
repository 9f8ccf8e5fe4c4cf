/*
 * Exception for a failed seek inside a remote file being read. Two forms include the device error
 * code and one omits it; every public constructor sets LogError.
 */
using System;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее в случае неудачного перемещения по потоку чтения файла на удаленном хранилище
    /// </summary>
    [Serializable()]
    public class RemoteFileSeekException : DifferentPublishException
    {
        /// <summary>
        /// err fills slot 2 through ToString, after cameraIP and fileName, and no cause is
        /// attached.
        /// </summary>
        public RemoteFileSeekException(string cameraIP, string fileName, HHERR_CODE err)
            : base(string.Format(ErrorMessages.RemoteFileSeekException, cameraIP, fileName, err.ToString()))
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Produces the same message as the overload above, with the cause kept as the inner
        /// exception.
        /// </summary>
        public RemoteFileSeekException(string cameraIP, string fileName, HHERR_CODE err, Exception inner)
            : base(string.Format(ErrorMessages.RemoteFileSeekException, cameraIP, fileName, err.ToString()), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        /// <summary>
        /// Overload for seeks that fail without an error code. Because inner is optional, a call
        /// with only ip and fileName resolves here, while a call that passes an HHERR_CODE resolves
        /// to one of the overloads above.
        /// </summary>
        public RemoteFileSeekException(string ip, string fileName, Exception inner = null)
            : base(string.Format(ErrorMessages.RemoteFileSeekExceptionNoCode, ip, fileName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected RemoteFileSeekException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
