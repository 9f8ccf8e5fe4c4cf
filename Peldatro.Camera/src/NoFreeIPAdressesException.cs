using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// This exception is thrown when NetworkInterface in PELDATRO.Camera.CamControlQuartz2Cams is unable to obtain IP Address
    /// </summary>
    [Serializable()]
    public class NoFreeIPAdressesException : BaseApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the NoFreeIPAdressesException class with a default message
        /// </summary>
        public NoFreeIPAdressesException()
            : base(ErrorMessages.NoFreeIPAdressesException)
        { }

        /// <summary>
        /// Initializes a new instance of the NoFreeIPAdressesException class with a default message and a reference to the inner exception that is the cause of this exception
        /// </summary>
        /// <param name="inner">Reference to the inner exception that is the cause of this exception</param>
        public NoFreeIPAdressesException(Exception inner)
            : base(ErrorMessages.NoFreeIPAdressesException, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the NoFreeIPAdressesException class with serialized data
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination</param>
        protected NoFreeIPAdressesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
