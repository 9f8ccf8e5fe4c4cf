/*
 * Holds the exception details that the pattern converters render, as five strings. They are filled
 * either from a live exception or from the attributes and a child element of an XML node. Each
 * static getter returns null when the exception or any member along its path is null, so every
 * property may end up null.
 */
using System;
using System.Xml;

namespace Peldatro.ExceptionFormatting
{
    public class ExceptionPublishedProperties
    {
        public string ExceptionType { get; set; }
        public string Message { get; set; }
        public string TargetClass { get; set; }
        public string TargetMethod { get; set; }
        public string StackTrace { get; set; }

        public ExceptionPublishedProperties() { }

        public ExceptionPublishedProperties(Exception exception)
        {
            this.Message = GetMessage(exception);
            this.ExceptionType = GetExceptionType(exception);
            this.StackTrace = GetStackTrace(exception);
            this.TargetClass = GetTargetClass(exception);
            this.TargetMethod = GetTargetMethod(exception);
        }

        /// <summary>
        /// A missing attribute leaves its property null. Only the first StackTrace child element is
        /// read, and when there is none the stack trace becomes an empty string rather than null.
        /// </summary>
        public ExceptionPublishedProperties(XmlNode xmlNode)
        {
            this.ExceptionType = (xmlNode.Attributes.GetNamedItem("ExceptionType"))?.Value;
            this.Message = (xmlNode.Attributes.GetNamedItem("Message"))?.Value;
            this.TargetClass = (xmlNode.Attributes.GetNamedItem("TargetClass"))?.Value;
            this.TargetMethod = (xmlNode.Attributes.GetNamedItem("TargetMethod"))?.Value;

            XmlNodeList stackTraceNodes = xmlNode.SelectNodes("StackTrace");
            this.StackTrace = (stackTraceNodes.Count > 0 && stackTraceNodes[0].InnerText != null) ? stackTraceNodes[0].InnerText : "";
        }

        public static string GetExceptionType(Exception exception) => exception?.GetType().FullName;

        public static string GetMessage(Exception exception) => exception?.Message;

        public static string GetStackTrace(Exception exception) => exception?.StackTrace;

        /// <summary>
        /// TargetSite is null for an exception that was never thrown, so the class is null too.
        /// </summary>
        public static string GetTargetClass(Exception exception) => exception?.TargetSite?.DeclaringType?.ToString();

        /// <summary>
        /// MethodBase.ToString yields a signature such as "Void Run(Int32)".
        /// </summary>
        public static string GetTargetMethod(Exception exception) => exception?.TargetSite?.ToString();
    }
}
