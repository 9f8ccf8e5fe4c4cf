/*
 * Socket extension methods for TCP keep-alive settings, blocking reads that fill a whole range,
 * Task wrappers over SocketAsyncEventArgs operations, and pool-thread close helpers. Each wrapper
 * subscribes a handler to e.Completed that completes a TaskCompletionSource. When the socket
 * method returns false because the operation finished synchronously, the wrapper calls that
 * handler itself. The cancellation token is checked only before starting and when a failure is
 * seen. It never aborts a pending operation; it only turns a failure into a cancelled task. The
 * tasks carry no data, so results such as BytesTransferred are read from e afterwards.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;

namespace Peldatro.Net {
    /// <summary>
    /// Расширения для прокси-класса <see cref="!:Socket"> для проверки состояния подключения
    /// </summary>
    /// <see cref="System.Net.Sockets.Socket.Available">
	public static class SocketExtensions {

        /// <summary>
        /// Field order and the 32-bit uint width matter here. The struct is turned into the byte
        /// buffer given to IOControl with KeepAliveValues, whose input is an on/off flag, the idle
        /// time and the retry interval, each in milliseconds.
        /// </summary>
        private struct TcpKeepAlive
        {
            public uint OnOff;
            public uint KeepAliveTime;
            public uint KeepAliveInterval;
        }

		/// <summary>
		/// Установить параметры "keep-alive"
		/// </summary>
		/// <param name="enabled">Признак активности "keep-alive"</param>
		/// <param name="time">Кол-во миллисекунд простоя до повтора</param>
		/// <param name="interval">Интервал между попытками повтора</param>
		public static void SetKeepAlive(this Socket socket, bool enabled, uint time = 30000, uint interval = 2000) {

            // With the defaults, SetKeepAlive(true) sends OnOff 1, 30000 ms of idle time before
            // the first probe and 2000 ms between probes. With enabled false, OnOff is 0.
            var tcp = new TcpKeepAlive
            {
                OnOff = (uint)(enabled ? 1 : 0),
                KeepAliveTime = time,
                KeepAliveInterval = interval,
            };

            socket.IOControl(IOControlCode.KeepAliveValues, MarshalEx.StructureToByteArray(tcp), null);
        }

        /// <summary>
        /// Blocks until exactly size bytes have been read into buffer starting at offset; a size of
        /// 0 returns without calling Receive.
        /// </summary>
        public static void ReceiveFully(this Socket socket, byte[] buffer, int offset, int size, SocketFlags socketFlags = SocketFlags.None) {
            while (size > 0) {

                var received = socket.Receive(buffer, offset, size, socketFlags);

                // Receive returning 0 means the peer closed the connection, so a short read
                // becomes EndOfStreamException. Bytes already read stay in buffer.
                if (received == 0) {
                    throw new System.IO.EndOfStreamException();
                }

                // Example: size 10 read as 4 and then 6. The first read moves offset by 4 and
                // leaves size at 6; the second read ends the loop.
                offset += received;
                size -= received;
            }
        }

        public static void ReceiveFully(this Socket socket, byte[] buffer, SocketFlags socketFlags = SocketFlags.None) {
            ReceiveFully(socket, buffer, 0, buffer.Length, socketFlags);
        }



        /// <summary>
        /// The TaskCompletionSource result is always 0 and unused; the task only signals success,
        /// failure or cancellation.
        /// </summary>
        public static Task ConnectAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            // An already cancelled token returns a cancelled task without starting the connect.
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> connectCompleteHandler = null;
            connectCompleteHandler = (unused, args) =>
            {
                // The handler removes itself first, so e can be reused for a later operation
                // without this handler running again.
                e.Completed -= connectCompleteHandler;

                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
					tcs.SetResult(0);
                } else {
                    // Cancellation only changes how a failed connect is reported. A successful
                    // connect completes normally even if the token was cancelled in the meantime.
                    if (ct.IsCancellationRequested) {
                        tcs.SetCanceled();
                    } else {
                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            // Subscribing before starting ensures that a completion on another thread is not
            // missed.
            e.Completed += connectCompleteHandler;

            try {
                // Start the asynchronous operation
                if (!socket.ConnectAsync(e)) {
                    // A false return means the operation finished synchronously and Completed will
                    // not be raised, so the handler runs here on the caller's thread.
                    connectCompleteHandler(socket, e);
                }

                return tcs.Task;
            } catch {
                // If an exception occurs, unregister the event handler
                e.Completed -= connectCompleteHandler;

                // When starting throws, a cancelled token turns the exception into a cancelled
                // task. Otherwise the exception propagates synchronously to the caller instead of
                // faulting the task.
                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as ConnectAsync. Success includes a 0-byte read when the peer has closed,
        /// so callers must check e.BytesTransferred.
        /// </summary>
        public static Task ReceiveAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> readCompleteHandler = null;
            readCompleteHandler = (unused, args) =>
            {
                e.Completed -= readCompleteHandler;

                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
                    tcs.SetResult(0);
                } else {
                    if (ct.IsCancellationRequested) {
                        tcs.SetCanceled();
                    } else {
                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            e.Completed += readCompleteHandler;

            try {
                // Start the asynchronous operation
                if (!socket.ReceiveAsync(e)) {
                    readCompleteHandler(socket, e);
                }

                return tcs.Task;
            } catch {
                // If an exception occurs, unregister the event handler
                e.Completed -= readCompleteHandler;

                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Keeps reading until all e.Count bytes of the buffer window are filled. The handler stays
        /// subscribed across partial reads and is removed on every final outcome.
        /// </summary>
        public static Task ReceiveFullyAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> readCompleteHandler = null;
            readCompleteHandler = (unused, args) =>
            {
                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
                    if (e.BytesTransferred == e.Count) {
                        e.Completed -= readCompleteHandler;

                        tcs.SetResult(0);
                    } else {
                        // A 0-byte read before the window is full means the peer closed; it is
                        // reported as EndOfStreamException.
                        if (e.BytesTransferred == 0) {
                            e.Completed -= readCompleteHandler;

                            tcs.SetException(new System.IO.EndOfStreamException());
                        } else {
                            // Cancellation is checked between partial reads, so a cancelled token
                            // stops the loop after the current read.
                            if (ct.IsCancellationRequested) {
                                e.Completed -= readCompleteHandler;

                                tcs.SetCanceled();
                            } else {

                                // The window is narrowed past the received bytes. Example: Offset
                                // 0 and Count 100 after 40 bytes becomes Offset 40 and Count 60,
                                // and a later read of 60 then meets BytesTransferred == Count. e
                                // therefore ends up with the narrowed window, which callers that
                                // reuse e must reset.
                                e.SetBuffer(e.Offset + e.BytesTransferred, e.Count - e.BytesTransferred);

                                try {
                                    // Start the asynchronous operation
                                    if (!socket.ReceiveAsync(e)) {
                                        // A synchronous completion re-enters the handler directly,
                                        // because Completed will not fire for it.
                                        readCompleteHandler(socket, e);
                                    }
                                } catch (Exception exception) {
                                    // By now the caller already holds the task, so a failure to
                                    // start the next read is reported through it rather than
                                    // thrown.
                                    e.Completed -= readCompleteHandler;

                                    if (ct.IsCancellationRequested) {
                                        tcs.SetCanceled();
                                    } else {
                                        tcs.SetException(exception);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    if (ct.IsCancellationRequested) {
                        e.Completed -= readCompleteHandler;

                        tcs.SetCanceled();
                    } else {
                        e.Completed -= readCompleteHandler;

                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            e.Completed += readCompleteHandler;

            try {
                // Start the asynchronous operation
                if (!socket.ReceiveAsync(e)) {
                    readCompleteHandler(socket, e);
                }

                return tcs.Task;
            } catch {
                // If an exception occurs, unregister the event handler
                e.Completed -= readCompleteHandler;

                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern for connectionless receives. The caller sets e.RemoteEndPoint beforehand
        /// and reads the sender from it afterwards.
        /// </summary>
        public static Task ReceiveFromAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> readCompleteHandler = null;
            readCompleteHandler = (unused, args) =>
            {
                e.Completed -= readCompleteHandler;

                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
                    tcs.SetResult(0);
                } else {
                    if (ct.IsCancellationRequested) {
                        tcs.SetCanceled();
                    } else {
                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            e.Completed += readCompleteHandler;

            try
            {
                // Start the asynchronous operation
                if (!socket.ReceiveFromAsync(e))
                {
                    readCompleteHandler(socket, e);
                }

                return tcs.Task;
            }
            catch
            {
                // If an exception occurs, unregister the event handler
                e.Completed -= readCompleteHandler;

                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern for sends; the amount written is in e.BytesTransferred.
        /// </summary>
        public static Task SendAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> writeCompleteHandler = null;
            writeCompleteHandler = (unused, args) =>
            {
                e.Completed -= writeCompleteHandler;

                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
                    tcs.SetResult(0);
                } else {
                    if (ct.IsCancellationRequested) {
                        tcs.SetCanceled();
                    } else {
                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            e.Completed += writeCompleteHandler;

            try {
                // Start the asynchronous operation
                if (!socket.SendAsync(e)) {
                    writeCompleteHandler(socket, e);
                }

                return tcs.Task;
            } catch {
                // If an exception occurs, unregister the event handler
                e.Completed -= writeCompleteHandler;

                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// The destination is taken from e.RemoteEndPoint, which the caller sets.
        /// </summary>
        public static Task SendToAsync(this Socket socket, SocketAsyncEventArgs e, CancellationToken ct) {
            var tcs = new TaskCompletionSource<Int32>();
            if (ct.IsCancellationRequested) {
                tcs.SetCanceled();
                return tcs.Task;
            }

            // Create a TCS to represent when the EventArgs completes
            // Set up an event handler to complete the TCS
            EventHandler<SocketAsyncEventArgs> writeCompleteHandler = null;
            writeCompleteHandler = (unused, args) =>
            {
                e.Completed -= writeCompleteHandler;

                if (e.SocketError == System.Net.Sockets.SocketError.Success) {
                    tcs.SetResult(0);
                } else {
                    if (ct.IsCancellationRequested) {
                        tcs.SetCanceled();
                    } else {
                        tcs.SetException(new SocketException((Int32)e.SocketError));
                    }
                }
            };
            e.Completed += writeCompleteHandler;

            try {
                // Start the asynchronous operation
                if (!socket.SendToAsync(e)) {
                    writeCompleteHandler(socket, e);
                }

                return tcs.Task;
            } catch {
                // If an exception occurs, unregister the event handler
                e.Completed -= writeCompleteHandler;

                if (ct.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return tcs.Task;
                } else {
                    throw;
                }
            }
        }

        

        /// <summary>
        /// Close runs on a pool thread and its exceptions are swallowed, so the task always
        /// completes successfully.
        /// </summary>
        public static Task CloseAsync(this Socket socket) {
            return Task.Run(() =>
            {
                try {
                    socket.Close();
                } catch {
                }
            });
        }

        public static Task ShutdownAndCloseAsync(this Socket socket) {
            return Task.Run(() =>
            {
                try {
                    // Shutdown failures, for example on a socket that is not connected, are
                    // ignored so that Close still runs.
                    socket.Shutdown(SocketShutdown.Both);
                } catch {
                }
                try {
                    socket.Close();
                } catch {
                }
            });
        }


    }
}
