/*
 * Wraps a track's header and media boxes and exposes track-level values. Each value is read from
 * one child and written through to every child that holds it, so the header and media copies of
 * times and duration stay in step. When a change can alter the media box's size, the track
 * subtracts the old child size, applies the change and adds the new size, keeping its own size
 * current. Serialization writes the track header, then any reference box, then the media box,
 * after this box's own header.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStream
{
    public class MP4TrakAtom : MP4Atom
    {
        public new const string Id = "trak";
        MP4MdiaAtom mdiaAtom;
        MP4TkhdAtom tkhdAtom;
        MP4TrefAtom trefAtom;

        public DateTime CreationTime
        {
            // Times are read from the header box only, while the setters write both children so
            // both carry the same times.
            get { return tkhdAtom != null ? tkhdAtom.CreationTime : DateTime.MinValue; }
            set
            {
                if (tkhdAtom != null) tkhdAtom.CreationTime = value;
                if (mdiaAtom != null) mdiaAtom.CreationTime = value;
            }
        }

        public DateTime ModificationTime
        {
            get { return tkhdAtom != null ? tkhdAtom.ModificationTime : DateTime.MinValue; }
            set
            {
                if (tkhdAtom != null) tkhdAtom.ModificationTime = value;
                if (mdiaAtom != null) mdiaAtom.ModificationTime = value;
            }
        }

        public int TimeScale
        {
            get { return mdiaAtom != null ? mdiaAtom.TimeScale : 0; }
            set { if (mdiaAtom != null) mdiaAtom.TimeScale = value; }
        }

        public bool IsVideo
        {
            get { return mdiaAtom != null ? mdiaAtom.IsVideo : false; }
        }

        public bool IsAudio
        {
            get { return mdiaAtom != null ? mdiaAtom.IsAudio : false; }
        }

        public StreamFormat Format {
            get { return mdiaAtom != null ? mdiaAtom.Format : 0; }
            set { if (mdiaAtom != null) mdiaAtom.Format = value; }
        }

        public VideoResolution Resolution 
        {
            get
            {
                // Returns null for a non-video track or for a track without a header box.
                return IsVideo && tkhdAtom != null ? new VideoResolution(tkhdAtom.Width, tkhdAtom.Height) : null;
            }
            set
            {
                if (IsVideo && tkhdAtom != null)
                {
                    // A null resolution zeroes the header's width and height. The media box
                    // receives the value as given, null included.
                    tkhdAtom.Width = value != null ? value.Width : 0;
                    tkhdAtom.Height = value != null ? value.Height : 0;
                }
                // IsVideo can only be true when mdiaAtom is set, so reaching this line implies a
                // media box exists; the same holds for the IsAudio and IsVideo checks below.
                if (IsVideo) mdiaAtom.Resolution = value;
            }
        }

        public int Duration
        {
            get { return mdiaAtom != null ? mdiaAtom.Duration : 0; }
            set
            {
                if (mdiaAtom != null) mdiaAtom.Duration = value;
                // The same value goes to both children, and the getter reads only the media box's
                // copy.
                if (tkhdAtom != null) tkhdAtom.Duration = value;
            }
        }

        public uint Bitrate
        {
            get { return mdiaAtom != null ? mdiaAtom.Bitrate : 0; }
            set { if (mdiaAtom != null) mdiaAtom.Bitrate = value; }
        }

        public long LastFrameTimeOffset {
            get {
                int dur = 0;
                if (Duration > 0 && TimeScale > 0 && mdiaAtom != null)
                    dur = mdiaAtom.LastFrameDuration;
                // Converts the last frame's length from TimeScale ticks to thousandths and
                // subtracts it from Duration. For example, Duration 10000, TimeScale 90000 and a
                // last frame of 3000 ticks give 10000 - 33 = 9967. Without a positive last-frame
                // length, the result is 0.
                return dur > 0 ? Duration - (int)((double)dur / (double)TimeScale * 1000) : 0;
            }
        }

        public WaveFormatEx WaveFormat 
        {
            get
            {
                return IsAudio ? mdiaAtom.WaveFormat : null;
            }
        }

        public byte[] DecoderSpecificInfo
        {
            get { return mdiaAtom != null ? mdiaAtom.DecoderSpecificInfo : null; }
            set
            {
                if (mdiaAtom != null)
                {
                    // New decoder info can change the media box's size, so its old size is taken
                    // out before the change and its new size is added after.
                    this.size -= mdiaAtom.Size;
                    mdiaAtom.DecoderSpecificInfo = value;
                    this.size += mdiaAtom.Size;
                }
            }
        }

        public int NalSizeFieldLength
        {
            get
            {
                return IsVideo ? mdiaAtom.NalSizeFieldLength : 0;
            }
        }

        public float AverageFrameRate 
        {
            get { return mdiaAtom != null ? mdiaAtom.AverageFrameRate : 0; }
        }

        public MP4TrakAtom(string id, long size, long position) : base(id, size, position) { }

        public MP4TrakAtom(int trackId, StreamFormat format) : this(trackId, format, null) { }

        public MP4TrakAtom(int trackId, StreamFormat format, WaveFormatEx waveFormatEx) : base("trak")
        {
            // The header goes first, then the media box. Each child's size is added after it is
            // attached, so size covers both.
            tkhdAtom = new MP4TkhdAtom(trackId);
            AddChild(tkhdAtom);

            size += tkhdAtom.Size;

            mdiaAtom = new MP4MdiaAtom(format, waveFormatEx);
            AddChild(mdiaAtom);

            size += mdiaAtom.Size;
        }

        public override void AddChild(MP4Atom child)
        {
            base.AddChild(child);

            if (child is MP4MdiaAtom)
                mdiaAtom = (MP4MdiaAtom)child;
            else if (child is MP4TkhdAtom)
                tkhdAtom = (MP4TkhdAtom)child;
            else if (child is MP4TrefAtom)
                trefAtom = (MP4TrefAtom)child;
            
        }

        public List<KeyFrameTableRow> KeyFrameTableLoad() {
            // Returns null when there is no media box or the time scale is not positive.
            return mdiaAtom != null && TimeScale > 0 ? mdiaAtom.KeyFrameTableLoad(TimeScale) : null;
        }

        public List<FrameTableRow> FrameTableLoad() {
            // Returns null unless the track is video or audio; the media box is told which frame
            // type to load.
            return mdiaAtom != null && (IsVideo || IsAudio) ? mdiaAtom.FrameTableLoad(TimeScale, IsVideo ? FrameType.Video : FrameType.Audio) : null;
        }

        public void FrameTableSet(List<FrameTableRow> frameTableRow, int offset) {
            if (mdiaAtom != null) {
                size -= mdiaAtom.Size;
                // The frame type is chosen from IsVideo alone, so a track that is not video is
                // passed the audio type.
                mdiaAtom.FrameTableSet(frameTableRow, IsVideo ? FrameType.Video : FrameType.Audio, offset);
                size += mdiaAtom.Size;
            }
        }

        public override byte[] ToByteArray()
        {
            using (var mem = new System.IO.MemoryStream())
            {
                byte[] headerBuffer = base.ToByteArray();
                // Each part may return nothing, and the output concatenates whatever bytes the
                // parts do return.
                if (headerBuffer != null)
                {
                    mem.Write(headerBuffer, 0, headerBuffer.Length);
                }

                if (tkhdAtom != null)
                {
                    // headerBuffer is reused to hold each child's bytes in turn.
                    headerBuffer = tkhdAtom.ToByteArray();
                    if (headerBuffer != null)
                    {
                        mem.Write(headerBuffer, 0, headerBuffer.Length);
                    }
                }

                if (trefAtom != null)
                {
                    headerBuffer = trefAtom.ToByteArray();
                    if (headerBuffer != null)
                    {
                        mem.Write(headerBuffer, 0, headerBuffer.Length);
                    }
                }

                if (mdiaAtom != null)
                {
                    headerBuffer = mdiaAtom.ToByteArray();
                    if (headerBuffer != null)
                    {
                        mem.Write(headerBuffer, 0, headerBuffer.Length);
                    }
                }
                return mem.ToArray();
            }
        }
    }
}
