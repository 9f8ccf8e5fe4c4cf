/*
 * Internal, serializable exception for a folder where a clean for space could not be carried out.
 * The message names the folder and the clean type.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class UnableToCleanForSpaceException : BaseApplicationException
    {
        /// <summary>
        /// The AutoCleanType becomes text through SmallHelpMethods.TransformAutoCleanType before
        /// formatting; for example, usedSpace puts Messages.UsedSpaceClean in the second slot.
        /// </summary>
        public UnableToCleanForSpaceException(string folder, AutoCleanType cleanType)
             : base(String.Format(ErrorMessages.UnableToCleanForSpaceException, folder, SmallHelpMethods.TransformAutoCleanType(cleanType)))
        { }

        /// <summary>
        /// Same message as the first constructor, and the failure that stopped the clean is kept as
        /// the inner exception.
        /// </summary>
        public UnableToCleanForSpaceException(string folder, AutoCleanType cleanType, System.Exception inner)
             : base(String.Format(ErrorMessages.UnableToCleanForSpaceException, folder, SmallHelpMethods.TransformAutoCleanType(cleanType)), inner)
        { }

        protected UnableToCleanForSpaceException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
