/*
 * Checks three helpers of Peldatro.Core. HexConvert parses and formats hex text, ExceptionWrapper
 * packs an exception chain into bytes and rebuilds it, and AsyncEventInvoker delivers queued
 * events to its subscribers with a bounded queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Core;
using Xunit;

namespace Peldatro.Tests.CommonLibraries
{
    public class HexConvertTests
    {
        [Fact]
        public void ConvertsSeparatedAndPlainHexAndBack()
        {
            // Separators are skipped, and both upper-case and lower-case letters are accepted.
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B }, HexConvert.StringToByteArray("00:1a:2B"));
            // With an odd digit count the last lone digit forms its own byte: "0A1" gives 0x0A and
            // then 0x01.
            Assert.Equal(new byte[] { 0x0A, 0x01 }, HexConvert.StringToByteArray("0A1"));
            // The output uses upper-case digits joined by the given separator.
            Assert.Equal("00-1A-2B", HexConvert.ByteArrayToString(new byte[] { 0x00, 0x1A, 0x2B }, "-"));
        }

        [Fact]
        public void RejectsEmptyAndNonHexText()
        {
            Assert.Throws<ArgumentInvalidException>(() => HexConvert.StringToByteArray(""));
            // Text that is not hex fails with a HexConvertException that wraps the FormatException
            // from parsing the digits.
            Assert.IsType<FormatException>(Assert.Throws<HexConvertException>(() => HexConvert.StringToByteArray("zz")).InnerException);
        }
    }

    public class ExceptionWrapperTests
    {
        [Fact]
        public void ExceptionChainSurvivesTheByteRoundTrip()
        {
            var sent = new BaseApplicationException("outer", new InvalidOperationException("inner"));
            byte[] bytes = new ExceptionWrapper(sent).ToByteArray();

            var received = new ExceptionWrapper(bytes, 0, bytes.Length);

            // The packed bytes begin with MARKER in ASCII.
            Assert.StartsWith(ExceptionWrapper.MARKER, Encoding.ASCII.GetString(bytes));
            // PackedSize reports how many bytes were consumed, which here is the whole buffer.
            Assert.Equal(bytes.Length, received.PackedSize);
            Assert.Equal("outer", received.Exception.Message);
            Assert.Equal("inner", received.Exception.InnerException.Message);
            // The rebuilt inner exception keeps its original type name in Data. The outer
            // exception's Data lists every type in the chain, outermost first.
            Assert.Equal(typeof(InvalidOperationException).ToString(), received.Exception.InnerException.Data[ExceptionWrapper.INITIAL_TYPE_KEY_NAME]);
            Assert.Equal(new List<string> { typeof(BaseApplicationException).ToString(), typeof(InvalidOperationException).ToString() },
                received.Exception.Data[ExceptionWrapper.ALL_EXCEPTIONS_TYPES_KEY_NAME]);
        }

        [Fact]
        public void TruncatedBufferIsAParseError()
        {
            byte[] bytes = new ExceptionWrapper(new Exception("x")).ToByteArray();
            // Dropping the last five bytes leaves the reader short of data. This surfaces as an
            // ExceptionWrapperParseException around a NotEnoughBufferDataException.
            byte[] truncated = bytes.Take(bytes.Length - 5).ToArray();

            var error = Assert.Throws<ExceptionWrapperParseException>(() => new ExceptionWrapper(truncated, 0, truncated.Length));
            Assert.IsType<NotEnoughBufferDataException>(error.InnerException);
        }
    }

    public class AsyncEventInvokerTests
    {
        [Fact]
        public void EachSubscriberGetsEveryEventInOrderDespiteAFailingOne()
        {
            var invoker = new AsyncEventInvoker<int>(null, "Test");
            var received = new List<int>();
            var done = new CountdownEvent(5);
            // The first subscriber throws on every event, and the second must still receive all
            // five in the order they were sent.
            invoker.Subscribe((s, e) => throw new InvalidOperationException());
            invoker.Subscribe((s, e) => { received.Add(e); done.Signal(); });

            for (int i = 0; i < 5; i++) invoker.InvokeAsync(this, i);

            // Waits up to five seconds for the five deliveries.
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, received);
        }

        [Fact]
        public void EventsBeyondTheQueueLimitAreDropped()
        {
            var invoker = new AsyncEventInvoker<int>(null, "Test", maxQueueSize: 2);
            var gate = new ManualResetEventSlim();
            var received = new List<int>();
            // The handler blocks on the gate, so events pile up while the loop posts all five.
            invoker.Subscribe((s, e) => { gate.Wait(); lock (received) received.Add(e); });

            for (int i = 0; i < 5; i++) invoker.InvokeAsync(this, i);
            gate.Set();

            // Waits for the queue to empty, then gives a handler that is still running time to add
            // its value. Only events 0 and 1 are kept, and events 2 to 4 are dropped. The list is
            // locked because the handlers add to it from another thread.
            SpinWait.SpinUntil(() => invoker.TotalQueueSize == 0, 20000);
            Thread.Sleep(200);
            lock (received) Assert.Equal(new[] { 0, 1 }, received);
        }
    }
}
