using Peldatro.ExceptionFormatting.Layout;
using System;
using System.IO;

namespace Peldatro.ExceptionFormatting
{
    /// <summary>
    /// Base for all layouts. A subclass supplies a converter chain, and every Format overload walks
    /// that chain in order, writing each converter's output into one writer.
    /// </summary>
    public abstract class ExceptionLayout
    {
        /// <summary>
        /// This is called on every Format call, so subclasses may build a fresh chain each time. It
        /// may return null, and Format then writes nothing.
        /// </summary>
        protected abstract Layout.Pattern.PatternConverterChain GetConverterChain();

        /// <summary>
        /// Builds a top level exception layout converter. If a formatting pattern is given a
        /// <see cref="Layout.PatternExceptionLayout"/> is created, otherwise a
        /// <see cref="Layout.SimpleExceptionLayout"/>.
        /// </summary>
        /// <param name="formattingPattern">The pattern of formatting. For the description of the patterns check <see cref="Layout.PatternExceptionLayout"/></param>
        /// <param name="renderStackTrace">Whether the stacktrace should be rendered or not</param>
        /// <returns>A top-level exception layout converter</returns>
        public static ExceptionLayout Create(string formattingPattern = null, bool renderStackTrace = true) => !string.IsNullOrWhiteSpace(formattingPattern) ?
            (ExceptionLayout)new PatternExceptionLayout(formattingPattern, renderStackTrace) :
            new SimpleExceptionLayout(renderStackTrace);

        /// <summary>
        /// Formats the specified parameter and writes the result into <paramref name="writer"/>
        /// </summary>
        /// <param name="writer">The writer for writing the formatting results</param>
        /// <param name="info">The parameter to be formatted</param>
        public void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            // A null chain or an empty chain writes nothing rather than throwing.
            Layout.Pattern.PatternConverter c = this.GetConverterChain()?.GetHead();
            while (c != null)
            {
                // Converters write in the order they were added, so chain order is output order.
                c.Format(writer, info);
                c = c.Next;
            }
        }

        /// <summary>
        /// Formats the parameter and returns the result as <see cref="String"/>
        /// </summary>
        /// <param name="info">The parameter to be formatted</param>
        /// <returns>The formatting results <see cref="String"/></returns>
        public string Format(ExceptionPublishedProperties info)
        {
            // The string overload buffers the result and returns it, instead of writing to a
            // caller's writer.
            TextWriter writer = new StringWriter();
            this.Format(writer, info);
            return writer.ToString();
        }

        /// <summary>
        /// Formats the specified parameter and writes the result into <paramref name="writer"/>
        /// </summary>
        /// <param name="writer">The writer for writing the formatting results</param>
        /// <param name="exception">The exception to be formatted</param>
        public void Format(TextWriter writer, Exception exception)
        {
            // An exception is reduced to its published properties first, so exceptions and
            // XML-loaded data go through the same converters.
            this.Format(writer, new ExceptionPublishedProperties(exception));
        }

        /// <summary>
        /// Formats the parameter and returns the result as <see cref="String"/>
        /// </summary>
        /// <param name="exception">The exception to be formatted</param>
        /// <returns>The formatting results <see cref="String"/></returns>
        public string Format(Exception exception)
        {
            return this.Format(new ExceptionPublishedProperties(exception));
        }
    }
}
