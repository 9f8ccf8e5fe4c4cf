/*
 * Exception that always wraps an inner exception, since no constructor without one exists. Its
 * message is ErrorMessages.AllDevicesSeriesFindException with the CamType value deviceSeries
 * written in by String.Format, and it is marked for DisplayError publishing.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AllDevicesSeriesFindException : DifferentPublishException
    {
        public AllDevicesSeriesFindException(CamType deviceSeries, Exception inner)
            : base(String.Format(ErrorMessages.AllDevicesSeriesFindException, deviceSeries), inner)
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        protected AllDevicesSeriesFindException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
