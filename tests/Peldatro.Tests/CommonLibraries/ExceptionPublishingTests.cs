/*
 * Publishes exceptions through ExceptionManager, which App.config routes to ErrorLog4netPublisher.
 * It reads what that publisher logs by attaching a log4net MemoryAppender to the publisher's
 * logger for the duration of one publish. The tests check that an exception chain becomes one log
 * entry with one line per exception, and that an exception marked Show is left out of the log.
 */
using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationLog;
using Peldatro.DifferentPublishExceptions;
using Xunit;

namespace Peldatro.Tests.CommonLibraries
{
    // The exceptionManagement section of App.config (Peldatro.Tests.dll.config) names Peldatro.ApplicationLog's ErrorLog4netPublisher.
    public class ExceptionPublishingTests
    {
        class ShownException : DifferentPublishException
        {
            /// <summary>
            /// Marking the exception Show is what keeps it out of the log in the second test.
            /// </summary>
            public ShownException(string message) : base(message) { publishVariant = PublishVariants.Show; }
        }

        // Other tests publish at the same time: only entries holding this run's token are read.
        static readonly string Token = Guid.NewGuid().ToString("N");

        static string[] PublishAndReadLog(Exception exception)
        {
            var memory = new MemoryAppender();
            var logger = (Logger)LogManager.GetLogger(typeof(ErrorLog4netPublisher)).Logger;
            logger.Hierarchy.Configured = true;
            // The appender is attached only around the publish and removed in finally, so it never
            // stays on the shared logger.
            logger.AddAppender(memory);
            try
            {
                ExceptionManager.Publish(exception);
            }
            finally
            {
                logger.RemoveAppender(memory);
            }
            // Entries published by other tests at the same time are filtered out by this run's
            // token.
            return memory.GetEvents().Select(e => e.RenderedMessage).Where(m => m.Contains(Token)).ToArray();
        }

        [Fact]
        public void PublishedExceptionChainReachesTheLogOneLinePerException()
        {
            Exception thrown;
            try { throw new BaseApplicationException("outer failure " + Token, new InvalidOperationException("inner failure " + Token)); }
            catch (Exception ex) { thrown = ex; }

            string entry = Assert.Single(PublishAndReadLog(thrown));

            // Splitting on "\r\n" and keeping only nonempty lines leaves one line per exception.
            string[] lines = entry.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            // Each line has one leading dash per depth: the outer line starts with "  -" and the
            // inner one with "  --", each followed by the message and the throwing method.
            Assert.StartsWith("  -outer failure " + Token + " (method ", lines[0]);
            Assert.Contains("PublishedExceptionChainReachesTheLogOneLinePerException", lines[0]);
            Assert.StartsWith("  --inner failure " + Token + " (method ", lines[1]);
        }

        [Fact]
        public void ExceptionMarkedShowEndsTheLoggedChain()
        {
            var inner = new ShownException("shown to the user " + Token);

            string entry = Assert.Single(PublishAndReadLog(new BaseApplicationException("outer failure " + Token, inner)));
            Assert.Contains("outer failure", entry);
            // The inner exception marked Show is cut from the chain, while the outer one is still
            // logged.
            Assert.DoesNotContain("shown to the user", entry);

            // Published on its own, a Show exception writes nothing to this log.
            Assert.Empty(PublishAndReadLog(inner));
        }
    }
}
