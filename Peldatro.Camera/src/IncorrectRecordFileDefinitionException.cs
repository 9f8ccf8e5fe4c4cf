/*
 * Formats the IncorrectRecordFileDefinitionException resource with a parameter name and the
 * connection's ip, and has no inner-exception overload.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class IncorrectRecordFileDefinitionException : BaseApplicationException
    {
        /// <summary>
        /// paramName fills the first placeholder and ip the second. connParams must be non-null
        /// because ip is read directly.
        /// </summary>
        public IncorrectRecordFileDefinitionException(string paramName, ConString connParams)
            : base(String.Format(ErrorMessages.IncorrectRecordFileDefinitionException, paramName, connParams.ip))
        { }

        protected IncorrectRecordFileDefinitionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
