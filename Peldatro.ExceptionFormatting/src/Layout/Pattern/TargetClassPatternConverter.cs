/*
 * Writes the class label, a space, then the declaring type or the not-defined placeholder when
 * blank.
 */
using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    public class TargetClassPatternConverter: PatternLayoutConverter
    {
        protected override void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            writer.Write("{0} {1}", Messages.Class, WrapInvalidStringValue(info.TargetClass));
        }
    }
}
