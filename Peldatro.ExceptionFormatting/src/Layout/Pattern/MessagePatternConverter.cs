using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    public class MessagePatternConverter: PatternLayoutConverter
    {
        protected override void Format(TextWriter writer, ExceptionPublishedProperties info)
        {
            writer.Write(WrapInvalidMessageValue(info.Message));
        }

        /// <summary>
        /// Wraps the message with some message if it's empty.
        /// </summary>
        /// <param name="message">The message which need to be wrapped</param>
        /// <returns>The wrapped string</returns>
        private string WrapInvalidMessageValue(string message)
        {
            // Whitespace-only messages count as missing too, not just null or empty.
            if (string.IsNullOrWhiteSpace(message))
            {
                return Messages.MessageMissing;
            }

            return message;
        }
    }
}
