/*
 * Receives fixed-size records from a NetworkStream. Each record is Marshal.SizeOf of the requested
 * type in bytes, and IBufferObject.Fill sets its fields from the received bytes. Read blocks until
 * one record arrives. StartAsyncRead issues a BeginRead whose callback appends to a reused buffer,
 * takes out a complete record and any embedded ExceptionWrapper found by an ASCII marker, raises
 * the matching event, and calls StartAsyncRead again to keep the loop going. Each event subscriber
 * is invoked separately, and its exception is published instead of propagated. Dispose closes the
 * stream only when the receiver got it from a TcpClient.
 */
using System;
using System.Linq;
using System.Text;


using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net.NetworkInformation;

using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Net
{
    /// <summary>
    /// Binds with net stream
    /// Allows to receive data synchronously and asynchronously.
    /// At receive IBufferObject data, is build corresponding class.
    /// </summary>
    public class TcpClientReceiver : CheckDisposable, IClientReceiver
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger( typeof( TcpClientReceiver ) );

        /// <summary>
        /// The bytes searched for in the async buffer; where they occur, an ExceptionWrapper record
        /// starts instead of a regular record.
        /// </summary>
        private static readonly byte[] exceptionMarker = Encoding.ASCII.GetBytes( "EXCEPTION_WRAPPER" );

        /// <summary>
        /// Stream
        /// </summary>
        private readonly NetworkStream stream;
        /// <summary>
        /// Destination endpoint
        /// </summary>
        private readonly EndPoint clientEndPoint;

        /// <summary>
        /// Destination endpoint
        /// </summary>
        public IPEndPoint ClientEndPoint
        {
            get
            {
                // Null when the endpoint given is not an IPEndPoint; this value is what error
                // objects and log lines receive.
                return clientEndPoint as IPEndPoint;
            }
        }

        /// <summary>
        /// Async read buffer state
        /// </summary>
        private QueryBufferState bufferStateAsyncRead;

        /// <summary>
        /// Whether the receiver requested the stream itself.
        /// If the stream was passed from the outside, the receiver treats it as
        /// external and does not close it.
        /// </summary>
        private readonly bool isStreamWasRequested;

        /// <summary>
        /// Event occurs at a successful asynchronous receive request
        /// All asynchronous events are called from the default background thread.
        /// </summary>
        public event RequestReceivedEventHandler<IBufferObject> AsyncRequestReceived
        {
            // Synchronized locks on this instance; removing before adding means a handler is
            // registered at most once, however often it is subscribed.
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                asyncRequestReceived -= value;
                asyncRequestReceived += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                asyncRequestReceived -= value;
            }
        }

        /// <summary>
        /// Event occurs at a successful asynchronous receive request
        /// </summary>
        private RequestReceivedEventHandler<IBufferObject> asyncRequestReceived;


        /// <summary>
        /// Event occurs at a successful asynchronous receive request
        /// </summary>
        /// <param name="args"></param>
        private void OnAsyncRequestReceived( RequestReceivedEventArgs<IBufferObject> args )
        {
            // Copied to a local so a concurrent unsubscribe cannot null it between the check and
            // the call; each delegate in the invocation list is called on its own, so one throwing
            // subscriber does not stop the others.
            RequestReceivedEventHandler<IBufferObject> eventHandler = asyncRequestReceived;
            if ( eventHandler != null )
            {
                foreach ( RequestReceivedEventHandler<IBufferObject> subscriber
                    in eventHandler.GetInvocationList().Cast<RequestReceivedEventHandler<IBufferObject>>() )
                {
                    try
                    {
                        subscriber( this, args );
                    }
                    catch ( ThreadAbortException )
                    {
                        // ThreadAbortException is rethrown; any other subscriber failure is
                        // published as AsyncRequestReceivedSubscriberException, and a failure
                        // while publishing is dropped.
                        throw;
                    }
                    catch ( Exception subscriberException )
                    {
                        try
                        {
                            ExceptionManager.Publish( new AsyncRequestReceivedSubscriberException( ClientEndPoint, subscriberException ) );
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event occurs when an error is received asynchronously
        /// All asynchronous events are called from the default background thread.
        /// </summary>
        public event ExceptionReceivedEventHandler ReceiverErrorReceived
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                // Same single-registration rule as AsyncRequestReceived.
                this.asyncExceptionReceived -= value;
                this.asyncExceptionReceived += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.asyncExceptionReceived -= value;
            }
        }
        /// <summary>
        /// Event occurs when an error is received asynchronously
        /// </summary>
        private ExceptionReceivedEventHandler asyncExceptionReceived;


        /// <summary>
        /// Event occurs when an error is received asynchronously
        /// </summary>
        /// <param name="args"></param>
        private void OnAsyncExceptionReceived( ExceptionReceivedEventArgs args )
        {
            // Same per-subscriber isolation as OnAsyncRequestReceived, publishing
            // AsyncExceptionReceivedSubscriberException instead.
            ExceptionReceivedEventHandler eventHandler = asyncExceptionReceived;
            if( eventHandler != null )
            {
                foreach ( ExceptionReceivedEventHandler subscriber
                    in eventHandler.GetInvocationList().Cast<ExceptionReceivedEventHandler>() )
                {
                    try
                    {
                        subscriber( this, args );
                    }
                    catch ( ThreadAbortException )
                    {
                        throw;
                    }
                    catch ( Exception subscriberException )
                    {
                        try
                        {
                            ExceptionManager.Publish( new AsyncExceptionReceivedSubscriberException( ClientEndPoint, subscriberException ) );
                        }
                        catch
                        {                            
                        }
                    }
                }
            }
                
        }

        /// <summary>
        /// Connection lost status
        /// </summary>
        public bool IsConnectionLost { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientEndPoint">Destination endpoint</param>
        /// <param name="stream">Net stream</param>
        public TcpClientReceiver( EndPoint clientEndPoint, NetworkStream stream )
        {
            // stream is checked first, so a null TcpClient passed to the other constructor
            // surfaces as ArgumentNullException for stream.
            this.stream = stream ?? throw new ArgumentNullException( "stream" );
            this.clientEndPoint = clientEndPoint ??  throw new ArgumentNullException( "clientEndPoint" ); 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tcpClient">Connection client</param>
        public TcpClientReceiver( TcpClient tcpClient ) : this( tcpClient?.Client?.RemoteEndPoint, tcpClient?.GetStream() )
        {
            // Set after the chained constructor succeeds; it makes Dispose close the stream taken
            // from the TcpClient.
            isStreamWasRequested = true;
        }

        /// <summary>
        /// Determines the size of the transferred data
        /// </summary>
        /// <returns>Size of the transferred data</returns>
        private Int32 GetSize( Type value )
        {
            // Marshal.SizeOf gives the unmanaged layout size, so T must be a type Marshal can lay
            // out; this is the exact byte count read for each record.
            return Marshal.SizeOf( value );
        }

        /// <summary>
        /// Builds class bound with IBufferObject
        /// </summary>
        /// <typeparam name="T">Class bound with ICanSynchronousTransferable</typeparam>
        /// <returns>Class bound with ICanSynchronousTransferable</returns>
        /// <exception cref="ReceiveMessageProcessingException">Error parsing request</exception>
        private T ParseRequest<T>( Byte[] buffer ) where T: IBufferObject, new() {
            try
            {
                // A new T is filled from the whole buffer; any exception other than a thread abort
                // becomes ReceiveMessageProcessingException carrying the endpoint.
                T request = new T();
                request.Fill( buffer );
                return request;
            }
            catch ( ThreadAbortException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new ReceiveMessageProcessingException( ClientEndPoint, ex );
            }
        }


        /// <summary>
        /// Reads data flow in a buffer of specified size
        /// </summary>
        /// <param name="contentLength">Buffer size</param>
        /// <returns>Just read byte array, their count</returns>
        /// <exception cref="ReceiveDataException">Data reading error</exception>
        public QueryBufferState ReadInBuffer( Int32 contentLength ) {
            this.CheckDisposed();
            // Zero or negative lengths are rejected before any read.
            if ( contentLength <= 0 ) {
                throw new ArgumentOutOfRangeException( "contentLength", contentLength, string.Format( ErrorMessages.ArgumentOutOfRange, "contentLength", contentLength, 0, Int32.MaxValue ) );
            }
            try
            {               
                QueryBufferState bufferState = new QueryBufferState( contentLength );
                // Read may return fewer bytes than asked, so the loop advances Offset until
                // RemainLength is 0; a return of 0 means the peer closed, which ends the loop with
                // a partly filled state and no exception.
                do {
                    int read = stream.Read( bufferState.Buffer, bufferState.Offset, bufferState.RemainLength );
                    if ( read <= 0 ) {
                        break;
                    }
                    bufferState.Offset += read;
                } while( bufferState.RemainLength > 0 );

                // Diagnostics only: this warns when more data is waiting after a full buffer, or
                // when the buffer is short and nothing more is available. Errors in these checks
                // or in logging are swallowed, so they do not change the returned result.
                if ( log.IsWarnEnabled ) {
                    try {
                        if ( stream.DataAvailable ) {
                            // Some more data available
                            if ( bufferState.RemainLength <= 0 ) {
                                try {
                                    log.WarnFormat( LogMessages.Log_InBufferIsNoSpaceForWriting, ClientEndPoint, bufferState.BufferLength );
                                } catch {
                                }
                            }
                        } else {
                            // No more data available
                            if ( bufferState.RemainLength > 0 ) {
                                try {
                                    log.WarnFormat( LogMessages.Log_NoDataAvailableForReading, ClientEndPoint, bufferState.Offset, bufferState.BufferLength );
                                } catch {
                                }
                            }
                        }
                    } catch { }
                }

                return bufferState;
            }
            catch ( ThreadAbortException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                // Disposal is checked again before wrapping; for a SocketException the error code
                // name goes into ReceiveDataException, otherwise an empty string does.
                this.CheckDisposed();
                
                string socketError = "";
                if ( ex is SocketException )
                {
                    socketError = ( (SocketException)ex ).SocketErrorCode.ToString();
                }
                throw new ReceiveDataException( ClientEndPoint, ex, socketError );
            }
        }

        /// <summary>
        /// Реализация IClientReceiver.SynchronousRead
        /// <!--SRS(Service1.srs):SubsectionOfRequirements_SynchronousRead-->
        /// </summary>
        public T Read<T>() where T: IBufferObject, new() {
            this.CheckDisposed();
            int size = this.GetSize( typeof( T ) );
            // If the stream ends early the buffer is only partly filled, and T is still parsed
            // from it.
            var bufferState = this.ReadInBuffer( size );
            return ParseRequest<T>( bufferState.Buffer );
        }

        /// <summary>
        /// Реализация IClientReceiver.BeginRead
        /// <!--SRS(Service1.srs):SubsectionOfRequirements_BeginRead-->
        /// </summary>
        public void StartAsyncRead<T>(bool withError = false) where T: IBufferObject, new() {
            // Stops the async loop silently once the receiver is disposed or marked as lost; here
            // CheckDisposed(false) serves as a boolean test.
            if ( this.CheckDisposed( false ) || IsConnectionLost )
            {
                return;
            }
            int contentLength = GetSize( typeof( T ) );
            // Created on the first call only and reused by every later call, so unparsed bytes
            // carried over from one read stay at its start. With withError it holds at least 8192
            // bytes so an exception record can arrive alongside regular ones; without it, the
            // buffer fits exactly one record.
            if ( bufferStateAsyncRead == null ) {
                bufferStateAsyncRead = new QueryBufferState( ( withError ? Math.Max( contentLength, 8192 ) : contentLength ) );
            }

            try
            {
                // Reads only into the free tail, from Offset to the end of the buffer.
                stream.BeginRead( bufferStateAsyncRead.Buffer, bufferStateAsyncRead.Offset, bufferStateAsyncRead.RemainLength, ( result ) =>
                {
                    try
                    {
                        // A result of 0 means the stream ended; the callback then returns without
                        // issuing another read, which ends the loop.
                        int readed = stream.EndRead( result );

                        if ( readed > 0 )
                        {
                            bufferStateAsyncRead.Offset += readed;
                            // Find is treated as returning the marker's start within the first
                            // Offset bytes, or a negative value when it is absent.
                            int exceptionPosition = bufferStateAsyncRead.Buffer.Find(exceptionMarker, 0, bufferStateAsyncRead.Offset);

                            // Датаграмма запроса ошибки 300 байт - часто в буфер при чтении попадает вперемешку с другими датаграммами                            
                            if ( contentLength <= bufferStateAsyncRead.Offset )
                            {
                                // A record is parsed from the buffer start only when a full record
                                // has arrived and the marker is absent or starts after
                                // contentLength. Example: contentLength 64, Offset 100, marker at
                                // 80: the first 64 bytes are parsed, the other 36 move to the
                                // front, Offset becomes 36 and the marker position becomes 16.
                                if ( exceptionPosition < 0 || contentLength < exceptionPosition ) {
                                    // Extract from the buffer of the very beginning
                                    T requestInfo = ParseRequest<T>( bufferStateAsyncRead.Buffer );
                                    // extracted data are allocated
                                    bufferStateAsyncRead.Offset -= contentLength;
                                    System.Buffer.BlockCopy( bufferStateAsyncRead.Buffer, contentLength, bufferStateAsyncRead.Buffer, 0, bufferStateAsyncRead.Offset );
                                    if ( exceptionPosition > -1 ) {
                                        exceptionPosition -= contentLength;
                                    }
                                    // Raised after the buffer is compacted, so subscribers run
                                    // with the state already set for the next read.
                                    OnAsyncRequestReceived( new RequestReceivedEventArgs<IBufferObject>( requestInfo ) );
                                }                               
                            }

                            if ( exceptionPosition > -1 ) {
                                // The wrapper is parsed from the marker to the end of the buffer,
                                // and its PackedSize bytes are then cut out by moving the bytes
                                // after it down. Continuing the example with PackedSize 20, zero
                                // bytes move and Offset drops from 36 to 16.
                                ExceptionWrapper errorMessage = new ExceptionWrapper( bufferStateAsyncRead.Buffer, exceptionPosition, bufferStateAsyncRead.BufferLength - exceptionPosition );
                                // calculate the buffer fill status
                                System.Buffer.BlockCopy( bufferStateAsyncRead.Buffer, exceptionPosition + errorMessage.PackedSize, bufferStateAsyncRead.Buffer, exceptionPosition, bufferStateAsyncRead.Offset - exceptionPosition - errorMessage.PackedSize );
                                bufferStateAsyncRead.Offset -= errorMessage.PackedSize;
                                OnAsyncExceptionReceived( new ExceptionReceivedEventArgs( errorMessage ) );
                            }

                            // At most one record and one wrapper are taken per completion; any
                            // further complete data waits in the buffer until the next read
                            // completes, and this call starts that read.
                            this.StartAsyncRead<T>( withError );
                        }

                    }
                    catch ( ObjectDisposedException )
                    {
                    }                   
                    catch ( ReceiveMessageProcessingException rmpEx )
                    {
                        try
                        {
                            // A record that failed to parse is published, and the loop stops
                            // because StartAsyncRead is not called again on this path.
                            ExceptionManager.Publish( rmpEx );
                        }
                        catch
                        {                            
                        }
                    }
                    catch ( Exception ex )
                    {
                        // Other failures are published only while the receiver is live and
                        // connected; in either case no further read is issued.
                        if ( this.CheckDisposed( false ) || IsConnectionLost )
                        {
                            return;
                        }
                        try
                        {
                            ExceptionManager.Publish( new ReceiveDataException( ClientEndPoint, ex, "" ) );
                        }
                        catch
                        {
                            
                        }
                    }
                }, null );
            }
            catch ( ObjectDisposedException )
            {
            }
            catch ( Exception ex )
            {
                // Covers BeginRead failing on the calling thread, with the same rules as in the
                // callback.
                if ( this.CheckDisposed( false ) || IsConnectionLost )
                {
                    return;
                }
                try
                {
                    ExceptionManager.Publish( new ReceiveDataException( ClientEndPoint, ex, "" ) );
                }
                catch
                {                    
                }
            }
        }


        /// <summary>
        /// Закрытие стрима при диспозе
        /// </summary>
        /// <param name="disposing">признак, что вызвано явно</param>
        protected override void Dispose( Boolean disposing )
        {
            // The base disposal runs first; the stream is disposed only when it came from a
            // TcpClient, and a stream passed in directly is left to its owner.
            base.Dispose( disposing );

            if ( this.isStreamWasRequested )
            {
                // only if the received stream closes
                stream?.Dispose();
            }
        }

    }
}
