/*
 * Serializable exception for a failed automatic clean of a folder; its message comes from the
 * ErrorMessages.AutoCleanException template.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class AutoCleanException : BaseApplicationException
    {
        public AutoCleanException()
             : base(ErrorMessages.AutoCleanException)
        { }

        /// <summary>
        /// Fills the template's first slot with the folder and its second with the text
        /// SmallHelpMethods gives for the clean type, and keeps the cause as the inner exception.
        /// </summary>
        public AutoCleanException(string folder, AutoCleanType cleanType, System.Exception inner)
             : base(string.Format(ErrorMessages.AutoCleanException, folder, SmallHelpMethods.TransformAutoCleanType(cleanType)), inner)
        { }

        protected AutoCleanException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
