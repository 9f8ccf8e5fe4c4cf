/*
 * Defines the exception types the joystick code publishes, each taking its message from localized
 * resources. Most pass a fixed ErrorMessages text to BaseApplicationException, optionally with the
 * inner exception that caused it. ExecuteCommandException and
 * LoadingJoystickButtonSettingsException instead build a formatted message from the values they
 * are given. Every type is marked serializable and keeps a protected constructor taking
 * SerializationInfo and StreamingContext, which serialization uses to rebuild an instance.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.JoystickManagement
{
    [Serializable]
    public class JoystickListReceptionException : BaseApplicationException
    {
        public JoystickListReceptionException()
            : base(ErrorMessages.JoystickListReceptionException)		{}
        public JoystickListReceptionException(Exception inner) 
            : base(ErrorMessages.JoystickListReceptionException, inner) {}
        protected JoystickListReceptionException(SerializationInfo info, StreamingContext context)
            : base(info, context)										{}
    }

    [Serializable]
    public class JoystickConnectionException : BaseApplicationException
    {
        public JoystickConnectionException()
            : base(ErrorMessages.JoystickConnectionException)			{}
        /// <summary>
        /// Keeps the original failure as the inner exception; JoystickController uses this form
        /// when a connect attempt throws.
        /// </summary>
        public JoystickConnectionException(Exception inner) 
            : base(ErrorMessages.JoystickConnectionException, inner)	{}
        protected JoystickConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)										{}
    }


    [Serializable]
    public class JoystickDisconnectionException : BaseApplicationException
    {
        public JoystickDisconnectionException()
            : base(ErrorMessages.JoystickDisconnectionException)		{}
        /// <summary>
        /// JoystickController uses this form when disposing the device throws.
        /// </summary>
        public JoystickDisconnectionException(Exception inner) 
            : base(ErrorMessages.JoystickDisconnectionException, inner) {}
        protected JoystickDisconnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)										{}
    }

    [Serializable]
    public class JoystickStateReceptionException : BaseApplicationException
    {
        public JoystickStateReceptionException()
            : base(ErrorMessages.JoystickStateReceptionException)		{}
        public JoystickStateReceptionException(Exception inner) 
            : base(ErrorMessages.JoystickStateReceptionException, inner){}
        protected JoystickStateReceptionException(SerializationInfo info, StreamingContext context)
            : base(info, context)										{}
    }


    [Serializable]
    public class JoystickAcquireException : BaseApplicationException
    {
        public JoystickAcquireException()
            : base(ErrorMessages.JoystickAcquireException)				{}
        public JoystickAcquireException(Exception inner) 
            : base(ErrorMessages.JoystickAcquireException, inner)		{}
        protected JoystickAcquireException(SerializationInfo info, StreamingContext context)
            : base(info, context)										{}
    }

    /// <summary>
    /// The message format is read once, when the type is initialized, from the ErrorMessages
    /// resources located by this type's namespace, under the name ExecuteCommandException.
    /// </summary>
    [Serializable]
    public class ExecuteCommandException : BaseApplicationException
    {
        // Define the default error message.
        private static readonly String errorMessage = new System.Resources.ResourceManager(
            typeof(ExecuteCommandException).Namespace + ".ErrorMessages",
            System.Reflection.Assembly.GetAssembly(typeof(ExecuteCommandException))).GetString("ExecuteCommandException");

        /// <summary>
        /// Each value is wrapped in square brackets before formatting, so a commandText of abc
        /// appears as [abc] in the message.
        /// </summary>
        public ExecuteCommandException(String commandText, String connectionString)
            : base(String.Format(errorMessage, "[" + commandText + "]", "[" + connectionString + "]"))	{}

        public ExecuteCommandException(String commandText, String connectionString, Exception inner)
            : base(String.Format(errorMessage, "[" + commandText + "]", "[" + connectionString + "]"), inner)	{}

        protected ExecuteCommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)                                                                           {}
    }


    /// <summary>
    /// Every constructor marks the instance as a warning for the publisher, including the one used
    /// by deserialization.
    /// </summary>
    [Serializable]
    public class LoadingJoystickButtonSettingsException : DifferentPublishException
    {
        /// <summary>
        /// The format receives value first and buttonName second, matching the resource text where
        /// {0} is the value and {1} is the button name. For buttonName Lamp and value x, that part
        /// reads value = [x] in buttonName = [Lamp].
        /// </summary>
        public LoadingJoystickButtonSettingsException(String buttonName, String value)
            : base(String.Format(ErrorMessages.LoadingJoystickButtonSettingsException, value, buttonName)) { publishVariant = PublishVariants.Warning; }


        public LoadingJoystickButtonSettingsException(String buttonName, String value, Exception inner)
            : base(String.Format(ErrorMessages.LoadingJoystickButtonSettingsException, value, buttonName), inner) { publishVariant = PublishVariants.Warning; }


        protected LoadingJoystickButtonSettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { publishVariant = PublishVariants.Warning; }
    }
}
