/*
 * Sends byte messages to one TCP client through asynchronous writes backed by a SendBuffer. Each
 * SendMessage copies the caller's bytes into a region of the buffer, then starts BeginWrite on
 * that region; SendCallback ends the write and frees the region, so the caller's array can be
 * reused as soon as SendMessage returns. pendingRequests counts writes in flight, and
 * sendCompleteEvent is signalled when that count falls to zero, which lets Dispose wait for
 * outstanding writes before closing the stream and client. Buffer fill and free events are
 * forwarded to FillFreeSendBuffer subscribers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Peldatro.Net
{
    public class SenderTcp : IDisposable
    {
        protected TcpClient client;
        protected NetworkStream stream;
        protected AsyncCallback sendCallback;
        protected SendBuffer sendBuffer;
        /// <summary>
        /// Process-wide count of live senders, incremented per construction and decremented once
        /// per Dispose.
        /// </summary>
        public static int ActiveSenderCount = 0;
        /// <summary>
        /// Boxed flag that is also the lock object serializing sends and disposal.
        /// </summary>
        protected object isDisposed = false;
        private System.Net.EndPoint clientEndPoint;

        /// <summary>
        /// Endpoint captured at construction, so it stays available after the client is closed and
        /// nulled; non-IP endpoints read as null.
        /// </summary>
        public IPEndPoint ClientEndPoint => clientEndPoint == null || !(clientEndPoint is IPEndPoint) ?
            null : clientEndPoint as IPEndPoint;

        public event SendBuffer.FillFreeSendBufferDelegate FillFreeSendBuffer;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        protected int pendingRequests;
        /// <summary>
        /// False when no client was given or after Dispose has nulled it.
        /// </summary>
        public bool IsReceiverConnected => client != null;

        public int PendingRequests => pendingRequests;

        public SenderTcp(TcpClient client) : this(client, 512 * 1024) { }

        /// <summary>
        /// Starts signalled, meaning no writes are pending.
        /// </summary>
        private ManualResetEventSlim sendCompleteEvent = new ManualResetEventSlim(true);

        /// <summary>
        /// Sizes below 10 KiB are raised to 10 KiB, and the default is 512 KiB. The buffer gets no
        /// wait timeout, so a message that does not fit fails at once.
        /// </summary>
        public SenderTcp(TcpClient client, uint bufferSize)
        {
            this.client = client;
            if (client != null)
                clientEndPoint = client.Client.RemoteEndPoint;
            bufferSize = Math.Max(bufferSize, 10 * 1024);
            sendBuffer = new SendBuffer(bufferSize);
            sendBuffer.OnFillFreeSendBuffer += sendBuffer_OnFillFreeSendBuffer;
            sendCallback = new AsyncCallback(SendCallback);
            Interlocked.Increment(ref ActiveSenderCount);
        }

        public virtual void SendMessage(byte[] buffer)
        {
            SendMessage(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Copies length bytes from buffer at offset into the send buffer under the given id, then
        /// queues the write; an overflow or other copy failure surfaces as
        /// MessageBufferingException carrying the buffer size. Zero or negative lengths and calls
        /// after disposal do nothing.
        /// </summary>
        public virtual void SendMessage(byte[] buffer, int offset, int length, int id = -1)
        {
            if ((bool)isDisposed || length < 1)
                return;
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                int usedBeg = 0;
                try
                {
                    usedBeg = sendBuffer.Fill(buffer, offset, length, id);
                }
                catch (ThreadAbortException) { }
                catch (Exception e)
                {
                    throw new MessageBufferingException(sendBuffer.Content.Length, e);
                }
                SendMessage(usedBeg, length);
            }
        }        

        /// <summary>
        /// Unmanaged-memory variant; the region gets the default id, so no Fill event is raised for
        /// it.
        /// </summary>
        public virtual void SendMessage(IntPtr bufferPtr, int length)
        {
            if ((bool)isDisposed || length < 1)
                return;
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                int usedBeg = 0;
                try
                {
                    usedBeg = sendBuffer.Fill(bufferPtr, length);
                }
                catch (ThreadAbortException) { }
                catch (Exception e)
                {
                    throw new MessageBufferingException(sendBuffer.Content.Length, e);
                }
                SendMessage(usedBeg, length);
            }
        }

        /// <summary>
        /// Starts the asynchronous write for a region that is already filled. The count is raised
        /// and the event reset before BeginWrite, so a write that completes quickly cannot leave
        /// the event reset with nothing pending.
        /// </summary>
        protected void SendMessage(int offset, int length)
        {
            if ((bool)isDisposed || length < 1)
                return;
            lock (isDisposed)
            {
                try
                {
                    if ((bool)isDisposed)
                        return;
                    // The stream is fetched on the first send; with no client the filled region is
                    // freed at once so it does not stay reserved.
                    if (stream == null && client != null)
                        stream = client.GetStream();
                    if (stream != null)
                    {
                        Interlocked.Increment(ref pendingRequests);
                        try { sendCompleteEvent.Reset(); } catch { }
                        stream.BeginWrite(sendBuffer.Content, offset, length, sendCallback, new SendState(offset, length));
                    }
                    else
                        sendBuffer.Free(offset);
                }
                catch (ThreadAbortException) { }
                catch (Exception e)
                {
                    throw new ClientMessageSendException(ClientEndPoint != null ? ClientEndPoint.ToString() : "---", e);
                }
            }            
        }

        /// <summary>
        /// Runs when a write finishes. IOException and ObjectDisposedException are dropped
        /// silently; any other failure is wrapped and published through ExceptionManager rather
        /// than thrown on the callback thread.
        /// </summary>
        private void SendCallback(IAsyncResult result)
        {
            SendState sendState = result != null && result.AsyncState != null ? result.AsyncState as SendState : null;
            try
            {
                if (stream != null)
                    stream.EndWrite(result);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                try
                {
                    if (!(e is System.IO.IOException) && !(e is ObjectDisposedException))
                        throw new ClientMessageSendException(ClientEndPoint != null ? ClientEndPoint.ToString() : "---", e);
                }
                catch(Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            }
            finally
            {
                // The finally block decrements the count and frees the region even after a failed
                // write, so the buffer space is reclaimed; the event is set only when this was the
                // last pending write.
                bool lastPending = Interlocked.Decrement(ref pendingRequests) == 0;
                if (sendState != null && sendBuffer != null)
                {
                    try
                    {
                        sendBuffer.Free(sendState.usedBeg);
                    }
                    catch { }
                }
                if (lastPending)
                    try { sendCompleteEvent.Set(); } catch { }
            }            
        }

        /// <summary>
        /// Re-raises buffer fill and free events as this sender's FillFreeSendBuffer event.
        /// </summary>
        private void sendBuffer_OnFillFreeSendBuffer(FillFreeSendBufferEventArgs eventArgs)
        {
            OnFillFreeSendBuffer(eventArgs);
        }

        private void OnFillFreeSendBuffer(FillFreeSendBufferEventArgs eventArgs)
        {
            // Copies the handler so an unsubscribe between the check and the call cannot make it
            // null.
            SendBuffer.FillFreeSendBufferDelegate handler = FillFreeSendBuffer;
            if(handler != null)
                handler(eventArgs);
        }

        /// <summary>
        /// Sets the flag under the lock first so new sends stop, then waits up to 5 seconds for
        /// pending writes before closing the stream and client; writes still running may then end
        /// with ObjectDisposedException, which SendCallback ignores. The buffer is unhooked and
        /// disposed last.
        /// </summary>
        public virtual void Dispose()
        {            
            if ((bool)isDisposed)
                return;
            lock (isDisposed)
            {       
                if ((bool)isDisposed)
                    return;
                isDisposed = true;
            }
            sendCompleteEvent.Wait(5000);
            if (stream != null)
            {
                try { stream.Dispose(); } catch { } finally { stream = null; }
            }
            if (client != null)
            {
                try { client.Close(); } catch { } finally { client = null; }
            }
            if (sendBuffer != null)
            {
                try { sendBuffer.OnFillFreeSendBuffer -= sendBuffer_OnFillFreeSendBuffer; sendBuffer.Dispose(); } catch { } finally { sendBuffer = null; }
            }
            Interlocked.Decrement(ref ActiveSenderCount);
            sendCompleteEvent.Dispose();
        }
    }
}
