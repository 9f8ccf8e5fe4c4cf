/*
 * Renders exceptions written to log4net through an ExceptionLayout, printing the exception and
 * then each inner exception in turn. Configure registers the renderer for the Exception type in
 * the calling assembly's repository, optionally setting a format pattern first. The layout is
 * built lazily on first render, so the pattern in effect at that moment is the one used. Anything
 * that is not an exception, or any case where no layout could be built, falls back to ToString.
 */
using Peldatro.ExceptionFormatting;
using log4net.ObjectRenderer;
using log4net.Util;
using System;
using System.IO;
using System.Reflection;

namespace Peldatro.Log4net.Extensions
{
    public class ExceptionRenderer : IObjectRenderer
    {
        /// <summary>
        /// Static, so it is shared by every renderer instance and applies to any layout not yet
        /// built.
        /// </summary>
        private static string commonFormattingPattern;

        private ExceptionLayout layout;

        public static void Configure()
        {
            var repository = log4net.LogManager.GetRepository(Assembly.GetCallingAssembly());
            repository.RendererMap.Put(typeof(Exception), new ExceptionRenderer());
        }

        public static void Configure(string formattingPattern)
        {
            // The pattern is stored before the renderer is registered, so the first render already
            // sees it.
            commonFormattingPattern = formattingPattern;
            var repository = log4net.LogManager.GetRepository(Assembly.GetCallingAssembly());
            repository.RendererMap.Put(typeof(Exception), new ExceptionRenderer());
        }

        /// <summary>
        /// Renders the object into the writer
        /// </summary>
        /// <param name="rendererMap">the RendererMap instance that contains this renderer</param>
        /// <param name="obj">the object to be rendered</param>
        /// <param name="writer">destination for the rendered object</param>
        public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            if (obj == null)
            {
                writer.Write(SystemInfo.NullText);
                return;
            }

            var ex = obj as Exception;
            if (ex != null)
            {
                // Lazy initialization, since ExceptionLayout
                // no longer allows instantiation with null.
                // Allows commonFormattingPattern to be optionally configured after instatiation but prior to first use
                
                if (layout == null)
                {
                    // Stays false if the stack check throws, so the logged parameters show what
                    // was attempted.
                    bool renderStackTrace = false;
                    try
                    {
                        renderStackTrace = AssemblyExtensions.IsDebugAssemblyInStack();
                        layout = ExceptionLayout.Create(commonFormattingPattern, renderStackTrace);
                    }
                    catch
                    {
                        // The layout stays null, so the exception is written with ToString below,
                        // and creation is tried again on the next render.
                        LogLog.Error(GetType(), $"Error creating {nameof(ExceptionLayout)} with parameters: {nameof(commonFormattingPattern)}={commonFormattingPattern}, {nameof(renderStackTrace)}={renderStackTrace}.");
                    }
                }

                if (layout != null)
                {
                    // Each pass writes one exception followed by a line break; an exception with
                    // one inner exception produces two blocks, outer first.
                    do
                    {
                        layout.Format(writer, ex); // write the exception directly to the writer
                        writer.WriteLine();
                        ex = ex.InnerException;
                    } while (ex != null);

                    return;
                }
            }

            // Reached for non-exceptions and when no layout exists.
            writer.Write(obj.ToString() ?? SystemInfo.NullText);
        }
    }
}
