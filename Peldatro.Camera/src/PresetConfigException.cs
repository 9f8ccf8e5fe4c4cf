/*
 * Formats the PresetConfigException resource with the connection's ip and raises it as a
 * BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class PresetConfigException : BaseApplicationException
    {
        /// <summary>
        /// connParams must be non-null, since ip is dereferenced while the message is built.
        /// </summary>
        public PresetConfigException(ConString connParams)
            : base(String.Format(ErrorMessages.PresetConfigException, connParams.ip))
        { }

        public PresetConfigException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.PresetConfigException, connParams.ip), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected PresetConfigException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
