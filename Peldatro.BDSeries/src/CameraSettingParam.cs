/*
 * Holds one camera setting as per-stream values parsed from a comma-separated string, along with
 * the lowercase names of the formats the camera reports. The indexer maps a StreamFormat to a slot
 * in the values array. Those slot numbers depend on whether "mpeg4" is among the formats: without
 * it, every slot after MJPEG moves down by one. ToString joins the values back into
 * comma-separated form, and Clone copies both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BDSeries
{
    public class CameraSettingParam : ICloneable
    {
        private string[] values;
        private List<string> formats;

        /// <summary>
        /// With mpeg4 listed, the slots are MJPEG 0, MPEG4 1, Secondary_MPEG4 2 and H264 3. Without
        /// it, values "a,b,c" read as MJPEG "a", Secondary_MPEG4 "b" and H264 "c", while MPEG4
        /// reads an empty string; any other format also reads empty.
        /// </summary>
        public string this[StreamFormat format]
        {
            get
            {
                if (format == StreamFormat.MJPEG)
                {
                    return values[0];
                } else if (format == StreamFormat.MPEG4) {
                    if (!IsMPEG4Support) return "";
                    return values[1];
                } else if (format == StreamFormat.Secondary_MPEG4 )
                {
                    if (!IsMPEG4Support) return values[1];
                    return values[2];
                } else if (format == StreamFormat.H264 )
                {
                    if (!IsMPEG4Support) return values[2];
                    return values[3];
                }
                return "";
            }
            // Writes use the same slot mapping as reads; a write to MPEG4 is ignored when mpeg4 is
            // not listed, as is a write to any format not handled here.
            set
            {
                if (format == StreamFormat.MJPEG)
                {
                    values[0] = value;
                }
                else if (format == StreamFormat.MPEG4 && IsMPEG4Support)
                {
                    values[1] = value;
                }
                else if (format == StreamFormat.Secondary_MPEG4)
                {
                    if (IsMPEG4Support)
                    {
                        values[2] = value;
                    }
                    else
                    {
                        values[1] = value;
                    }
                }
                else if (format == StreamFormat.H264)
                {
                    if (IsMPEG4Support)
                    {
                        values[3] = value;
                    }
                    else
                    {
                        values[2] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal array itself, so changes made through it alter this object.
        /// </summary>
        public string[] Values { get { return values; } }

        public bool IsMJPEGSupport { get { return formats.Contains("mjpeg"); } }

        public bool IsMPEG4Support { get { return formats.Contains("mpeg4"); } }

        public bool IsH264Support { get { return formats.Contains("h264"); } }

        public bool IsH264_2Support { get { return formats.Contains("h264_2"); } }

        public static string DisableValue { get { return "disable"; } }

        /// <summary>
        /// Counts the entries that differ from "disable", so "h264,disable,mjpeg" gives 2.
        /// </summary>
        public int EnabledChanels {
            get {
                int channels = 0;
                foreach(string value in values) {
                    if(value != DisableValue) channels++;
                }
                return channels;
            }
        }

        public CameraSettingParam(string presentation, string formats)
        {
            values = presentation.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Format names are lowercased so the Contains checks above match whatever case the
            // source uses; empty entries are dropped from both lists.
            this.formats = new List<string>(formats.ToLower().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // With more values than formats, a single "h264_2" entry is appended however large the
            // gap; four values with three formats therefore makes IsH264_2Support true.
            if (this.formats.Count < values.Length)
            {
                this.formats.Add("h264_2");
            }
        }

        public CameraSettingParam(string[] values, List<string> formats)
        {
            // Keeps the given array and list themselves rather than copies.
            this.values = values;
            this.formats = formats;
        }

        public override string ToString()
        {
            string presentation = values[0].IsNotNullOrEmpty() ? values[0] : string.Empty;
            
            // Entries that fail the IsNotNullOrEmpty check are left out together with their comma.
            for (int i = 1; i < values.Length; i++)
            {
                presentation += values[i].IsNotNullOrEmpty() ? "," + values[i] : string.Empty;
            }
            return presentation;
        }

        /// <summary>
        /// The clone gets its own copies of the values array and formats list, so writes through
        /// either object do not show up in the other.
        /// </summary>
        public object Clone()
        {
            return new CameraSettingParam((string[])values.Clone(), new List<string>(formats));
        }
    }
}
