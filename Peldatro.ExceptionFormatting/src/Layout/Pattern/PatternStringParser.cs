using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using log4net.Util;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    /// <summary>
    /// Turns a pattern string into a converter chain. The parse result lives in fields, so each
    /// instance is meant for a single Parse call.
    /// </summary>
    public class PatternStringParser
    {
        private string pattern;

        private string indent;

        private bool renderStackTrace;

        private PatternConverterChain converterChain;

        /// <summary>
        /// Keys are matched as prefixes in dictionary enumeration order, and the first key that
        /// matches wins. Matching is case-sensitive.
        /// </summary>
        private static Dictionary<string, Type> convertersDictionary =
            new Dictionary<string, Type>()
            {
                { "exceptionType", typeof(ExceptionTypePatternConverter) },
                { "literal", typeof(LiteralPatternConverter) },
                { "message", typeof(MessagePatternConverter) },
                { "stackTrace", typeof(StackTracePatternConverter) },
                { "targetClass", typeof(TargetClassPatternConverter) },
                { "targetMethod", typeof(TargetMethodPatternConverter) }
            };


        public PatternStringParser(string pattern, bool renderStackTrace)
        {
            this.pattern = pattern;
            this.renderStackTrace = renderStackTrace;
        }

        /// <summary>
        /// It converts the pattern string and builds a
        /// <see cref="Pattern.PatternConverterChain"/>.
        /// </summary>
        /// <returns>The build converter chain for the pattern</returns>
        public PatternConverterChain Parse()
        {
            // lastMatch is the index of the first character not yet consumed.
            int lastMatch = 0;
            int i;

            StringBuilder sb = new StringBuilder();
            //read the indent
            for (i = 0; i < pattern.Length && Char.IsWhiteSpace(pattern[i]); i++)
            {
                sb.Append(pattern[i]);
            }

            indent = sb.ToString();

            while (lastMatch < pattern.Length)
            {
                // find the next delimiter
                i = pattern.IndexOf('%', lastMatch);
                // A '%' that is the last character has nothing after it to convert, so it is
                // output as literal text.
                if (i == -1 || i == pattern.Length - 1)
                {
                    // no more delimiters, put the rest of string in literal
                    ProcessLiteral(pattern.Substring(lastMatch));
                    lastMatch = pattern.Length;
                }
                else
                {
                    if (pattern[i + 1] == '%')
                    {
                        // double percentile sign, output a single '%'
                        ProcessLiteral(pattern.Substring(lastMatch, i - lastMatch + 1));
                        lastMatch = i + 2;
                    }
                    else
                    {
                        // Flushes the static text before '%'. An empty span adds nothing.
                        ProcessLiteral(pattern.Substring(lastMatch, i - lastMatch));
                        lastMatch = i + 1;
                        FormattingInfo formattingInfo = new FormattingInfo();
                        // set to true when we read a left align char
                        if (lastMatch < pattern.Length && pattern[lastMatch] == '-')
                        {
                            formattingInfo.LeftAlign = true;
                            lastMatch++;
                        }

                        // reading the Min value if present.
                        while (lastMatch < pattern.Length && Char.IsDigit(pattern[lastMatch]))
                        {
                            // Min is raised from its default only once a digit appears. For
                            // example, "12" gives 0*10+1=1, then 1*10+2=12.
                            if (formattingInfo.Min < 0)
                            {
                                formattingInfo.Min = 0;
                            }
                            formattingInfo.Min = (formattingInfo.Min * 10) + int.Parse(pattern[lastMatch].ToString(), NumberFormatInfo.InvariantInfo);
                            lastMatch++;
                        }

                        // If a dot was encountered, is for setting MAX value
                        if (lastMatch < pattern.Length && pattern[lastMatch] == '.')
                        {
                            lastMatch++;
                        }

                        // reading the Max value if present.
                        while (lastMatch < pattern.Length && Char.IsDigit(pattern[lastMatch]))
                        {
                            // Max starts at int.MaxValue, meaning no limit, and is reset to 0 on
                            // the first digit. For example, ".30" gives Max 30.
                            if (formattingInfo.Max == int.MaxValue)
                            {
                                formattingInfo.Max = 0;
                            }
                            formattingInfo.Max = (formattingInfo.Max * 10) + int.Parse(pattern[lastMatch].ToString(), NumberFormatInfo.InvariantInfo);

                            lastMatch++;
                        }

                        // Guards the Compare so that a key longer than the remaining text is never
                        // matched.
                        int remainingStringLength = pattern.Length - lastMatch;
                        foreach (string converterKey in convertersDictionary.Keys)
                        {

                            if (converterKey.Length <= remainingStringLength
                                && string.Compare(pattern, lastMatch, converterKey, 0, converterKey.Length) == 0)
                            {
                                lastMatch += converterKey.Length;
                                // Next char is the {, we should read the option for the current format.
                                string option = null;
                                // The option is read only when '{' follows directly. If there is
                                // no closing '}', the option stays null and the '{' is left to be
                                // read as literal text.
                                if (lastMatch < pattern.Length && pattern[lastMatch] == '{')
                                {
                                    lastMatch++;
                                    int closingBrace = pattern.IndexOf('}', lastMatch);
                                    if (closingBrace >= 0)
                                    {
                                        option = pattern.Substring(lastMatch, closingBrace - lastMatch);
                                        // Moves past the closing brace.
                                        lastMatch = closingBrace + "}".Length;
                                    }
                                }
                                // If no key matches, nothing is added here. The name text stays
                                // unconsumed and becomes part of the next literal.
                                ProcessConverter(converterKey, option, formattingInfo);
                                break;
                            }
                        }
                    }
                }
            }
            // This can return null when the pattern yields no converters, and
            // ExceptionLayout.Format then writes nothing.
            return this.converterChain;
        }

        /// <summary>
        /// Adds the given text as a <see cref="LiteralPatternConverter"/>
        /// </summary>
        /// <param name="text">The text to be added</param>
        private void ProcessLiteral(string text)
        {
            // Empty spans are skipped so the chain holds no empty literals.
            if (text.Length > 0)
            {
                ProcessConverter("literal", text, new FormattingInfo());
            }
        }

        /// <summary>
        /// Add a converter with the given <paramref name="converterName"/> in the <see cref="PatternConverterChain"/>
        /// with the specified <paramref name="formattingInfo"/> and <paramref name="option"/>
        /// </summary>
        /// <param name="converterName">The name of the converter to be added</param>
        /// <param name="option">The option of the converter if required</param>
        /// <param name="formattingInfo">The formatting options if required</param>
        private void ProcessConverter(string converterName, string option, FormattingInfo formattingInfo)
        {
            // Unknown names are ignored without any error.
            if (convertersDictionary.ContainsKey(converterName))
            {
                // Every registered type needs a public parameterless constructor for this call.
                PatternConverter converter = (PatternConverter)Activator.CreateInstance(convertersDictionary[converterName]);
                if (convertersDictionary[converterName] == typeof(StackTracePatternConverter))
                {
                    // With stack traces disabled, the converter is dropped and any {option} after
                    // the name is consumed and discarded.
                    if (!renderStackTrace)
                    {
                        return;
                    }
                    // The stack trace converter always gets the pattern's leading whitespace as
                    // its indent, and the {option} string is ignored.
                    converter.Option = indent;
                } else
                {
                    converter.Option = option;
                }

                if (converterChain == null)
                {
                    converterChain = new PatternConverterChain();
                }
                converterChain.AddConverter(converter);
            }
        }
    }
}
