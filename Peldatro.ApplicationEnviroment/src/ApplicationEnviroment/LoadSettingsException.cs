using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ApplicationEnviroment
{
    /// <summary>
    /// The client settings could not be loaded from the settings database.
    /// </summary>
    [Serializable]
    public class LoadSettingsException : BaseApplicationException
    {
        public LoadSettingsException(Exception inner) : base("Loading the application settings failed.", inner) { }

        protected LoadSettingsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
