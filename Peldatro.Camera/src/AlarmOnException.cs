/*
 * Formats the alarm-on message for a camera. Two constructors use AlarmOnException with the ip
 * alone, and a third uses AlarmTOnException with the ip and an alarm type. Every public
 * constructor sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AlarmOnException : DifferentPublishException
    {
        /// <summary>
        /// connParams must be non-null, since ip is read unguarded.
        /// </summary>
        public AlarmOnException(ConString connParams)
            : base(String.Format(ErrorMessages.AlarmOnException, connParams.ip))
        { publishVariant = PublishVariants.Global; }
        
        public AlarmOnException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.AlarmOnException, connParams.ip), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// alarmType fills the second placeholder of the AlarmTOnException resource, after the ip.
        /// A null alarmType formats as an empty string.
        /// </summary>
        public AlarmOnException(ConString connParams, string alarmType, Exception inner)
            : base(String.Format(ErrorMessages.AlarmTOnException, connParams.ip, alarmType), inner)
        { publishVariant = PublishVariants.Global; }


        protected AlarmOnException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
