/*
 * Enumerates the payload bytes of a buffer laid out as repeated blocks, each a 4-byte separator
 * followed by DataWordCount * 2 data bytes, stepping over every separator. Only the first
 * separator is read and checked; later ones are skipped by position, as if every block had its
 * length. A bad first separator does not fail construction: the error is stored and thrown from
 * MoveNext, while DataPortionLength stays -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Peldatro.Net.DeviceRequests;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries.SDK.MediaStream
{
    class G726DataParser : IEnumerator<byte>
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct G726Separator
        {
            internal short BeginMarker;
            internal byte DataWordCount;
            internal byte EndMarker;
        }

        /// <summary>
        /// Pack = 1 makes the separator 2 + 1 + 1 = 4 bytes.
        /// </summary>
        static readonly int g726HeaderLength = Marshal.SizeOf(typeof(G726Separator));

        IReadOnlyList<byte> _data;
        /// <summary>
        /// A value of -1 means enumeration has not started, and Current then returns 0.
        /// </summary>
        int _currentIdx = -1;
        int _firstDataIdx = -1;
        int _dataPortionLength = -1;
        int _dataSeriesLength = -1;
        Exception _parseException = null;

        /// <summary>
        /// Counts whole blocks only, so a trailing partial block adds nothing.
        /// </summary>
        internal int DataBytesCount => _data.Count / _dataSeriesLength * _dataPortionLength;

        internal int DataPortionLength => _dataPortionLength;

        #region IEnumerator impl
        public byte Current
        {
            get
            {
                if(_currentIdx < 0)
                {
                    return 0;
                }
                return _data[_currentIdx];
            }
        }

        public bool MoveNext()
        {
            if (_parseException != null)
            {
                throw _parseException;
            }
            if (_currentIdx >= _data.Count - 1)
            {
                return false;
            }
            if(_currentIdx < 0)
            {
                _currentIdx = _firstDataIdx;
            }
            else
            {
                _currentIdx++;
                // A position whose offset inside a block is below the separator length belongs to
                // a separator and is jumped over; with 84-byte blocks, index 84 becomes 88.
                if (_currentIdx % _dataSeriesLength < g726HeaderLength)
                {
                    _currentIdx += g726HeaderLength;
                }
            }
            return true;
        }

        public void Reset()
        {
            _currentIdx = -1;
        }

        public void Dispose()
        {
        }

        object IEnumerator.Current => Current;
        #endregion IEnumerator impl

        /// <summary>
        /// Rejects buffers shorter than one separator. Indices into _data are relative to the
        /// segment's offset.
        /// </summary>
        public G726DataParser(ArraySegment<byte> data)
        {
            if(data.Count < g726HeaderLength)
            {
                throw new ArgumentException(nameof(data));
            }

            ParseG726Header(data);

            _data = data;
        }

        void ParseG726Header(ArraySegment<byte> data)
        {
            _firstDataIdx = 0;
            // _firstDataIdx starts at 0, is passed by ref to the read, and is then used by
            // MoveNext as the first payload index.
            G726Separator g726Sep = data.ByteArrayToStructure<G726Separator>(ref _firstDataIdx);
            if (g726Sep.BeginMarker != 0x100 || g726Sep.EndMarker != 0)
            {
                _parseException = new SDKG726DataParseException(
                    typeof(G726Separator).Name);
                return;
            }
            _dataPortionLength = g726Sep.DataWordCount * 2;
            _dataSeriesLength = _dataPortionLength + g726HeaderLength;
        }
    }
}
