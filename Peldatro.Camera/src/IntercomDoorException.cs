/*
 * Exception for intercom door errors; every constructor only forwards its arguments to the base
 * class, including the protected one that rebuilds the exception from serialized data.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable()]
    public class IntercomDoorException : BaseApplicationException
    {
        public IntercomDoorException()
        { }

        public IntercomDoorException(string message)
            : base(message)
        { }

        public IntercomDoorException(string message, Exception inner)
            : base(message, inner)
        { }

        protected IntercomDoorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
