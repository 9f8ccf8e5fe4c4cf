using Peldatro.ExceptionFormatting.Layout.Pattern;
using System;

namespace Peldatro.ExceptionFormatting.Layout
{
    /// <summary>
    /// PatternExceptionLayout is a flexible layout configurable with pattern string.
    ///
    /// <para>
    /// The result is built by combining <see cref="PatternConverter"/> instances created from the pattern.
    /// The output is `static` text until a `conversion pattern` is encountered.
    /// The format is `%[options]property-name[{option-string}]`:
    /// - `property-name`            Can be one of: exceptionType, message, targetClass, targetMethod, stackTrace or literal
    /// - `options`                  Left justification, minimum width, maximum width
    /// </para>
    ///
    /// <para>
    /// Accepted property-name:
    /// - 'exceptionType'  - Used to output the exception type
    /// - 'message'        - Used to output the exception message
    /// - 'targetClass'    - Used to output the class of the method which thrown the exception
    /// - 'targetMethod'   - Used to output the method, which thrown the exception
    /// - 'stackTrace'     - Used to output the exception stack trace
    /// - 'literal'        - Used to output the option-string as it is
    /// </para>
    ///
    /// <para>
    /// The options between the '%' and property-name are read in this order:
    /// - '-' Left justification
    /// - '[n]' Minimum width
    /// - '[.[max]]' Maximum width
    /// </para>
    ///
    /// <para>
    /// A double percent sign "%%" outputs a single '%'. The leading whitespace of the pattern is used as
    /// the indent of the stack trace lines.
    /// </para>
    /// </summary>
    public class PatternExceptionLayout: ExceptionLayout
    {
        private readonly string pattern;
        private readonly bool renderStackTrace;

        /// <summary>
        /// A blank pattern is rejected here. Create also avoids this class for blank patterns,
        /// falling back to SimpleExceptionLayout.
        /// </summary>
        public PatternExceptionLayout(string pattern, bool renderStackTrace = true)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                throw new ArgumentException("pattern");
            }
            this.pattern = pattern;
            this.renderStackTrace = renderStackTrace;
        }

        /// <summary>
        /// The pattern is parsed again on every format call. No chain is cached.
        /// </summary>
        protected override PatternConverterChain GetConverterChain() =>
            new PatternStringParser(pattern, renderStackTrace).Parse();
    }
}
