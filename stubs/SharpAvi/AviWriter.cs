// Stand-in for SharpAvi's AviWriter (SharpAvi is not served): writes one RIFF 'AVI ' file with a
// header list (avih, one strl of strh + strf per stream), the frames in a movi list and an idx1
// index. The header is laid out at the first frame and rewritten with the totals on Close.
// OpenDML (files over 2 GB) is not written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SharpAvi.Codecs;

namespace SharpAvi.Output
{
    public class AviWriter : IDisposable
    {
        private const int AVIF_HASINDEX = 0x10;
        private const int AVIIF_KEYFRAME = 0x10;

        private readonly FileStream file;
        private readonly List<AviStream> streams = new List<AviStream>();
        private readonly List<IDisposable> ownedEncoders = new List<IDisposable>();
        private readonly List<(string id, int flags, int offset, int size)> index = new List<(string, int, int, int)>();
        /// <summary>Position of the 'movi' list type; -1 until the header is written.</summary>
        private long moviPosition = -1;
        private bool closed;

        /// <summary>Largest file size a RIFF AVI without OpenDML can hold (32-bit sizes and offsets).</summary>
        public static uint MaxFileSize => int.MaxValue;

        public AviWriter(string fileName)
        {
            file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        /// <summary>
        /// The rate is an int here, so a fractional rate such as 29.97 cannot be set; SharpAvi
        /// declares FramesPerSecond as a decimal.
        /// </summary>
        public int FramesPerSecond { get; set; } = 1;

        /// <summary>
        /// When this is left false, the file gets no index at all, because no OpenDML index is
        /// written either. SharpAvi by default writes only its OpenDML index and adds idx1 when
        /// this is set.
        /// </summary>
        public bool EmitIndex1 { get; set; }

        /// <summary>Size the file has once closed now: data written so far plus the index still to come.</summary>
        public long CurrentFileSize
        {
            get { lock (file) return file.Length + (EmitIndex1 ? 8 + 16L * index.Count : 0); }
        }

        public IAviVideoStream AddVideoStream(int width, int height, BitsPerPixel bitsPerPixel)
        {
            return Add(new AviVideoStream(this, streams.Count, width, height, bitsPerPixel, null), null);
        }

        public IAviVideoStream AddEncodingVideoStream(IVideoEncoder encoder, bool ownsEncoder, int width, int height)
        {
            return Add(new AviVideoStream(this, streams.Count, width, height, encoder.BitsPerPixel, encoder), ownsEncoder ? encoder : null);
        }

        public IAviAudioStream AddAudioStream(int channelCount, int samplesPerSecond, int bitsPerSample)
        {
            return Add(new AviAudioStream(this, streams.Count, channelCount, samplesPerSecond, bitsPerSample, null), null);
        }

        public IAviAudioStream AddEncodingAudioStream(IAudioEncoder encoder, bool ownsEncoder)
        {
            return Add(new AviAudioStream(this, streams.Count, 0, 0, 0, encoder), ownsEncoder ? encoder : null);
        }

        private T Add<T>(T stream, object encoder) where T : AviStream
        {
            lock (file)
            {
                // The header holds one strl per stream, so streams come before the first frame.
                if (moviPosition >= 0) throw new InvalidOperationException("Streams must be added before the first frame is written.");
                streams.Add(stream);
                if (encoder is IDisposable disposable) ownedEncoders.Add(disposable);
                return stream;
            }
        }

        internal void WriteChunk(AviStream stream, string type, byte[] data, int startIndex, int length, bool isKeyFrame)
        {
            lock (file)
            {
                if (closed) throw new ObjectDisposedException(nameof(AviWriter));
                if (moviPosition < 0) WriteHeader(0, 0);

                string id = stream.Index.ToString("00") + type;
                index.Add((id, isKeyFrame ? AVIIF_KEYFRAME : 0, (int)(file.Position - moviPosition), length));
                file.Write(Encoding.ASCII.GetBytes(id), 0, 4);
                file.Write(BitConverter.GetBytes(length), 0, 4);
                file.Write(data, startIndex, length);
                if ((length & 1) == 1) file.WriteByte(0); // chunks are word-aligned
                stream.MaxChunkSize = Math.Max(stream.MaxChunkSize, length);
            }
        }

        public void Close()
        {
            lock (file)
            {
                if (closed) return;
                foreach (var stream in streams) stream.Flush();
                closed = true;
                if (moviPosition < 0) WriteHeader(0, 0);

                long moviSize = file.Position - moviPosition;
                if (EmitIndex1)
                {
                    var w = new BinaryWriter(file);
                    w.Write(Encoding.ASCII.GetBytes("idx1"));
                    w.Write(16 * index.Count);
                    foreach (var entry in index)
                    {
                        w.Write(Encoding.ASCII.GetBytes(entry.id));
                        w.Write(entry.flags);
                        w.Write(entry.offset);
                        w.Write(entry.size);
                    }
                    w.Flush();
                }
                long riffSize = file.Position - 8;
                file.Seek(0, SeekOrigin.Begin);
                WriteHeader(riffSize, moviSize);
                file.Dispose();
            }
            foreach (var encoder in ownedEncoders) encoder.Dispose();
        }

        void IDisposable.Dispose()
        {
            Close();
        }

        /// <summary>Writes everything up to the 'movi' list type; the same length at the start and on Close.</summary>
        private void WriteHeader(long riffSize, long moviSize)
        {
            var w = new BinaryWriter(file);
            var video = streams.OfType<AviVideoStream>().FirstOrDefault();

            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write((int)riffSize);
            w.Write(Encoding.ASCII.GetBytes("AVI "));
            long hdrl = BeginList(w, "hdrl");

            BeginChunk(w, "avih", 56);
            w.Write(1000000 / FramesPerSecond);           // dwMicroSecPerFrame
            w.Write(0);                                    // dwMaxBytesPerSec
            w.Write(0);                                    // dwPaddingGranularity
            w.Write(EmitIndex1 ? AVIF_HASINDEX : 0);       // dwFlags
            w.Write(video?.FramesWritten ?? 0);            // dwTotalFrames
            w.Write(0);                                    // dwInitialFrames
            w.Write(streams.Count);                        // dwStreams
            w.Write(streams.Count == 0 ? 0 : streams.Max(s => s.MaxChunkSize)); // dwSuggestedBufferSize
            w.Write(video?.Width ?? 0);
            w.Write(video?.Height ?? 0);
            w.Write(new byte[16]);                         // dwReserved

            foreach (var stream in streams)
            {
                long strl = BeginList(w, "strl");
                var v = stream as AviVideoStream;
                var a = stream as AviAudioStream;

                BeginChunk(w, "strh", 56);
                w.Write(Encoding.ASCII.GetBytes(v != null ? "vids" : "auds"));
                w.Write(v != null ? v.Codec.Value : 0u);   // fccHandler
                w.Write(0);                                // dwFlags
                w.Write(0);                                // wPriority, wLanguage
                w.Write(0);                                // dwInitialFrames
                w.Write(v != null ? 1 : a.Scale);
                w.Write(v != null ? FramesPerSecond : a.Rate);
                w.Write(0);                                // dwStart
                w.Write(v != null ? v.FramesWritten : (int)(a.BytesWritten / Math.Max(1, a.Granularity)));
                w.Write(stream.MaxChunkSize);
                w.Write(-1);                               // dwQuality: default
                w.Write(v != null ? 0 : a.Granularity);    // dwSampleSize
                w.Write((short)0);
                w.Write((short)0);
                w.Write((short)(v?.Width ?? 0));
                w.Write((short)(v?.Height ?? 0));

                if (v != null)
                {
                    BeginChunk(w, "strf", 40);             // BITMAPINFOHEADER
                    w.Write(40);
                    w.Write(v.Width);
                    w.Write(v.Height);
                    w.Write((short)1);
                    w.Write((short)v.BitsPerPixel);
                    w.Write(v.Codec.Value);
                    w.Write(v.Width * v.Height * (int)v.BitsPerPixel / 8);
                    w.Write(new byte[16]);
                }
                else
                {
                    byte[] extra = a.FormatSpecificData ?? new byte[0];
                    BeginChunk(w, "strf", 18 + extra.Length); // WAVEFORMATEX
                    w.Write(a.Format);
                    w.Write((short)a.ChannelCount);
                    w.Write(a.SamplesPerSecond);
                    w.Write(a.BytesPerSecond);
                    w.Write((short)a.Granularity);
                    w.Write((short)a.BitsPerSample);
                    w.Write((short)extra.Length);
                    w.Write(extra);
                    if ((extra.Length & 1) == 1) w.Write((byte)0);
                }
                EndList(w, strl);
            }
            EndList(w, hdrl);

            w.Write(Encoding.ASCII.GetBytes("LIST"));
            w.Write((int)moviSize);
            moviPosition = file.Position;
            w.Write(Encoding.ASCII.GetBytes("movi"));
            w.Flush();
        }

        private static void BeginChunk(BinaryWriter w, string id, int size)
        {
            w.Write(Encoding.ASCII.GetBytes(id));
            w.Write(size);
        }

        private static long BeginList(BinaryWriter w, string type)
        {
            long start = w.BaseStream.Position;
            w.Write(Encoding.ASCII.GetBytes("LIST"));
            w.Write(0);
            w.Write(Encoding.ASCII.GetBytes(type));
            return start;
        }

        /// <summary>Fills in the size of a list begun at <paramref name="start"/>.</summary>
        private static void EndList(BinaryWriter w, long start)
        {
            long end = w.BaseStream.Position;
            w.BaseStream.Seek(start + 4, SeekOrigin.Begin);
            w.Write((int)(end - start - 8));
            w.BaseStream.Seek(end, SeekOrigin.Begin);
        }
    }
}
