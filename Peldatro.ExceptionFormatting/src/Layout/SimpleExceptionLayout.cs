using Peldatro.ExceptionFormatting.Layout.Pattern;

namespace Peldatro.ExceptionFormatting.Layout
{
    /// <summary>
    /// It's a simple exception layout rendering the message and the target method of the exception,
    /// followed by the stack trace if requested.
    /// All the stacktrace lines are prefixed with 4 spaces.
    /// </summary>
    public class SimpleExceptionLayout : ExceptionLayout
    {
        /// <summary>
        /// With this flag false, the stack trace converter is left out of the chain entirely.
        /// </summary>
        private bool renderStackTrace;

        private string indent = "    ";

        /// <summary>
        /// Output starts as "    -", the indent plus this marker, followed by the message, then "
        /// (" and the target method text, then ")".
        /// </summary>
        private string exceptionMarker { get; set; } = "-";

        public SimpleExceptionLayout(bool renderStackTrace)
        {
            this.renderStackTrace = renderStackTrace;
        }

        protected override PatternConverterChain GetConverterChain()
        {
            PatternConverterChain result =
                new PatternConverterChain(
                    new LiteralPatternConverter(indent + this.exceptionMarker),
                    new MessagePatternConverter(),
                    new LiteralPatternConverter(" ("),
                    new TargetMethodPatternConverter(),
                    new LiteralPatternConverter(")")
                );

            if (renderStackTrace)
            {
                // The same indent is passed on, so the stack trace lines line up with the first
                // line.
                result.AddConverter(new StackTracePatternConverter(indent));
            }

            return result;
        }
    }
}
