/*
 * Public, serializable exception for low free space in a folder; LowDiskSpaceException is filled
 * with the folder, and the cause is required.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;
using Peldatro.RecordStorage;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class LowFreeSpaceException : BaseApplicationException
    {
        public LowFreeSpaceException(string folder, Exception inner)
            : base(String.Format(ErrorMessages.LowDiskSpaceException, folder), inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; it only passes on to the base.
        /// </summary>
        protected LowFreeSpaceException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
