/*
 * Reports a parameter whose stored content cannot be turned into a settings description,
 * formatting the parameter name into the ErrorMessages.ParameterContentException text. All three
 * constructors, the deserialization one included, set the publish variant to writing to the event
 * log.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.TemplateRepositor
{
    [Serializable]
    public class ParameterContentException : DifferentPublishException
    {
        public ParameterContentException(string name)
            : base(String.Format(ErrorMessages.ParameterContentException, name))
        {
            publishVariant = PublishVariants.WriteExceptionEventLog;
        }
        public ParameterContentException(string name, Exception inner)
            : base(String.Format(ErrorMessages.ParameterContentException, name), inner)
        {
            publishVariant = PublishVariants.WriteExceptionEventLog;
        }
        protected ParameterContentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            publishVariant = PublishVariants.WriteExceptionEventLog;
        }
    }
}
