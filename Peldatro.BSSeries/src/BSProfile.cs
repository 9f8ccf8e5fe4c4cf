/*
 * Turns a flat key/value settings table into one stream profile and keeps every parsed setting in
 * a single BSSeriesVideoOptions instance. The zero-based profile key becomes a one-based suffix,
 * and each setting is looked up under a name ending in that suffix. The overridden format,
 * resolution and frame-rate properties forward to the same options object, so the base type sees
 * what CreateProfile parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;

namespace Peldatro.BSSeries
{
    [Serializable]
    class BSProfile : VideoProfileInfo
    {
        public BSSeriesVideoOptions ProfileOptions { get; set; } = new BSSeriesVideoOptions();

        public override StreamFormat VideoFormat
        {
            get => this.ProfileOptions.VideoFormat;
            set => this.ProfileOptions.VideoFormat = value;
        }

        public override VideoResolution Resolution
        {
            get => this.ProfileOptions.Resolution;
            set => this.ProfileOptions.Resolution = value;
        }

        public override float FrameRate
        {
            get => this.ProfileOptions.FrameRate;
            set => this.ProfileOptions.FrameRate = value;
        }
        public BSProfile(string profileKey) : base(profileKey)
        {
        }
        public override void CreateProfile(IDictionary values)
        {
            // ProfileKey must parse as an integer or Convert.ToInt32 throws; key "0" gives num
            // "1", so the lookups become "enctype1", "resolution1" and so on.
            string num = (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            string key = "enctype" + (object)num;
            if (num == "1")
            {
                this.Name = "Main stream";
                this.ProfileOptions.MaxVideoBitrate = 16384;
                this.ProfileOptions.PossibleResolution = "704x576,704x288,352x288,176x144";
            }
            else if (num == "2")
            {
                this.Name = "Sub-stream";
                this.ProfileOptions.MaxVideoBitrate = 1024;
                this.ProfileOptions.PossibleResolution = "352x288,176x144";
            }
            else
                this.Name = "Unknown stream";

            if (values.Contains(key))
            {
                // Only "JPEG" and "H.264" map to a format; other text leaves VideoFormat as it
                // was.
                if (values[key].ToString() == "JPEG")
                    this.ProfileOptions.VideoFormat = StreamFormat.MJPEG;
                else if (values[key].ToString() == "H.264")
                    this.ProfileOptions.VideoFormat = StreamFormat.H264;
            }
            key = "resolution" + (object)num;
            if (values.Contains(key))
                this.ProfileOptions.ResolutionRepresentation = values[key].ToString().Replace('*', 'x');
            key = "framerate" + (object)num;
            if (values.Contains(key))
                this.ProfileOptions.FrameRate = Convert.ToInt32(values[key].ToString());
            key = "bitflowtype" + (object)num;
            if (values.Contains(key))
                this.ProfileOptions.RateControl = values[key].ToString();
            key = "keyinterval" + (object)num;
            if (values.Contains(key))
                this.ProfileOptions.KeyInterval = Convert.ToUInt32(values[key].ToString());
            key = "normalbitrate" + (object)num;
            if (values.Contains(key))
                this.ProfileOptions.Bitrate = Convert.ToUInt32(values[key].ToString());
            key = "imagequality" + (object)num;
            // Image quality is read last, so returning early here skips no other setting.
            if (!values.Contains(key))
                return;
            string imageQuality = values[key].ToString();
            // "Not So Good" has spaces that no enum member name can hold, so it is mapped by hand;
            // any other value goes to Enum.Parse, which is case-sensitive here and throws on text
            // that names no member.
            if(imageQuality == "Not So Good")
                this.ProfileOptions.ImageQuality = ImageQuality.NotSoGood;
            else
                this.ProfileOptions.ImageQuality = (ImageQuality)Enum.Parse(typeof(ImageQuality), values[key].ToString());
        }
    }
}
