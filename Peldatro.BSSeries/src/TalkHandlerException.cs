/*
 * Two serializable exception types report failures in a talk handler and in its disposal. Each
 * puts the connection's ip into a message template from ErrorMessages and sets publishVariant to
 * PublishFrmEvent.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSSeries
{
    [Serializable]
    public class TalkHandlerException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams formats an empty string into the message, so no null reference is
        /// raised. The publishVariant assignment runs after the base constructor, so it replaces
        /// any value the base sets.
        /// </summary>
        public TalkHandlerException(VideoSource.ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip))
        {
            publishVariant = PublishVariants.PublishFrmEvent;
        }
        public TalkHandlerException(VideoSource.ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerException, connParams == null ? "" : connParams.ip), inner)
        {
            publishVariant = PublishVariants.PublishFrmEvent;
        }
        /// <summary>
        /// Deserialization constructor; it leaves publishVariant to whatever base(info, context)
        /// restores.
        /// </summary>
        protected TalkHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class TalkHandlerDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Same null handling and publish variant as TalkHandlerException, but uses the dispose
        /// message template.
        /// </summary>
        public TalkHandlerDisposeException(VideoSource.ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip))
        {
            publishVariant = PublishVariants.PublishFrmEvent;
        }
        public TalkHandlerDisposeException(VideoSource.ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip), inner)
        {
            publishVariant = PublishVariants.PublishFrmEvent;
        }
        protected TalkHandlerDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
