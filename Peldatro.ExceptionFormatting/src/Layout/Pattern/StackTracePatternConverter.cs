using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    /// <summary>
    /// Renders the stack trace to the writer. You can specify the indent
    /// prefixed to every line with <see cref="PatternConverter.Option"/>
    /// </summary>
    public class StackTracePatternConverter: PatternLayoutConverter
    {
        public StackTracePatternConverter() : base() { }
        public StackTracePatternConverter(string indent)
        {
            this.Option = indent;
        }

        /// <summary>
        /// Formats the <see cref="ExceptionPublishedProperties.StackTrace"/> of <paramref name="info"/> on a new line,
        /// with every line prefixed by the indent if defined.
        /// </summary>
        /// <param name="writer">The writer as output</param>
        /// <param name="info">The exception properties which contain the stack trace</param>
        protected override void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            // A blank stack trace writes nothing at all, not even the line break.
            if (!string.IsNullOrWhiteSpace(info.StackTrace))
            {
                string indent = string.IsNullOrEmpty(((string)this.Option)) ? "" : (string)this.Option;
                // The trace always starts on its own line after whatever came before it.
                writer.WriteLine();
                writer.Write(indent);
                // The trace is split only on '\n', so any '\r' stays at line ends. For example,
                // "a\nb" with indent "  " gives "  a\n  b".
                writer.Write(string.Join("\n" + indent, info.StackTrace.Split(new[]{ '\n' })));
            }
        }
    }
}
