/*
 * Writes the method label, a space, then the method signature or the not-defined placeholder when
 * blank.
 */
using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    public class TargetMethodPatternConverter: PatternLayoutConverter
    {
        protected override void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            writer.Write("{0} {1}", Messages.Method, WrapInvalidStringValue(info.TargetMethod));
        }
    }
}
