/*
 * Exception whose message is the ErrorMessages.AvaliblePresetButtonControllerGetDataException text
 * formatted with the connection's ip. It derives from BaseApplicationException and, unlike the
 * DifferentPublishException types, sets no publish variant. The protected constructor passes
 * serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AvaliblePresetButtonControllerGetDataException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read while the base constructor arguments
        /// are built.
        /// </summary>
        public AvaliblePresetButtonControllerGetDataException(ConString connParams)
            : base(String.Format(ErrorMessages.AvaliblePresetButtonControllerGetDataException,
                connParams.ip))
        {
        }

        public AvaliblePresetButtonControllerGetDataException(ConString connParams, 
            Exception inner)
            : base(String.Format(ErrorMessages.AvaliblePresetButtonControllerGetDataException,
                connParams.ip), inner)
        {
        }

        protected AvaliblePresetButtonControllerGetDataException(SerializationInfo info, 
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
