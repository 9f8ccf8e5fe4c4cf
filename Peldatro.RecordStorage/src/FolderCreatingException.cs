/*
 * Public, serializable exception for a folder that could not be created; FolderNotCreated is
 * filled with the folder name first and the camera name second.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class FolderCreatingException : BaseApplicationException
    {
        /// <summary>
        /// The only public constructor, so the caller must supply the causing exception.
        /// </summary>
        public FolderCreatingException(string folderName, string cameraName, System.Exception inner)
            : base(String.Format(ErrorMessages.FolderNotCreated, folderName, cameraName), inner)
        { }

        protected FolderCreatingException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
