/*
 * Defines exception types published through the DifferentPublishException base. Each takes its
 * message text from the ErrorMessages resources and chooses how it is published. Read, save,
 * view-model and input-language errors show a message box, while command execution and can-execute
 * errors are published silently. Each type also has a serialization constructor so it can be
 * restored from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.HotKeysManagement
{
    [Serializable]
    public class UserShortcutsReadingException : DifferentPublishException
    {
        /// <summary>
        /// Wraps the error raised while loading the user shortcuts.
        /// </summary>
        public UserShortcutsReadingException(Exception inner) : base(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.UserShortcutsReadingException, inner)
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }

        protected UserShortcutsReadingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SaveChangedCommandsException : DifferentPublishException
    {
        public SaveChangedCommandsException(Exception inner) : base(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.SaveChangedCommandsException, inner)
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }

        public SaveChangedCommandsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidViewModelException : DifferentPublishException
    {
        /// <summary>
        /// Formats the message with the view-model type and then the window type; no inner
        /// exception is kept.
        /// </summary>
        public InvalidViewModelException(Type vmType, Type windowType) : base(string.Format(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.InvalidViewModelException, vmType, windowType))
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }

        public InvalidViewModelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CommandExecutionException : DifferentPublishException
    {
        /// <summary>
        /// The message is formatted with the command name and its numeric type, in that order.
        /// </summary>
        public CommandExecutionException(string name, int id, Exception inner) : base(string.Format(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.CommandExecuteException, name, id), inner)
        {
            publishVariant = PublishVariants.Silently;
        }

        public CommandExecutionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CommandCanExecuteException : DifferentPublishException
    {
        /// <summary>
        /// Uses the same name-and-type formatting as CommandExecutionException.
        /// </summary>
        public CommandCanExecuteException(string name, int id, Exception inner) : base(string.Format(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.CommandCanExecuteException, name, id), inner)
        {
            publishVariant = PublishVariants.Silently;
        }

        public CommandCanExecuteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CheckInputLanguageException : DifferentPublishException
    {
        /// <summary>
        /// Wraps a failure raised while checking the input language.
        /// </summary>
        public CheckInputLanguageException(Exception inner) : base(Peldatro.HotKeysManagement.Exceptions.ErrorMessages.CheckInputLanguageExceptionMessage, inner)
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }

        public CheckInputLanguageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
