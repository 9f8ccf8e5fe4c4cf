/*
 * InvalidOperationException with a fixed CommonErrorMessages text, raised when an operation is
 * started while it is already running.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;

namespace Peldatro
{
    [Serializable]
    public class OperationAlreadyRunningException : InvalidOperationException
    {
        /// <summary>
        /// No constructor takes an inner exception or any detail, so the message never varies.
        /// </summary>
        public OperationAlreadyRunningException() : base(CommonErrorMessages.OperationAlreadyRunning) { }
        protected OperationAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
