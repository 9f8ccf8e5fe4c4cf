/*
 * Checks how exception layouts turn ExceptionPublishedProperties into text: a pattern with
 * %-conversions and literals, an unknown conversion name, and the default layout applied to
 * published exception XML.
 */
using System;
using System.Xml;
using Peldatro.ExceptionFormatting;
using Peldatro.ExceptionFormatting.Layout;
using Xunit;

namespace Peldatro.Tests.CommonLibraries
{
    public class ExceptionFormattingTests
    {
        static readonly ExceptionPublishedProperties Info = new ExceptionPublishedProperties
        {
            ExceptionType = "System.IO.IOException",
            Message = "disk full",
            StackTrace = "at A\nat B"
        };

        [Fact]
        public void PatternWritesFieldsAndLiteralsAndIndentsStackTraceByLeadingWhitespace()
        {
            // %% writes a single percent sign. The pattern's two leading spaces become the indent
            // of every stack-trace line.
            const string pattern = "  %exceptionType: %message (100%%)%stackTrace";

            // The stack trace goes on a new line after the rest, and each of its lines is prefixed
            // with "  ".
            Assert.Equal("  System.IO.IOException: disk full (100%)" + Environment.NewLine + "  at A\n  at B",
                new PatternExceptionLayout(pattern).Format(Info));
            Assert.Equal("  System.IO.IOException: disk full (100%)",
                new PatternExceptionLayout(pattern, renderStackTrace: false).Format(Info));
        }

        [Fact]
        public void UnknownConversionNameStaysAsText()
        {
            // %size is not a known conversion, so the percent sign is dropped and "size" is
            // written as text.
            Assert.Equal("size: disk full", ExceptionLayout.Create("%size: %message").Format(Info));
        }

        [Fact]
        public void SimpleLayoutOfPublishedXmlFillsMissingMessageAndIndentsStackTrace()
        {
            var document = new XmlDocument();
            document.LoadXml("<Exception ExceptionType=\"System.Exception\" TargetMethod=\"Void Run()\"><StackTrace>at A\nat B</StackTrace></Exception>");

            string text = ExceptionLayout.Create().Format(new ExceptionPublishedProperties(document.DocumentElement));

            // The XML carries no message, yet the layout still writes text between the dash and
            // the method, and it indents the stack trace by four spaces.
            Assert.StartsWith("    -", text);
            Assert.DoesNotContain("- (", text);
            Assert.EndsWith(" Void Run())" + Environment.NewLine + "    at A\n    at B", text);
        }
    }
}
