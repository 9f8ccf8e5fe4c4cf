using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;

namespace Peldatro.NSeries
{
    /// <summary>
    /// An exception thrown if the value of the video settings are not within the permissible value
    /// </summary>
    [Serializable()]
    public class ImageSettingsOutOfRangeException : DifferentPublishException
    {
        public ImageSettingsOutOfRangeException() : base() { }
        public ImageSettingsOutOfRangeException(System.String name) : base(string.Format(ErrorMessages.ImageSettingsOutOfRangeException, name)) { }
        public ImageSettingsOutOfRangeException(System.String name, Exception inner) : base(string.Format(ErrorMessages.ImageSettingsOutOfRangeException, name), inner) { }
        protected ImageSettingsOutOfRangeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
