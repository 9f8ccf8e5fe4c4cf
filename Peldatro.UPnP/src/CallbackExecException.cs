using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.UPnP
{
    /// <summary>
    /// An exception thrown by a handler of a search event; the handler's exception is the inner one.
    /// </summary>
    [Serializable()]
    public class CallbackExecException : BaseApplicationException
    {
        public CallbackExecException(Exception inner) : base("A search event handler failed: " + inner.Message, inner)
        {
        }

        protected CallbackExecException(System.Runtime.Serialization.SerializationInfo info,
                                System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
