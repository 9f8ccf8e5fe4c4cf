/*
 * Writes the exception's full type name, or the not-defined placeholder when it is blank.
 */
using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    public class ExceptionTypePatternConverter: PatternLayoutConverter
    {
        protected override void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            writer.Write(WrapInvalidStringValue(info.ExceptionType));
        }
    }
}
