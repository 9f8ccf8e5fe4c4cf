using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    /// <summary>
    /// Base for converters that render exception details. The state passed to the object overload
    /// must be ExceptionPublishedProperties, or the cast throws.
    /// </summary>
    public abstract class PatternLayoutConverter: PatternConverter
    {
        abstract protected void Format(TextWriter writer, ExceptionPublishedProperties info);

        /// <summary>
        /// Formats the <paramref name="state"/> into <paramref name="writer"/>
        /// </summary>
        /// <param name="writer">The writer as target</param>
        /// <param name="state">The object state</param>
        public override void Format(TextWriter writer, object state)
        {
            ExceptionPublishedProperties info = (ExceptionPublishedProperties)state;
            Format(writer, info);
        }

        /// <summary>
        /// Wraps the string with some replacement if the str is null or empty.
        /// </summary>
        /// <param name="str">The string to be wrapped</param>
        protected string WrapInvalidStringValue(string str) => 
            string.IsNullOrWhiteSpace(str) ? Messages.NotDefined : str;
    }
}
