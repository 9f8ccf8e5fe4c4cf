/*
 * Serializable exception for lost files in a folder that could not be registered. The folder fills
 * the RegisterLostFilesException template.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class RegisterLostFilesException : BaseApplicationException
    {
        /// <summary>
        /// Use this constructor when there is no underlying exception to attach.
        /// </summary>
        public RegisterLostFilesException(string folder)
             : base(string.Format(ErrorMessages.RegisterLostFilesException, folder))
        { }

        /// <summary>
        /// Same message as above, and the cause is kept as the inner exception.
        /// </summary>
        public RegisterLostFilesException(string folder, System.Exception inner)
             : base(string.Format(ErrorMessages.RegisterLostFilesException, folder), inner)
        { }

        protected RegisterLostFilesException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
