/*
 * Exception whose message is the ErrorMessages.BeingCurrentlyUpgradedException text formatted with
 * the connection's ip. It derives from BaseApplicationException and sets no publish variant. The
 * protected constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class BeingCurrentlyUpgradedException : BaseApplicationException
    {
        /// <summary>
        /// connParams must not be null, because its ip is read while the base constructor arguments
        /// are built.
        /// </summary>
        public BeingCurrentlyUpgradedException(ConString connParams)
            : base(String.Format(ErrorMessages.BeingCurrentlyUpgradedException,
                connParams.ip))
        { }

        public BeingCurrentlyUpgradedException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.BeingCurrentlyUpgradedException,
                connParams.ip), inner)
        { }

        protected BeingCurrentlyUpgradedException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
