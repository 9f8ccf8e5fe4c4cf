/*
 * Exception for a failure that happened while reporting an error from a named component. It chains
 * that failure and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class FatalErrorReportingException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="componentName">Имя компонента.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public FatalErrorReportingException(string componentName, Exception inner)
            : base(string.Format(ErrorMessages.FatalErrorReportingException, componentName), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected FatalErrorReportingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
