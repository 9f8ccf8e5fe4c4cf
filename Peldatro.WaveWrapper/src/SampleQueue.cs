/*
 * Buffers a byte stream first in, first out in a list of equal-sized blocks: Write appends at
 * curWritePos in the last block, adding a block whenever that one is full, and Read consumes from
 * curReadPos in the first block, dropping each block once it is read to its end. Both share size
 * and the two positions, guarded by queueBusy, which is used as a non-blocking try-lock rather
 * than a wait; a call that finds it taken does nothing except bump BadWriteCount or BadReadCount.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using log4net;

namespace Peldatro.WaveWrapper
{
  public class SampleQueue
  {
    private int blockSize = 1024;
    private List<byte[]> blocks = new List<byte[]>();
    private int curWritePos = 0;
    private int curReadPos = 0;
    private AutoResetEvent queueBusy = new AutoResetEvent(true);
    private int size = 0;

    public int Size { get { return size; } }

    /// <summary>
    /// Starts with one empty block, so Write has a last block to fill.
    /// </summary>
    public SampleQueue(int blockSize)
    {
      this.blockSize = blockSize;
      blocks.Add(new byte[this.blockSize]);
    }

    private int totalWriteCount = 0;

    public int WriteCount { get { return totalWriteCount; } }

    private int totalReadCount = 0;
    public int ReadCount { get { return totalReadCount; } }

    private int totalAddBlockCount = 0;
    public int AddBlockCount { get { return totalAddBlockCount; } }

    private int totalRemoveBlockCount = 0;
    public int RemoveBlockCount { get { return totalRemoveBlockCount; } }

    private int badWriteCount = 0;
    public int BadWriteCount { get { return badWriteCount; } }

    private int badReadCount = 0;
    public int BadReadCount { get { return badReadCount; } }
  
    public void Write(byte[] buffer, int offset, int count)
    {
      // WaitOne(0) returns at once; on contention the whole buffer is dropped, not queued for
      // later.
      if (!queueBusy.WaitOne(0, true))
      {
        badWriteCount++;
        return;
      }
      try
      {
        int writeCount = count;
        int blockWriteCount = 0;
        int blockIndex = blocks.Count - 1;
        while (writeCount > 0)
        {
          if ((curWritePos == blockSize)||(blockIndex==-1))
          {
            try
            {
              blocks.Add(new byte[blockSize]);
              totalAddBlockCount++;
            }
            catch (Exception)
            {
            }
            blockIndex++;
            //--- если запись со смещением - это неправильно,
            //--- запись всегда начинается с 0-ой позиции
            curWritePos = 0;
          }

          // With blockSize 4 and 6 bytes written into an empty queue, 4 go to the first block, a
          // second block is added, and 2 go there, leaving curWritePos 2 and size 6.
          blockWriteCount = Math.Min(blockSize - curWritePos, writeCount);
          try
          {
            Buffer.BlockCopy(buffer, offset + count - writeCount, blocks[blockIndex], curWritePos, blockWriteCount);
          }
          catch (Exception)
          {
          }
          curWritePos += blockWriteCount;
          size += blockWriteCount;
          writeCount -= blockWriteCount;
        }
        totalWriteCount++;
      }
      finally
      {
        queueBusy.Set();
      }
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      int readCount = count; 
      int blockReadCount = 0;
      if (!queueBusy.WaitOne(0, true))
      {
        badReadCount++;
      }
      else
      {
        try
        {
          // The size check makes reads all-or-nothing: with fewer than count bytes queued, nothing
          // is copied and 0 is returned. Because readCount and size shrink together, the check
          // stays true once it has passed.
          while ((blocks.Count>0)&&(readCount > 0)&&(size - readCount >= 0))
          {
            if (curReadPos == blockSize)
            {
              blocks.RemoveAt(0);
              totalRemoveBlockCount++;
              curReadPos = 0;
            }
            if (blocks.Count > 0)
            {
              // Only the last block can be partly filled, so it is readable only up to
              // curWritePos.
              blockReadCount =
                Math.Min((blocks.Count == 1 ? curWritePos : blockSize) - curReadPos, readCount);
              try
              {
                Buffer.BlockCopy(
                  blocks[0], curReadPos, buffer, offset + count - readCount, blockReadCount);
              }
              catch (Exception)
              {
              }
              curReadPos += blockReadCount;
              readCount -= blockReadCount;
              size -= blockReadCount;
            }
          }
          totalReadCount++;
        }
        finally
        {
          queueBusy.Set();
        }
      }

      // Returns the bytes copied, which is either count or 0.
      return count - readCount;
    }
  }
}
