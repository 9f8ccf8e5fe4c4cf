using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    /// <summary>
    /// Writes its Option verbatim. The parser uses it for static text between conversion patterns.
    /// </summary>
    public class LiteralPatternConverter: PatternConverter
    {
        public LiteralPatternConverter() : base() { }
        public LiteralPatternConverter(string literal)
        {
            this.Option = literal;
        }

        /// <summary>
        /// It renders the Option string
        /// </summary>
        /// <param name="writer">The TextWriter object we're writing to</param>
        public override void Format(TextWriter writer, object state)
        {
            // Option must hold a string or null. Any other type makes this cast throw.
            string literalStr = (string)this.Option;
            if (!string.IsNullOrEmpty(literalStr))
            {
                writer.Write(literalStr);
            }
        }
    }
}
