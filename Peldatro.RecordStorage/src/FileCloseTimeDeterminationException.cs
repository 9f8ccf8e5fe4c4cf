/*
 * Public, serializable exception for a file whose close time could not be determined. It derives
 * from DifferentPublishException, not BaseApplicationException, so it carries a publishVariant.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class FileCloseTimeDeterminationException : DifferentPublishException
    {
        /// <summary>
        /// Each public constructor sets publishVariant to publishAll once the base constructor has
        /// run, and builds the message from the file name.
        /// </summary>
        public FileCloseTimeDeterminationException(string fileName)
            : base(String.Format(ErrorMessages.FileCloseTimeDeterminationException, fileName))
        { publishVariant = PublishVariants.publishAll; }

        public FileCloseTimeDeterminationException(string fileName, System.Exception inner)
            : base(String.Format(ErrorMessages.FileCloseTimeDeterminationException, fileName), inner)
        { publishVariant = PublishVariants.publishAll; }

        /// <summary>
        /// Deserialization constructor: it only calls the base and does not set publishVariant
        /// itself.
        /// </summary>
        protected FileCloseTimeDeterminationException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
