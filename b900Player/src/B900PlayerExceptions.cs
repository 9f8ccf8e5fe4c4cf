/*
 * Defines the exception types the player code raises or publishes, each a serializable type whose
 * message comes from the shared ErrorMessages resource. Each type can optionally carry the
 * underlying exception as its inner exception. Five derive from BaseApplicationException, and the
 * player wraps caught failures in three of them before publishing: the Dispose, change-state and
 * play-window exceptions. The YUV callback type instead derives from DifferentPublishException and
 * sets a publish variant.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace b900Player
{
    /// <summary>
    /// Wraps any failure in the player's Dispose other than an access violation, with the original
    /// cause kept as the inner exception.
    /// </summary>
    [Serializable]
    public class b900PlayerDisposeException : BaseApplicationException
    {
        public b900PlayerDisposeException()
            : base(ErrorMessages.b900PlayerDisposeException)
        {
        }

        public b900PlayerDisposeException(Exception inner)
            : base(ErrorMessages.b900PlayerDisposeException, inner)
        {
        }

        /// <summary>
        /// The protected (info, context) constructor is the standard hook for deserializing a
        /// [Serializable] exception; it restores state through the base.
        /// </summary>
        protected b900PlayerDisposeException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class b900PlayerChangeStateException : BaseApplicationException
    {
        /// <summary>
        /// playerState is formatted into the shared message text; the player passes "pause" or
        /// "resume".
        /// </summary>
        public b900PlayerChangeStateException(string playerState)
            : base(String.Format(ErrorMessages.b900PlayerChangeStateException, playerState))
        {
        }

        public b900PlayerChangeStateException(string playerState, Exception inner)
            : base(String.Format(ErrorMessages.b900PlayerChangeStateException, playerState), inner)
        {
        }

        protected b900PlayerChangeStateException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Published by SetPlayWndInvoke when initializing the player, setting the display window or
    /// opening the stream fails with anything other than an access violation.
    /// </summary>
    [Serializable]
    public class b900PlayerPlayWndSetException : BaseApplicationException
    {
        public b900PlayerPlayWndSetException()
            : base(ErrorMessages.b900PlayerPlayWndSetException)
        {
        }

        public b900PlayerPlayWndSetException(Exception inner)
            : base(ErrorMessages.b900PlayerPlayWndSetException, inner)
        {
        }

        protected b900PlayerPlayWndSetException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class b900PlayerSDKInitException : BaseApplicationException
    {
        public b900PlayerSDKInitException()
            : base(ErrorMessages.b900PlayerSDKInitException)
        {
        }

        public b900PlayerSDKInitException(Exception inner)
            : base(ErrorMessages.b900PlayerSDKInitException, inner)
        {
        }

        protected b900PlayerSDKInitException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class b900FramePlayException : BaseApplicationException
    {
        public b900FramePlayException()
            : base(ErrorMessages.b900FramePlayException)
        {
        }

        public b900FramePlayException(Exception inner)
            : base(ErrorMessages.b900FramePlayException, inner)
        {
        }

        protected b900FramePlayException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class b900YUVDataCallBacksException : DifferentPublishException
    {
        public b900YUVDataCallBacksException()
            : base(ErrorMessages.b900YUVDataCallBacksException)
        {
            // Both message constructors set publishVariant to AllExceptType, while the
            // deserialization constructor leaves it to the base.
            publishVariant = PublishVariants.AllExceptType;
        }

        public b900YUVDataCallBacksException(Exception inner)
            : base(ErrorMessages.b900YUVDataCallBacksException, inner)
        {
            publishVariant = PublishVariants.AllExceptType;
        }

        protected b900YUVDataCallBacksException
            (
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
