/*
 * Reports a missing settings folder with the fixed ErrorMessages.SettingsFolderMissingException
 * text. It derives straight from BaseApplicationException and sets no publish variant; the
 * constructors only pass the message and any inner exception through.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.TemplateRepositor
{
    [Serializable]
    public class SettingsFolderMissingException : BaseApplicationException
    {
        public SettingsFolderMissingException() : base(ErrorMessages.SettingsFolderMissingException)
        {
        }
        public SettingsFolderMissingException(Exception inner)
            : base(ErrorMessages.SettingsFolderMissingException, inner)
        {
        }
        protected SettingsFolderMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
