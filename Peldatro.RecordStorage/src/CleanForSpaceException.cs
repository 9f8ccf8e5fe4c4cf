/*
 * Serializable exception for a clean meant to free space in a folder; the clean type comes in as
 * ready-made text, not as an AutoCleanType.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class CleanForSpaceException : BaseApplicationException
    {
        /// <summary>
        /// Formats CleanForFreeSpaceException with the folder in the first slot and the clean type
        /// text in the second, with no inner exception.
        /// </summary>
        public CleanForSpaceException(string folder, string cleanType)
             : base(string.Format(ErrorMessages.CleanForFreeSpaceException, folder, cleanType))
        { }

        public CleanForSpaceException(string folder, string cleanType, System.Exception inner)
             : base(string.Format(ErrorMessages.CleanForFreeSpaceException, folder, cleanType), inner)
        { }

        protected CleanForSpaceException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
