/*
 * Defines the exceptions raised around asynchronous record loading, backup, adding virtual cameras
 * and refreshing data. Each takes its message from the matching string in the ErrorMessages
 * resource class, sometimes inserting a camera address or method name with String.Format, and
 * wraps the causing exception as inner. Most derive from DifferentPublishException, and two of
 * them also switch the publishing variant to OnlyGUIOrConsole. Every type has the protected
 * serialization constructor that a [Serializable] exception needs to be rebuilt from
 * SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.RecordFileStreamBase;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.IPVisorMultiplayer
{
    [Serializable]
    public class AsyncFileLoaderProgressSubscriberException : DifferentPublishException
    {
        /// <summary>
        /// Reports a failure in a progress subscriber's delegate for one camera. cStr.ip and
        /// methodName are the only two format arguments, so a template placeholder beyond {1} would
        /// make String.Format throw FormatException.
        /// </summary>
        public AsyncFileLoaderProgressSubscriberException(
            VideoSource.ConString cStr,
            string methodName,
            Exception inner
        ) :
            base(String.Format(Peldatro.IPVisorMultiplayer.ErrorMessages.AsyncFileLoaderProgressSubscriberException,
                cStr.ip,
                methodName),
                inner)
        {
        }

        /// <summary>
        /// Needed for deserialization; it defers entirely to the base and sets nothing of its own.
        /// </summary>
        protected AsyncFileLoaderProgressSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    [Serializable]
    public class AsyncFileLoaderCompleteSubscriberException : DifferentPublishException
    {
        /// <summary>
        /// Used for a completion subscriber, where only the method name is passed, so the template
        /// may use {0} alone.
        /// </summary>
        public AsyncFileLoaderCompleteSubscriberException(
            string methodName,
            Exception inner
        ) :
            base(String.Format(Peldatro.IPVisorMultiplayer.ErrorMessages.AsyncFileLoaderCompleteSubscriberException,
                methodName),
                inner)
        {
        }

        protected AsyncFileLoaderCompleteSubscriberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class AsyncFileLoaderPrepareTasksException : DifferentPublishException
    {
        /// <summary>
        /// The resource text is used verbatim with no String.Format call, so braces in it are not
        /// treated as placeholders.
        /// </summary>
        public AsyncFileLoaderPrepareTasksException(
            Exception inner
        ) :
            base(Peldatro.IPVisorMultiplayer.ErrorMessages.AsyncFileLoaderPrepareTasksException,
                inner)
        {
        }

        protected AsyncFileLoaderPrepareTasksException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class AsyncFileLoaderStartTasksException : DifferentPublishException
    {
        public AsyncFileLoaderStartTasksException(
            Exception inner
        ) :
            base(Peldatro.IPVisorMultiplayer.ErrorMessages.AsyncFileLoaderStartTasksException,
                inner)
        {
        }

        protected AsyncFileLoaderStartTasksException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class AsyncFileLoaderCameraSearchException : DifferentPublishException
    {
        /// <summary>
        /// Raised per camera when its record search command fails; only the camera's ip is
        /// formatted into the message.
        /// </summary>
        public AsyncFileLoaderCameraSearchException(
            VideoSource.ConString cStr,
            Exception inner
        ) :
            base(String.Format(Peldatro.IPVisorMultiplayer.ErrorMessages.AsyncFileLoaderCameraSearchException,
                cStr.ip),
                inner)
        {
            // Runs after the base constructor, so it overrides whatever publishVariant the base
            // set and selects the OnlyGUIOrConsole variant.
            this.publishVariant = PublishVariants.OnlyGUIOrConsole;
        }

        protected AsyncFileLoaderCameraSearchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Derives from BaseApplicationException instead, so it has no publishVariant to set. It also
    /// offers a parameterless form that carries the message alone.
    /// </summary>
    [Serializable]
    public class BackupOperationException : BaseApplicationException
    {
        public BackupOperationException()
            : base(Peldatro.IPVisorMultiplayer.ErrorMessages.BackupOperationException)
        {
        }

        public BackupOperationException(Exception inner)
            : base(Peldatro.IPVisorMultiplayer.ErrorMessages.BackupOperationException, inner)
        {
        }

        protected BackupOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class AddVirtualCamerasException : BaseApplicationException
    {
        public AddVirtualCamerasException(Exception inner)
            : base(Peldatro.IPVisorMultiplayer.ErrorMessages.AddVirtualCamerasException, inner)
        {
        }

        protected AddVirtualCamerasException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class RefreshCurrentDataException : DifferentPublishException
    {
        public RefreshCurrentDataException(Exception inner)
            : base(Peldatro.IPVisorMultiplayer.ErrorMessages.RefreshCurrentDataException, inner)
        {
            // As with the camera search exception, this assignment follows base construction; the
            // serialization constructor below does not repeat it.
            this.publishVariant = PublishVariants.OnlyGUIOrConsole;
        }

        protected RefreshCurrentDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
