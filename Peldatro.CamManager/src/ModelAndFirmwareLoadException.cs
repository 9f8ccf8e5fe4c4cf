/*
 * Exception for a device whose model and firmware data could not be loaded. Its message comes from
 * formatting a resource template with the connection's ip, and both public constructors set the
 * publish variant to IgnoreSendData.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.CamManager
{
    /// <summary>
    /// Data about device is not loaded
    /// </summary>
    [Serializable]
    public class ModelAndFirmwareLoadException : DifferentPublishException
    {
        
        /// <summary>
        /// connectionParams must not be null, because its ip is read while the message is built.
        /// </summary>
        public ModelAndFirmwareLoadException(ConString connectionParams)
            : base(string.Format(ErrorMessages.ModelAndFirmwareLoadException, connectionParams.ip))
        {
            this.publishVariant = PublishVariants.IgnoreSendData;
        }

        public ModelAndFirmwareLoadException(ConString connectionParams, Exception inner)
            : base(string.Format(ErrorMessages.ModelAndFirmwareLoadException, connectionParams.ip), inner)
        {
            this.publishVariant = PublishVariants.IgnoreSendData;
        }

        /// <summary>
        /// Rebuilds a serialized instance; this constructor does not set the publish variant
        /// itself.
        /// </summary>
        protected ModelAndFirmwareLoadException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
