/*
 * Exception for a failed start of two-way audio. Beyond the message, it carries a flag telling
 * callers whether talk mode was already running.
 */
using System;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее при старте процесса обработки двухсторонней связи
    /// </summary>
    [Serializable()]
    public class TalkInitException : DifferentPublishException
    {
        /// <summary>
        /// Режим двухсторонней связи уже запущен
        /// </summary>
        public bool IsTalkModeBusy { get; protected set; }

        /// <summary>
        /// isTalkModeBusy defaults to false. The flag is only stored in IsTalkModeBusy and does not
        /// appear in the message text, so handlers must read the property to see it.
        /// </summary>
        public TalkInitException(ConString connParams, bool isTalkModeBusy = false)
            : base(string.Format(ErrorMessages.TalkInitException, connParams.ip))
        {
            this.publishVariant = PublishVariants.LogError;
            this.IsTalkModeBusy = isTalkModeBusy;
        }

        public TalkInitException(ConString connParams, Exception inner, bool isTalkModeBusy = false)
            : base(string.Format(ErrorMessages.TalkInitException, connParams.ip), inner)
        {
            this.publishVariant = PublishVariants.LogError;
            this.IsTalkModeBusy = isTalkModeBusy;
        }

        /// <summary>
        /// This class neither writes nor reads IsTalkModeBusy during serialization; only the base
        /// state is restored here.
        /// </summary>
        protected TalkInitException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
