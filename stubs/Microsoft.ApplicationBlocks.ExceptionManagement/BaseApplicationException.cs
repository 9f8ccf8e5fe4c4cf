// Stand-in for Microsoft's Exception Management Application Block, which no registry serves:
// the base exception class that the project's exceptions derive from.
using System;
using System.Runtime.Serialization;

namespace Microsoft.ApplicationBlocks.ExceptionManagement
{
    [Serializable]
    public class BaseApplicationException : ApplicationException
    {
        public BaseApplicationException() { }

        public BaseApplicationException(string message) : base(message) { }

        public BaseApplicationException(string message, Exception inner) : base(message, inner) { }

        protected BaseApplicationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
