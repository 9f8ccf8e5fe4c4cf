/*
 * Defines SV-series settings models and a version value. Video settings add a TV system to the
 * base and copy it through a copy constructor. Image settings hold brightness, contrast, color
 * level and sharpness as options created on first read against one shared mapping table. They read
 * those options from a device response hashtable and write the changed ones back as query
 * fragments scaled by 2.55. SVSoftwareVersion orders three unsigned parts and derives equality,
 * hashing and the comparison operators from that order.
 */
using System;
using System.Collections;
using System.Text;
using VideoSource;
using Peldatro.Camera.Settings;
using IHostAccessibleTimeout = VideoSource.IHostAccessibleTimeout;
using Peldatro.AudioVideoFormats;

namespace Peldatro.SVSeries;

/// <summary>
/// 
/// </summary>
[Serializable]
public class SVSeriesVideoSettings : BaseVideoSettings
{
    public SVSeriesVideoSettings()
		: base()
	{ }
	
	/// <summary>
	/// Base state comes through the base copy constructor, then TVSystem, the one field this class
	/// adds; a field added here later must also be copied or Clone will lose it.
	/// </summary>
	public SVSeriesVideoSettings(SVSeriesVideoSettings original)
		: base(original)
	{
		TVSystem = original.TVSystem;
	}

    public override bool IsVideoAdvancedSettingsAvailable
    {
        get { return false; }
    }

    public override bool IsDefaultParamsExist { get { return true; } }

    /// <summary>
    /// The internal setter limits assignment to this assembly; the copy constructor carries the
    /// value over.
    /// </summary>
    public Peldatro.AudioVideoFormats.TVSystem TVSystem { get; internal set; }

    public override object Clone()
	{
        return new SVSeriesVideoSettings(this);
    }
}

/// <summary>
/// 
/// </summary>
[Serializable]
public class SVSeriesImageSettings: BaseImageSettings
{
	/// <summary>
	/// Created on first read and added to options, so AcceptChanges and the copy constructor only
	/// ever see options some code has already read; the other three getters follow the same pattern
	/// with the same table.
	/// </summary>
	public override MappedIntOption Brightness
	{
		get
		{
			if (brightness == null)
			{
				brightness = new MappedIntOption(table, null);
                options.Add(brightness);
			}
			return brightness;
		}
	}

	public override MappedIntOption Contrast
	{
		get
		{
			if (contrast == null)
			{
				contrast = new MappedIntOption(table, null);
				options.Add(contrast);
			}
			return contrast;
		}
	}

	public override MappedIntOption ColorLevel
	{
		get
		{
			if (colorLevel == null)
			{
				colorLevel = new MappedIntOption(table, null);
                options.Add(colorLevel);
			}
			return colorLevel;
		}
	}

	public override MappedIntOption Sharpness
	{
		get
		{
			if (sharpness == null)
			{
				sharpness = new MappedIntOption(table, null);
                options.Add(sharpness);
			}
			return sharpness;
		}
	}

    public SVSeriesImageSettings()
        : base()
    { }

    /// <summary>
    /// Calls base() rather than copying base state, then reads through the getters only those
    /// options the original had created, so the copy registers the same set of options with the
    /// same values.
    /// </summary>
    public SVSeriesImageSettings(SVSeriesImageSettings original)
        : base()
    {
        // Must run before the getters below, which hand table to each new option; placed after
        // them, the copy's options would be bound to this instance's own freshly built table
        // instead of the original's.
        table = original.table;

        if (original.brightness != null)
            Brightness.Value = original.brightness.Value;
        if (original.contrast != null)
            Contrast.Value = original.contrast.Value;
        if (original.colorLevel != null)
            ColorLevel.Value = original.colorLevel.Value;
        if (original.sharpness != null)
            Sharpness.Value = original.sharpness.Value;
    }

	/// <summary>
	/// One MappingTable built with 0, 100 and 50 is shared by all four options, and copies share
	/// this same reference.
	/// </summary>
	MappingTable table = new MappingTable(0, 100, 50);

	/// <summary>
	/// Only options already registered in options are committed; unread ones do not exist yet.
	/// </summary>
	public override void AcceptChanges()
    {
        options.ForEach(op => op.AcceptChanges());
    }

    /// <summary>
    /// Multiplies by 2.55 and rounds twice, away from zero. The one-decimal step turns 50 × 2.55,
    /// which lands just under 127.5 in binary floating point, into an exact 127.5, so the final
    /// step gives 128 rather than 127; 100 gives 255 and 0 gives 0.
    /// </summary>
    public static double Scale(int value)
    {
        return Math.Round(Math.Round(value * 2.55, 1, MidpointRounding.AwayFromZero), MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// A key missing from the response leaves its option untouched and uncreated; a found value is
    /// stored as its string through RequestValue, and AcceptChanges then runs over every registered
    /// option.
    /// </summary>
    public override void ParseDeviceResponse(Hashtable response)
    {
        var fieldValue = string.Empty;

        fieldValue = "imaging_settings_brightness";
        if (response.Contains(fieldValue))
        {
            Brightness.RequestValue = response[fieldValue].ToString();
        }
        
        fieldValue = "imaging_settings_colorsaturation";
        if (response.Contains(fieldValue))
            ColorLevel.RequestValue = response[fieldValue].ToString();
        
        fieldValue = "imaging_settings_hue";
        // The hue key feeds Sharpness, and GetRequestString writes Sharpness back under the same
        // hue key.
        if (response.Contains(fieldValue))
            Sharpness.RequestValue = response[fieldValue].ToString();
        
        fieldValue = "imaging_settings_contrast";
        if (response.Contains(fieldValue))
            Contrast.RequestValue = response[fieldValue].ToString();
        
        AcceptChanges();
    }

	/// <summary>
	/// An option contributes only when both Visible and IsValueChanged are true, and reading the
	/// properties here creates any option not yet created. Each fragment starts with '&amp;' for
	/// appending to an existing query; the builder stays empty when nothing qualifies. Example:
	/// Brightness changed to 50 yields "&amp;imaging_settings_brightness=128".
	/// </summary>
	public override System.Text.StringBuilder GetRequestString()
	{
		StringBuilder requestValues = new StringBuilder();
		
        if (Brightness.Visible && Brightness.IsValueChanged)
            requestValues.Append("&imaging_settings_brightness=" + Scale(this.Brightness.Value).ToString());

        if (Contrast.Visible && Contrast.IsValueChanged)
            requestValues.Append("&imaging_settings_contrast=" + Scale(this.Contrast.Value).ToString());

        if (Sharpness.Visible && Sharpness.IsValueChanged)
            requestValues.Append("&imaging_settings_hue=" + Scale(this.Sharpness.Value).ToString());
        
        if (ColorLevel.Visible && ColorLevel.IsValueChanged)
            requestValues.Append("&imaging_settings_colorsaturation=" + Scale(this.ColorLevel.Value).ToString());

		return requestValues;
    }

    public override object Clone()
    {
        return new SVSeriesImageSettings(this);
    }
}

/// <summary>
/// Parts have private setters and are fixed at construction. SVFirmwareVersion.Software builds one
/// from the second, fourth and optional fifth firmware levels, so 51.7.58.75.0 gives 7.75.0.
/// </summary>
[Serializable]
public class SVSoftwareVersion : IComparable<SVSoftwareVersion>, IEquatable<SVSoftwareVersion>
{
    public uint Major { get; private set; }

    public uint Minor { get; private set; }

    public uint Revision { get; private set; }

    public SVSoftwareVersion(uint major, uint minor, uint revision)
    {
        Major = major;
        Minor = minor;
        Revision = revision;
    }

    /// <summary>
    /// Compares Major, then Minor, then Revision, stopping at the first difference, so 7.76.13 is
    /// above 7.75.99; any instance ranks above null.
    /// </summary>
    public int CompareTo(SVSoftwareVersion other)
    {
        if (ReferenceEquals(other, null))
            return 1;

        int result = Major.CompareTo(other.Major);
        if (result != 0)
            return result;

        result = Minor.CompareTo(other.Minor);
        if (result != 0)
            return result;

        return Revision.CompareTo(other.Revision);
    }

    public override bool Equals(object other)
    {
        if ((this as SVSoftwareVersion) == null && other == null)
            return true;

        SVSoftwareVersion castedOther = other as SVSoftwareVersion;
        if (castedOther == null)
            return false;

        return Equals(castedOther);
    }

    /// <summary>
    /// True exactly when all three parts match; a null argument gives false because CompareTo(null)
    /// returns 1.
    /// </summary>
    public bool Equals(SVSoftwareVersion other)
    {
        return CompareTo(other) == 0;
    }

    /// <summary>
    /// The ?. makes this a lifted int? comparison, so a null left operand gives false instead of
    /// throwing, and a null right gives false because CompareTo returns 1. With the explicit
    /// right-null checks in &gt; and &gt;=, every ordering operator returns false when either side
    /// is null, which is the result Distribute gets when its fwVersion is null.
    /// </summary>
    public static bool operator <(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        return left?.CompareTo(right) < 0;
    }

    public static bool operator >(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        if (ReferenceEquals(right, null))
            return false;

        return left?.CompareTo(right) > 0;
    }

    public static bool operator <=(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        return left?.CompareTo(right) <= 0;
    }

    public static bool operator >=(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        if (ReferenceEquals(right, null))
            return false;

        return left?.CompareTo(right) >= 0;
    }

    /// <summary>
    /// Two nulls are equal; a null on one side only is unequal, either through the first check or
    /// through CompareTo returning 1.
    /// </summary>
    public static bool operator ==(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        if (ReferenceEquals(left, null))
            return ReferenceEquals(right, null);

        return left.CompareTo(right) == 0;
    }

    public static bool operator !=(SVSoftwareVersion left, SVSoftwareVersion right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return $"{Major}.{Minor}.{Revision}";
    }

    /// <summary>
    /// Hashes the "Major.Minor.Revision" text, so versions equal under CompareTo, having identical
    /// parts, hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }
}
