/*
 * Exception whose message is the ErrorMessages.AddCameraToFinderListException text with the given
 * ip filled in. Both public constructors mark it for DisplayError publishing and differ only in
 * carrying an inner exception. The protected constructor is the serialization hook and passes its
 * data straight to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class AddCameraToFinderListException : DifferentPublishException
    {
        public AddCameraToFinderListException(string ip)
            : base(String.Format(ErrorMessages.AddCameraToFinderListException, ip))
        {
            // The publish variant is set after the base constructor runs, so it replaces whatever
            // the base class chose.
            this.publishVariant = PublishVariants.DisplayError;
        }

        public AddCameraToFinderListException(string ip, Exception inner)
            : base(String.Format(ErrorMessages.AddCameraToFinderListException, ip), inner)
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        protected AddCameraToFinderListException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
