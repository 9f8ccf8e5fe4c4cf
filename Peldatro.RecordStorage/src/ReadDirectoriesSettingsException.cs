/*
 * Internal, serializable exception with the fixed ReadDirSettingsException message, thrown with or
 * without the error that stopped the directories settings from being read.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class ReadDirectoriesSettingsException : BaseApplicationException
    {
        public ReadDirectoriesSettingsException()
             : base(ErrorMessages.ReadDirSettingsException)
        { }

        public ReadDirectoriesSettingsException(System.Exception inner)
             : base(ErrorMessages.ReadDirSettingsException, inner)
        { }

        /// <summary>
        /// The runtime calls this to rebuild a serialized instance; all state handling is left to
        /// the base.
        /// </summary>
        protected ReadDirectoriesSettingsException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
