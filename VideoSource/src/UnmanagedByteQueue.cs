/*
 * Holds a FIFO byte queue in one block of unmanaged memory: writers append to its end and readers
 * drain it from the front. Both Write overloads and Read take an AutoResetEvent as a lock with a
 * bounded wait. A timed-out wait returns 0 and bumps a failure counter instead of blocking. Writes
 * grow the block to exactly the needed size through GetWriteAddress, copying the existing bytes.
 * Reads copy bytes out and slide the rest to the start. Failures inside the lock are wrapped in
 * queue read or write exceptions, and Dispose or the finalizer frees the memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace VideoSource
{
    public class UnmanagedByteQueue : IDisposable
    {
        //неуправляемая память, являющаяся очередью, и объект синхронизации доступа к ней между потоками
        private IntPtr queuePtr = IntPtr.Zero;                  //адрес памяти очереди
        /// <summary>
        /// This is the allocated size of the block. It only grows, until Dispose resets it to 0.
        /// </summary>
        private int queueMaxLength;                             //максимальная длина очереди
        private int queueLength;                                //длина очереди
        /// <summary>
        /// Used as a lock rather than a signal: because it starts set, the first WaitOne passes,
        /// and each holder must Set it again to release the next caller.
        /// </summary>
        private AutoResetEvent queueBusy = new AutoResetEvent(true);    //установлен, если очередь свободна
        
        //технологические поля
        private int timeout;                                    //таймаут ожидания для объекта синхронизации queue
        /// <summary>
        /// Counted only when the lock wait times out; exceptions are not counted here.
        /// </summary>
        private int unsuccessfulWriteAttempt;                   //число неудачных попыток записи
        private int unsuccessfulReadAttempt;                    //число неудачных попыток чтения
        private bool isDisposed;

        public int UnsuccessfulWriteAttempt
        {
            get { return unsuccessfulWriteAttempt; }
        }

        public int UnsuccessfulReadAttempt
        {
            get { return unsuccessfulReadAttempt; }
        }

        public int Length
        {
            get { return queueLength; }
        }

        public UnmanagedByteQueue(int timeout = 0)
        {
            // The timeout is in milliseconds and is never below 5, so the default 0 becomes a 5 ms
            // wait rather than a non-blocking try.
            this.timeout = Math.Max(timeout, 5);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UnmanagedByteQueue()
        {
            // Passing false means only the unmanaged block is freed; the event is left alone.
            Dispose(false);
        }

        /// <summary>
        /// The attribute lets the catch below receive an AccessViolationException from a bad source
        /// pointer, which is then wrapped as InternalException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int Write(IntPtr bufferPtr, int bufferLength)
        {
            int length = 0;
            // A zero pointer or a non-positive length returns 0 without touching the lock.
            if (bufferPtr != IntPtr.Zero && bufferLength > 0)
            {
                try
                {
                    // A timed-out wait returns 0 and counts a failed attempt; retrying is up to
                    // the caller.
                    if (queueBusy.WaitOne(timeout, true))
                    {
                        if (!isDisposed)
                        {
                            try
                            {
                                ToolsClass.memcpy(GetWriteAddress(bufferLength), bufferPtr, bufferLength);
                                // The length is raised only after the copy, so a failed copy
                                // leaves the readable contents unchanged even if GetWriteAddress
                                // already enlarged the block.
                                Interlocked.Add(ref queueLength, bufferLength);
                                length = bufferLength;
                            }
                            finally
                            {
                                // Releasing in finally keeps the lock from staying held when the
                                // copy throws.
                                queueBusy.Set();
                            }
                        }
                    }
                    else unsuccessfulWriteAttempt++;
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Exception innerException = ex is AccessViolationException ? new InternalException("AccessViolationException", ex.Message) : ex;

                    throw new UnmanagedByteQueueWriteException(queueLength, bufferLength, innerException);
                }
            }
            return length;
        }

        /// <summary>
        /// Works like the pointer overload, but copies dataLength bytes starting at dataOffset in
        /// the managed array. An offset and length that run past the array's end make Marshal.Copy
        /// throw, which surfaces as UnmanagedByteQueueWriteException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int Write(byte[] dataBuffer, int dataLength, int dataOffset = 0)
        {
            int length = 0;
            if (dataBuffer != null && dataLength > 0)
            {
                try
                {
                    if (queueBusy.WaitOne(timeout, true))
                    {
                        if (!isDisposed)
                        {
                            try
                            {
                                IntPtr writeAddress = GetWriteAddress(dataLength);
                                Marshal.Copy(dataBuffer, dataOffset, writeAddress, dataLength);

                                Interlocked.Add(ref queueLength, dataLength);
                                length = dataLength;
                            }
                            finally
                            {
                                queueBusy.Set();
                            }
                        }
                    }
                    else unsuccessfulWriteAttempt++;
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Exception innerException = ex is AccessViolationException ? new InternalException("AccessViolationException", ex.Message) : ex;

                    throw new UnmanagedByteQueueWriteException(queueLength, dataLength, innerException);
                }

            }
            return length;
        }

        /// <summary>
        /// Must run while the lock is held. Grows the block to exactly queueLength + dataLength,
        /// with no spare room. For example, with 100 bytes allocated, 80 queued and 30 to write, a
        /// 110-byte block is allocated, the 80 bytes are copied over, the old block is freed, and
        /// the address 80 bytes in is returned.
        /// </summary>
        private IntPtr GetWriteAddress(int dataLength)
        {
            if (queueMaxLength < queueLength + dataLength)    //памяти не хватает - выделяется новый блок
            {
                queueMaxLength = queueLength + dataLength;
                IntPtr newQueuePtr = Marshal.AllocHGlobal(queueMaxLength);
                if (queuePtr != IntPtr.Zero)
                {
                    if (queueLength > 0)
                    {
                        ToolsClass.memcpy(newQueuePtr, queuePtr, queueLength);
                    }
                    Marshal.FreeHGlobal(queuePtr);
                }
                queuePtr = newQueuePtr;
            }
            return queuePtr + queueLength;
        }

        /// <summary>
        /// Copies up to bufferLength bytes from the front into bufferPtr and returns how many were
        /// copied. It returns 0 when the queue is empty, the wait times out or the queue is
        /// disposed. The block itself is never shrunk.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int Read(IntPtr bufferPtr, int bufferLength)
        {
            int length = 0;
            int queueLengthTemp = 0;
            try
            {
                if (queueBusy.WaitOne(timeout, true))
                {
                    if (!isDisposed)
                    {
                        try
                        {
                            // This snapshot feeds the exception message if a copy fails.
                            queueLengthTemp = queueLength;
                            length = Math.Min(bufferLength, queueLengthTemp);
                            if (length > 0)
                            {
                                // With 100 bytes queued and a 40-byte buffer, length becomes 40,
                                // the first 40 bytes go out, and the remaining 60 are moved to the
                                // start of the block.
                                Interlocked.Add(ref queueLength, -length);
                                ToolsClass.memcpy(bufferPtr, queuePtr, length);
                                if (queueLength > 0)
                                {
                                    ToolsClass.memcpy(queuePtr, queuePtr + length, queueLength);
                                }
                            }
                        }
                        finally
                        {
                            queueBusy.Set();
                        }
                    }
                }
                else unsuccessfulReadAttempt++;
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Exception innerException = ex is AccessViolationException ? new InternalException("AccessViolationException", ex.Message) : ex;

                throw new UnmanagedByteQueueReadException(queueLengthTemp, bufferLength, innerException);
            }
            return length;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // Waiting with no timeout lets any Read or Write already in progress finish before
                // the queue is marked disposed.
                if (disposing && queueBusy != null) queueBusy.WaitOne();
                isDisposed = true;

                if (disposing && queueBusy != null)
                {
                    // The lock is already held at this point, and the event is then disposed.
                    queueBusy.WaitOne(0, true);
                    try
                    {
                        queueBusy.Dispose();
                    }
                    catch { }
                    finally
                    {
                        queueBusy = null;
                    }
                }

                // This part also runs from the finalizer, so the unmanaged memory is released even
                // if Dispose is never called.
                if (queuePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(queuePtr);
                    }
                    catch { }
                    finally
                    {
                        queuePtr = IntPtr.Zero;
                        // Subtracting the current length sets it to zero through Interlocked.
                        Interlocked.Add(ref queueLength, -queueLength);
                        queueMaxLength = 0;
                    }
                }
            }
        }
    }
}
