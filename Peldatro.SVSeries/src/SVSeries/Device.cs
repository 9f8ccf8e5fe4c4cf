/*
 * Fills a video profile from a flat dictionary of device parameters whose keys end in the profile
 * key, and maps codec codes between device strings and StreamFormat. CreateProfile sets each
 * property only when its key is present, so absent keys leave the current value unchanged.
 * Supported resolutions and bitrates come from indexed key families, and the chosen resolution
 * reuses a matching entry from that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VideoSource;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Peldatro.AudioFilter;
using System.Reflection;
using Peldatro.AudioVideoFormats;

namespace Peldatro.SVSeries;

/// <summary>
/// 
/// </summary>
[Serializable]
public class SVSeriesProfile: VideoProfileInfo
{
	/// <summary>
	/// Text placed into the resolution-mismatch warning to show which device it concerns; empty
	/// when the single-argument constructor is used.
	/// </summary>
	private string deviceLogIdentifier = string.Empty;

	public SVSeriesProfile(int profileKey)
		: base(profileKey)
	{ }

	public SVSeriesProfile(int profileKey, string deviceLogIdentifier)
		: base(profileKey)
	{
		this.deviceLogIdentifier = deviceLogIdentifier;
	}

	private SVSeriesProfile(SVSeriesProfile original) : base(original)
	{
		deviceLogIdentifier = original.deviceLogIdentifier;
	}

	/// <summary>
	/// Only profiles with a positive Index report that they can be turned on, and the setter
	/// discards any assigned value.
	/// </summary>
	public override bool CanBeTurnedOn
	{
		get
		{
			return Index > 0;
		}
		set
		{ }
	}

    public override void CreateProfile(IDictionary values)
    {
        var fieldValue = string.Empty;

        // With ProfileKey "2", for example, this reads "media_profile_enabled_2"; only the value
        // "1" enables the profile, and any other value disables it.
        fieldValue = "media_profile_enabled_" + ProfileKey;
        if (values.Contains(fieldValue))
        {
            IsEnable = (values[fieldValue].ToString() == "1");
        }

        fieldValue = "media_profile_url_" + ProfileKey;
        if (values.Contains(fieldValue))
            Uri = values[fieldValue].ToString();

        fieldValue = "media_profile_codec_" + ProfileKey;
        if (values.Contains(fieldValue))
        {
            VideoFormat = StringToCodecType(values[fieldValue].ToString());
        }

        int width = 0;
        int height = 0;
        int i = 0;
        string KeyFormat = "media_resolution_{0}_supported_{1}";

        // The supported-resolution list is filled only while it is empty, so later calls keep the
        // first list. Width and height keys are matched by substring on the lowercased key and
        // then sorted, so the j-th width pairs with the j-th height.
        if (AvailableResolutions.Count == 0)
        {
            string paramW = string.Format(KeyFormat, "width", ProfileKey);
            string paramH = string.Format(KeyFormat, "height", ProfileKey);

            var kW = values.Keys.Cast<string>()
                    .Where(v => v.ToLower().Contains(paramW))
                    .OrderBy(v => v);

            var kH = values.Keys.Cast<string>()
                    .Where(v => v.ToLower().Contains(paramH))
                    .OrderBy(v => v);

            int cW = kW.Count();
            int cH = kH.Count();

            // A pair is added only when both values parse; when the two key counts differ, nothing
            // is added and a warning is logged instead.
            if (cH == cW)
            {
                if (cH > 0)
                    for (int j = 0; j < cH; j++)
                        if (int.TryParse(values[kW.ElementAt(j)].ToString(), out width) &&
                            int.TryParse(values[kH.ElementAt(j)].ToString(), out height))
                            AvailableResolutions.Add(new Peldatro.AudioVideoFormats.VideoResolution(width, height));
            }
            else
            {
                log.Warn(string.Format(ErrorMessages.NumberResolutionKeysNotMatch, deviceLogIdentifier));
            }
        }

        fieldValue = "media_profile_resolution_width_" + ProfileKey;
        // Unlike the supported-resolution parsing above, Convert.ToInt32 throws FormatException
        // here on a non-numeric value.
        if (values.Contains(fieldValue))
            width = Convert.ToInt32(values[fieldValue].ToString());

        fieldValue = "media_profile_resolution_height_" + ProfileKey;
        if (values.Contains(fieldValue))
            height = Convert.ToInt32(values[fieldValue].ToString());

        if (width > 0 && height > 0)
        {
            // Reuses the list entry of the same size, so that Resolution refers to an item of
            // AvailableResolutions; otherwise a new resolution is created.
            Resolution = AvailableResolutions.FirstOrDefault(r => r.Width == width && r.Height == height) ??
                new Peldatro.AudioVideoFormats.VideoResolution(width, height);
        }

        fieldValue = "media_profile_framerate_" + ProfileKey;
        if (values.Contains(fieldValue))
            FrameRate = Convert.ToSingle(values[fieldValue].ToString());

        fieldValue = "media_profile_ratecontrol_mode_" + ProfileKey;
        if (values.Contains(fieldValue))
        {
            // "0" selects CBR; any other value, including an empty string, selects VBR.
            RateControl = (values[fieldValue].ToString() == "0" ? RateControl.CBR : RateControl.VBR);
        }

        fieldValue = "media_profile_gop_" + ProfileKey;
        if (values.Contains(fieldValue))
            VideoKeyFrameInterval = Convert.ToInt32(values[fieldValue].ToString());

        fieldValue = "media_profile_ratecontrol_targetbitrate_" + ProfileKey;
        if (values.Contains(fieldValue))
            Bitrate = Convert.ToInt32(values[fieldValue].ToString());

        List<int> bitrates = new List<int>();
		i = 0;
		// Indices are read from [0] upward and stop at the first missing index, while a value that
		// does not parse is skipped without ending the loop. For example, [0]="512", [1]="x",
		// [2]="2048" give bitrates 512 and 2048, Min 512 and Max 2048.
		KeyFormat = "media_bitrate_supproted_{0}[{1}]";
		fieldValue = string.Format(KeyFormat, ProfileKey, i);
        int val;
		while (values.Contains(fieldValue))
        {
            if (int.TryParse(values[fieldValue].ToString(), out val))
            {
                bitrates.Add(val);
            }
            i++;
            fieldValue = string.Format(KeyFormat, ProfileKey, i);
        }
        // Available, minimum and maximum bitrates change only when at least one value parsed.
        if (bitrates.Count > 0)
        {
            AvailableBitrate = bitrates;
            MinBitrate = bitrates.Min();
            MaxBitrate = bitrates.Max();
        }

        // Convert.ToByte throws OverflowException for quality values outside 0 to 255.
        fieldValue = "media_profile_ratecontrol_quality_" + ProfileKey;
        if (values.Contains(fieldValue))
            MjpegQFactor = Convert.ToByte(values[fieldValue].ToString());
    }

	public override object Clone()
	{
		return new SVSeriesProfile(this);
	}

	public override string GetDetailedInformation()
	{
		// Builds a brace-enclosed block with one indented "label: value" line for each field that
		// is set; an empty key or name, the default video format and a null resolution are left
		// out.
		string format = "  {0}: {1}" + Environment.NewLine;
		StringBuilder sb = new StringBuilder(50);
		sb.AppendLine(Environment.NewLine + "{");
		if (!string.IsNullOrEmpty(ProfileKey))
			sb.AppendFormat(format, Messages.ProfileKey, ProfileKey);
		if (!string.IsNullOrEmpty(Name))
			sb.AppendFormat(format, Messages.ProfileName, Name);
        if (VideoFormat != default(StreamFormat))
            sb.AppendFormat(format, Messages.VideoFormat, VideoFormat.ToString());
        if (Resolution != null)
			sb.AppendFormat(format, Messages.Resolution, Resolution.Representation);
		sb.Append("}");
		return sb.ToString();
	}

    public static StreamFormat StringToCodecType(string codec)
    {
        switch(codec)
        {
            //0 - MPEG-4, 1 - H.264, 2 - MJPEG, 3 - AUTO
            case "0": 
                return StreamFormat.MPEG4;
            case "1": 
                return StreamFormat.H264; //1
            case "2": 
                return StreamFormat.MJPEG; //2
            case "3":
                return StreamFormat.HTTPVK_H26L; //26
        }
        // Any other string, including null, yields default(StreamFormat), which
        // GetDetailedInformation treats as unset.
        return default(StreamFormat);
    }

    public static string CodecToString(StreamFormat codec)
    {
        switch(codec)
        {
            case StreamFormat.MPEG4: 
                return "0";
            case StreamFormat.H264: 
                return "1";
            case StreamFormat.MJPEG: 
                return "2";
            case StreamFormat.HTTPVK_H26L:
                return "3";
        }
        // Formats without a device code give null rather than a string.
        return null;
    }

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
}

public class RTSPConfig
{
    public int RTSPPort
    { get; set; }
}
