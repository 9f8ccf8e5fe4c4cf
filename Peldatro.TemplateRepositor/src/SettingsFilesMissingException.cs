/*
 * Reports that no usable definition file exists for a model and firmware pair, formatting both
 * into the ErrorMessages.SettingsFilesMissingException text. The two public constructors set the
 * publish variant to writing to the event log. The deserialization constructor does not set it.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.TemplateRepositor
{
    [Serializable]
    public class SettingsFilesMissingException : DifferentPublishException
    {
        public SettingsFilesMissingException(string model, string firmware)
            : base(String.Format(ErrorMessages.SettingsFilesMissingException, model, firmware))
        {
            publishVariant = PublishVariants.WriteExceptionEventLog;
        }
        public SettingsFilesMissingException(string model, string firmware, Exception inner)
            : base(String.Format(ErrorMessages.SettingsFilesMissingException, model, firmware), inner)
        {
            publishVariant = PublishVariants.WriteExceptionEventLog;
        }
        protected SettingsFilesMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
