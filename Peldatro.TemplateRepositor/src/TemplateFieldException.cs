/*
 * Reports a template field that could not be indexed, formatting the field name into the
 * ErrorMessages.TemplateFieldException text. Both load methods throw it when a Parameters
 * element's Name cannot be added to their lookup, such as a repeated name.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.TemplateRepositor
{
    [Serializable]
    public class TemplateFieldException : BaseApplicationException
    {
        public TemplateFieldException(string name)
            : base(String.Format(ErrorMessages.TemplateFieldException, name))
        {
        }
        public TemplateFieldException(string name, Exception inner)
            : base(String.Format(ErrorMessages.TemplateFieldException, name), inner)
        {
        }
        protected TemplateFieldException(SerializationInfo info, StreamingContext context)  : base(info, context)
        {
        }
    }
}
