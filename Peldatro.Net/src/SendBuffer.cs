/*
 * Manages one fixed-size byte array as a pool of variable-length regions for outgoing data,
 * allocated first-fit and released by their start offset. Fill reserves a region through
 * GetUnusedChunk, copies the caller's bytes into it and returns its offset; Free drops the
 * reservation once the bytes are no longer needed. The reserved regions live in usedChunks keyed
 * by offset, and every read or change of that list happens under its lock. Fills and frees can
 * raise OnFillFreeSendBuffer, and after Dispose later fills return -1 and later frees do nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.Net
{
    public class SendBuffer : IDisposable
    {
        /// <summary>
        /// Random value drawn at construction and written into the log messages; nothing checks it
        /// for uniqueness.
        /// </summary>
        private int bufferId;
        /// <summary>
        /// Shared by every instance, so the constructor locks it because Random is not safe for
        /// concurrent use.
        /// </summary>
        private static Random random = new Random();
        private byte[] content;
        /// <summary>
        /// Reserved regions keyed by start offset, so enumeration visits them in ascending address
        /// order, which the first-fit scan in GetUnusedChunk relies on; regions never overlap.
        /// </summary>
        private SortedList<int, UsedChunk> usedChunks = new SortedList<int, UsedChunk>();
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public int BufferId
        {
            get { return bufferId; }
        }
        /// <summary>
        /// Boxed flag that also serves as the lock object around fills, frees, allocation and
        /// disposal.
        /// </summary>
        private volatile object isDisposed = false;
        /// <summary>
        /// Milliseconds GetUnusedChunk keeps retrying when no region fits; 0 means fail on the
        /// first attempt.
        /// </summary>
        private uint getUnusedChunkTimeout = 0;

        public byte[] Content
        {
            get { return content; }
        }

        public int UsedSize
        {
            get
            {
                int usedSize = 0;
                // Copied to a local because Dispose sets the field to null; after disposal the
                // size reads as 0.
                SortedList<int, UsedChunk> chunks = usedChunks;
                if (chunks == null)
                    return 0;
                lock (chunks)
                {
                    foreach (int key in chunks.Keys)
                    {
                        usedSize += chunks[key].length;
                    }
                }
                return usedSize;
            }
        }

        public uint GetUnusedChunkTimeout
        {
            get => getUnusedChunkTimeout;
            set => getUnusedChunkTimeout = value;
        }

        public SendBuffer(uint size) : this(size, 0) { }

        public SendBuffer(uint size, uint getUnusedChunkTimeout)
        {
            lock (random)
                bufferId = random.Next();
            content = new byte[size];
            this.getUnusedChunkTimeout = getUnusedChunkTimeout;            
        }

        /// <summary>
        /// Uses defaultOperationId, so no Fill event is raised for the region, although its later
        /// Free still raises one.
        /// </summary>
        public int Fill(IntPtr bufferPtr, int fragmentLength)
        {
            return Fill(bufferPtr, fragmentLength, defaultOperationId);
        }

        /// <summary>
        /// Reserves a region first, outside the disposal lock, then copies fragmentLength bytes
        /// from unmanaged memory into it and returns the region's offset, or -1 once disposed.
        /// Throws SendBufferOverflow when no region fits in time, because this path always asks
        /// GetUnusedChunk for the exception.
        /// </summary>
        public int Fill(IntPtr bufferPtr, int fragmentLength, int operationId)
        {
            int usedBeg = -1;
            usedBeg = GetUnusedChunk(fragmentLength, operationId);
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return -1;
                Marshal.Copy(bufferPtr, content, usedBeg, fragmentLength);
                // The Fill event is raised only for caller-supplied ids, and while the disposal
                // lock is still held, so handlers run before a concurrent Dispose can set the
                // flag.
                if (operationId != defaultOperationId && OnFillFreeSendBuffer != null)
                {
                    FillFreeSendBufferEventArgs eventArgs = new FillFreeSendBufferEventArgs
                        (SendBufferOperation.Fill, usedBeg, fragmentLength, operationId);
                    OnFillFreeSendBuffer(eventArgs);
                }
            }
            if (usedBeg != -1 && log.IsDebugEnabled)
                log.Debug(string.Format(Peldatro.Net.LogMessages.Log_FillBuffer, bufferId, operationId, fragmentLength, usedBeg));
            return usedBeg;
        }

        public int Fill(byte[] buffer, int fragmentOffset, int fragmentLength)
        {
            return Fill(buffer, fragmentOffset, fragmentLength, defaultOperationId);
        }

        /// <summary>
        /// Same as the pointer version, but copies from a managed array starting at fragmentOffset;
        /// the id stored with the region is reported back when it is freed.
        /// </summary>
        public int Fill(byte[] buffer, int fragmentOffset, int fragmentLength, int fragmentId)
        {
            int usedBeg = -1;
            usedBeg = GetUnusedChunk(fragmentLength, fragmentId);
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return -1;
                Buffer.BlockCopy(buffer, fragmentOffset, content, usedBeg, fragmentLength);
                if (fragmentId != defaultOperationId && OnFillFreeSendBuffer != null)
                {
                    FillFreeSendBufferEventArgs eventArgs = new FillFreeSendBufferEventArgs
                        (SendBufferOperation.Fill, usedBeg, fragmentLength, fragmentId);
                    OnFillFreeSendBuffer(eventArgs);
                }
            }
            if (usedBeg != -1 && log.IsDebugEnabled)
                log.Debug(string.Format(Peldatro.Net.LogMessages.Log_FillBuffer, bufferId, fragmentId, fragmentLength, usedBeg));
            return usedBeg;
        }

        /// <summary>
        /// Releases the region that starts exactly at offset; any other offset, or one already
        /// freed, is ignored with no event and no error. The Free event carries the length and id
        /// recorded when the region was reserved.
        /// </summary>
        public void Free(int offset)
        {
            int length = -1;
            int fragmentId = defaultOperationId;
            lock(isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                lock (usedChunks)
                {
                    if (usedChunks.ContainsKey(offset))
                    {
                        length = usedChunks[offset].length;
                        fragmentId = usedChunks[offset].chunkId;
                        usedChunks.Remove(offset);
                    }
                }
                if (length != -1 && OnFillFreeSendBuffer != null)
                {
                    FillFreeSendBufferEventArgs eventArgs = new FillFreeSendBufferEventArgs
                        (SendBufferOperation.Free, offset, length, fragmentId);
                    OnFillFreeSendBuffer(eventArgs);
                }
            }
            if(length != -1 && log.IsDebugEnabled)
                log.Debug(string.Format(Peldatro.Net.LogMessages.Log_FreeBuffer, fragmentId, length, offset, bufferId));
        }

        public int GetUnusedChunk(int length, bool withException)
        {
            return GetUnusedChunk(length, withException, defaultOperationId);
        }

        public int GetUnusedChunk(int length)
        {
            return GetUnusedChunk(length, true, defaultOperationId);
        }

        public int GetUnusedChunk(int length, int operationId)
        {
            return GetUnusedChunk(length, true, operationId);
        }

        /// <summary>
        /// First-fit allocation: walks the regions in offset order, moving the candidate start past
        /// each one until the gap before the next region is big enough. Example with 100 bytes and
        /// regions at 0 (10 bytes) and 30 (20 bytes): asking for 15 stops at key 30 because 10+15
        /// &lt;= 30 and returns 10; asking for 25 passes both regions, ends at 50, and since 75
        /// &lt;= 100 returns 50.
        /// </summary>
        public int GetUnusedChunk(int fragmentLength, bool withException, int operationId)
        {       
            int offset = 0;
            DateTime startTime = DateTime.Now;
            while(true)
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return -1;
                    lock (usedChunks)
                    {
                        foreach (int key in usedChunks.Keys)
                        {
                            if ((offset + fragmentLength) <= key)
                                break;
                            offset = key + usedChunks[key].length;
                        }
                        // Covers both a gap found by the break and the free tail after the last
                        // region.
                        if ((offset + fragmentLength) <= content.Length)
                        {
                            usedChunks.Add(offset, new UsedChunk(fragmentLength, operationId));
                            return offset;
                        }
                    }
                    // With no timeout a full buffer fails at once; otherwise the loop retries
                    // until the elapsed time exceeds the limit.
                    if (getUnusedChunkTimeout == 0 || (DateTime.Now - startTime).TotalMilliseconds > getUnusedChunkTimeout)
                    {
                        // At debug level the failure logs every reserved region as offset and
                        // length, which shows how the space is fragmented.
                        if (log.IsDebugEnabled)
                        {
                            string bufferUsedChunksInfo = "";
                            int usedSize = 0;
                            lock (usedChunks)
                            {
                                foreach (int key in usedChunks.Keys)
                                {
                                    usedSize += usedChunks[key].length;
                                    bufferUsedChunksInfo += string.Format("  {0} ({1}){2}", key, usedChunks[key].length, Environment.NewLine);
                                }
                            }
                            log.Debug(string.Format(Peldatro.Net.LogMessages.Log_UsedChunksList,
                                bufferId, fragmentLength, usedSize, Environment.NewLine, bufferUsedChunksInfo));
                        }
                            
                        // Returns -1 only when the caller opted out of the exception.
                        if(!withException)
                            return -1;
                        throw new SendBufferOverflow(fragmentLength);
                    }
                }
                // Sleeps outside both locks so other threads can free regions before the next
                // scan.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// The unlocked check is a fast path; the second check under the lock lets only one caller
        /// set the flag before the region list and array are released.
        /// </summary>
        public void Dispose()
        {
            if ((bool)isDisposed)
                return;
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                isDisposed = true;
            }
            usedChunks = null;
            content   = null;
        }

        /// <summary>
        /// Length and id recorded for one reserved region; its start offset is the key it is stored
        /// under.
        /// </summary>
        private class UsedChunk
        {
            public int length;
            public int chunkId = -1;
            public UsedChunk(int length)
            {
                this.length = length;
            }
            public UsedChunk(int length, int chunkId)
            {
                this.length = length;
                this.chunkId = chunkId;
            }
        }
        public event FillFreeSendBufferDelegate OnFillFreeSendBuffer;
        public delegate void FillFreeSendBufferDelegate(FillFreeSendBufferEventArgs eventArgs);
        /// <summary>
        /// Id used when the caller gives none; Fill events are not raised for regions carrying it.
        /// </summary>
        public static int defaultOperationId = -1;
        public bool IsDisposed
        {
            get { return (bool)isDisposed; }
        }
    }
}
