/*
 * Creates Microsoft.Extensions.Logging loggers backed by log4net, one new Log4NetLogger per call,
 * each named after its category.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Peldatro.Log4net.Extensions
{
    public class Log4NetLoggerFactory : ILoggerFactory
    {
        /// <summary>
        /// Creates a new <see cref="ILogger{TCategoryName}"/> instance.
        /// </summary>
        /// <typeparam name="TCategoryName">The type whose full name is used as the category name.</typeparam>
        public ILogger<TCategoryName> CreateLogger<TCategoryName>()
        {
            // Nothing is cached, so two calls give two wrappers over the same log4net logger.
            return new Log4NetLogger<TCategoryName>();
        }

        /// <summary>
        /// Adds an <see cref="ILoggerProvider"/> to the logging system.
        /// </summary>
        /// <param name="provider">The <see cref="ILoggerProvider"/>.</param>
        public void AddProvider(ILoggerProvider provider)
        {
            // Always throws, because the factory only builds log4net-backed loggers and cannot
            // take other providers.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates a new <see cref="ILogger"/> instance.
        /// </summary>
        /// <param name="categoryName">The category name for messages produced by the logger.</param>
        public ILogger CreateLogger(string categoryName)
        {
            // The category name becomes the log4net logger name.
            return new Log4NetLogger(categoryName);
        }

        /// <summary>
        /// Disposes the factory.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
