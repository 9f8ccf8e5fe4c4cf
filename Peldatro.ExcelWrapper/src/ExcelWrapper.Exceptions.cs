/*
 * Defines the exceptions that the Excel report wrapper throws when it fails to set up, open or
 * call into a workbook. Each type takes its message text from ErrorMessages, and the types that
 * take a name format it into that message with string.Format. Every type also has a protected
 * serialization constructor so that it round-trips under [Serializable].
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ExcelWrapper
{
    /// <summary>
    /// Thrown by the ReportBase constructor when the report name is empty or only whitespace.
    /// </summary>
    [Serializable]
    public class ReportTemplateFolderNotDefinedException : BaseApplicationException
    {
        public ReportTemplateFolderNotDefinedException()
            : base(ErrorMessages.ReportTemplateFolderNotDefinedException)
        {
        }

        public ReportTemplateFolderNotDefinedException(Exception inner)
            : base(ErrorMessages.ReportTemplateFolderNotDefinedException, inner)
        {
        }

        /// <summary>
        /// The runtime uses this signature to rebuild the exception during deserialization, so keep
        /// it when adding state.
        /// </summary>
        protected ReportTemplateFolderNotDefinedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Thrown by the ReportBase constructor when a non-blank template path does not exist on disk.
    /// </summary>
    [Serializable]
    public class ReportTemplateNotFoundException : BaseApplicationException
    {
        /// <summary>
        /// The message is built by formatting templateName into the ErrorMessages text.
        /// </summary>
        public ReportTemplateNotFoundException(string templateName)
            : base(string.Format(ErrorMessages.ReportTemplateNotFoundException, templateName))
        {
        }

        public ReportTemplateNotFoundException(string templateName, Exception inner)
            : base(string.Format(ErrorMessages.ReportTemplateNotFoundException, templateName), inner)
        {
        }

        protected ReportTemplateNotFoundException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Takes no name, so its message is the same fixed text for every failure.
    /// </summary>
    [Serializable]
    public class ExcelCallException : BaseApplicationException
    {
        public ExcelCallException()
            : base(ErrorMessages.ExcelCallException)
        {
        }

        public ExcelCallException(Exception inner)
            : base(ErrorMessages.ExcelCallException, inner)
        {
        }

        protected ExcelCallException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// ReportEPPlus.OpenSheet wraps any failure, including one from OpenExistSheet, in this
    /// exception.
    /// </summary>
    [Serializable]
    public class ReportTemplateOpenException : BaseApplicationException
    {
        public ReportTemplateOpenException(string templateName)
            : base(string.Format(ErrorMessages.ReportTemplateOpenException, templateName))
        {
        }

        public ReportTemplateOpenException(string templateName, Exception inner)
            : base(string.Format(ErrorMessages.ReportTemplateOpenException, templateName), inner)
        {
        }

        protected ReportTemplateOpenException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// ReportEPPlus.OpenExistSheet passes the report name, not the template path, as templateName
    /// here.
    /// </summary>
    [Serializable]
    public class ExcelFileOpenException : BaseApplicationException
    {
        public ExcelFileOpenException(string templateName)
            : base(string.Format(ErrorMessages.ExcelFileOpenException, templateName))
        {
        }

        public ExcelFileOpenException(string templateName, Exception inner)
            : base(string.Format(ErrorMessages.ExcelFileOpenException, templateName), inner)
        {
        }

        protected ExcelFileOpenException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
