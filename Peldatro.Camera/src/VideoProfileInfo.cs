/*
 * Describes one camera video stream profile for a property grid: format, resolution, frame rate,
 * bitrate, key frame interval and MJPEG quality, each beside lists of allowed values. Several
 * setters clamp or adjust related values, so the order of assignment matters when many values are
 * loaded. GetFilteredProperties chooses which properties the grid shows,
 * GetSumPriorityFieldsByParameters scores a match against search parameters, and Clone copies
 * through the protected copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using VideoSource;
using Peldatro.Attributes;
using System.ComponentModel;
using Peldatro.AudioVideoFormats;


namespace Peldatro.Camera
{
  /// <summary>
  /// Класс который хранит в себе информацию о видео профиле камеры
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class VideoProfileInfo : ProfileInfo
  {
    [Browsable(false)]
    public virtual string Uri
    {
      get;
      set;
    }

    /// <summary>
    /// Индекс профиля
    /// </summary>
    public int Index { get; protected set; }

    /// <summary>
    /// Название профиля
    /// </summary>
    [DisplayName("Profile Name")]
    [LocalizedDescription("VideoProfileInfo_Name")]
    [LocalizedCategory("Common")]
    [ReadOnly(false)]
    public override string Name
    {
      // With no name set, a name is built from the localized OptionsLocalize.profile pattern and
      // the one-based index, so Index 0 fills in 1.
      get
      {
        if (name == null)
        {
          return string.Format(OptionsLocalize.profile, Index + 1);
        }
        else
          return name;
      }
      set
      {
        // Null or empty values are ignored, so once a name is set this setter can never bring back
        // the generated one.
        if (!string.IsNullOrEmpty(value))
        {
          name = value;
        }

      }
    }

    [Browsable(false)]

    public virtual bool CanBeTurnedOn
    {
      // Always false here, and the setter discards its value; both can be overridden because the
      // property is virtual.
      get
      {
        return false;
      }
      set
      {
      }
    }

    /// <summary>
    /// Формат видео потока
    /// </summary>
    [Description("Video format")]
    [DisplayName("Format")]
    [LocalizedDescription("VideoProfileInfo_VideoFormat")]
    [LocalizedCategory("Video")]
    public virtual StreamFormat VideoFormat { get; set; }

    //  Getter for enum list
    [Browsable(false)]
    public List<StreamFormat> AvailableStreamFormats = new List<StreamFormat>();

    /// <summary>
    /// Вариант кодирования видео потока (CBR или VBR)
    /// </summary>
    [Description("Rate control")]
    [DisplayName("Rate Control")]
    [LocalizedDescription("VideoProfileInfo_RateControl_description")]
    [LocalizedCategory("Video")]
    public RateControl RateControl { get; set; }
    
    /// <summary>
    /// CBR and VBR are offered by default, but the copy constructor replaces this list with the
    /// source's own list instance.
    /// </summary>
    [Browsable(false)]
    public List<RateControl> AvailableRateControl = new List<VideoSource.RateControl> { RateControl.CBR, RateControl.VBR };

    [Browsable(false)]
    public List<double> AvailableFps { get; set; }

    /// <summary>
    /// Частота кадров видео потока
    /// </summary>
    [Description("Frame rate")]
    [DisplayName("Frame Rate")]
    [LocalizedDescription("VideoProfileInfo_Framerate")]
    [LocalizedCategory("Video")]
    public virtual float FrameRate { get; set; }

    /// <summary>
    /// Starts at 1. Raising MinFramerate above the current FrameRate pulls FrameRate up: FrameRate
    /// 10 with MinFramerate 15 gives FrameRate 15. Lowering it never changes FrameRate.
    /// </summary>
    protected int minFramerate = 1;
    /// <summary>
    /// Минимальная частота кадров видео потока
    /// </summary>
    [DisplayName("MinFramerate")]
    [LocalizedDescription("VideoProfileInfo_MinFramerate_description")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public int MinFramerate
    {
      get
      {
        return minFramerate;
      }
      set
      {
        if (value > FrameRate)
          FrameRate = value;
        minFramerate = value;
      }
    }
    /// <summary>
    /// NonSerialized keeps subscribers out of serialization, so a deserialized profile has no
    /// handler. The MaxFramerate setter invokes this before storing the new maximum, so handlers
    /// still read the old MaxFramerate.
    /// </summary>
    [NonSerialized]
    public Action MaxFpsGoingToChange;

    protected int maxFramerate;

    /// <summary>
    /// Максимальная частота кадров видео потока
    /// </summary>
    [DisplayName("Maximum framerate")]
    [LocalizedDescription("VideoProfileInfo_MaxFramerate")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public int MaxFramerate
    {
      get
      {
        return maxFramerate;
      }
      set
      {
        if (this.maxFramerate != value)
        {
          // FrameRate is lowered when it exceeds the new maximum and filled in when it is still 0.
          // With a maximum of 25, FrameRate 0 becomes 25, FrameRate 30 becomes 25, and FrameRate
          // 20 stays 20.
          if (value < FrameRate || FrameRate == 0)
            FrameRate = value;
          MaxFpsGoingToChange?.Invoke();
          this.maxFramerate = value;
        }
      }
    }


    /// <summary>
    /// Минимальный битрейт видео потока
    /// </summary>
    [Browsable(false)]
    public int MinBitrate { get; set; }

    protected int maxBitrate;

    /// <summary>
    /// Максимальный битрэйт видео потока
    /// </summary>
    [DisplayName("Maximum bitrate")]
    [LocalizedDescription("VideoProfileInfo_MaxBitrate")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public int MaxBitrate
    {
      get
      {
        return maxBitrate;
      }
      set
      {
        // For example, MinBitrate 512 and value 256 give maxBitrate 512, and a bitrate of 2000
        // then becomes 512. The bitrate field is written directly, so the Bitrate setter's own
        // clamping is not run again.
        if (this.maxBitrate != value)
        {
          //  Не допускается установка limit'а ниже установленного минимального битрейта
          if (value < MinBitrate)
          {
            maxBitrate = MinBitrate;
          }
          else
            maxBitrate = value;

          //  если он становится меньше current, то присвоить максимальное значение current
          if (bitrate > maxBitrate)
          {
            bitrate = maxBitrate;
          }
        }
      }
    }

    /// <summary>
    /// Доступный диапаозн битрейтов видео потока
    /// </summary>
    [DisplayName("Available bitrate")]
    [LocalizedDescription("VideoProfileInfo_AvailableBitrate_description")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public List<int> AvailableBitrate { get; set; }

    /// <summary>
    /// Битрейт видео потока
    /// </summary>
    [DisplayName("Bittare")]
    [LocalizedDescription("VideoProfileInfo_Bitrate_description")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public int Bitrate
    {
      get
      {
        return bitrate;
      }
      set
      {
        // A bound of 0 means no bound on that side. With MinBitrate 0 and MaxBitrate 4096, a value
        // of 8000 becomes 4096 and 100 stays 100. With both bounds at 0, any value is kept.
        if ((MinBitrate > 0) && (value < MinBitrate))//  Инвариант с MinBitrate – если Value меньше, то значение MinBitrate
        {
          bitrate = MinBitrate;
        }
        else
          if ((MaxBitrate > 0) && (value > MaxBitrate))//  Инвариант с MaxBitrate – если Value больше, то значение MaxBitrate
          {
            bitrate = MaxBitrate;
          }
          else
            bitrate = value;
      }
    }
    protected int bitrate;

    int videoKeyFrameInterval;
    /// <summary>
    /// Интервал видео ключевых кадров
    /// </summary>
    [Browsable(false)]
    public int VideoKeyFrameInterval
    {
      get
      {
        return videoKeyFrameInterval;
      }
      set
      {
        // The lower bound applies even when FrameIntervalMin is 0 or negative, while
        // FrameIntervalMax limits only when above 0. With the default minimum 1 and maximum 0, a
        // value of 0 becomes 1 and 500 is kept.
        if (value < FrameIntervalMin) //  Инвариант с MinFrameInterval – если Value меньше, то значение MinFrameInterval
        {
          videoKeyFrameInterval = FrameIntervalMin;
        }
        else
        if ((FrameIntervalMax > 0) && (value > FrameIntervalMax)) //  Инвариант с MaxFrameInterval – если Value больше, то значение MaxFrameInterval
        {
          videoKeyFrameInterval = FrameIntervalMax;
        }
        else
          videoKeyFrameInterval = value;
      }
    }

    public int FrameIntervalMin { get; set; } = 1;

    /// <summary>
    /// максимальное значение диапазона межкадрового интервала
    /// </summary>
    [Browsable(false)]
    public int FrameIntervalMax { get; set; }

    private byte mjpegQFactor = 1;
    /// <summary>
    /// Фактор квантования видео ([1..255])
    /// </summary>
    [Browsable(false)]
    public virtual byte MaxMjpegQFactor
    {
      // 255 is also byte.MaxValue, so with these base bounds only the lower clamp in MjpegQFactor
      // can change a value, turning 0 into 1.
      get
      {
        return 255;
      }
    }

    /// <summary>
    /// Minimum value of quality (Q) factor used for jpeg format.
    /// </summary>
    [Browsable(false)]
    public virtual byte MinMjpegQFactor
    {
      get
      {
        return 1;
      }
    }

    //  Getter for enum list
    [Browsable(false)]
    public List<byte> AvailableQFactorValues
    {
      get;
      set;
    }

    /// <summary>
    /// Value of quality (Q) factor used for jpeg format. Range is from 1 up to 255.
    /// </summary>
    [Description("Jpeg quality factor")]
    [DisplayName("Quality factor")]
    [LocalizedDescription("VideoProfileInfo_QFactor")]
    [LocalizedCategory("Video")]    
    [TypeConverter(typeof(ByteRangeConverter))]
    [Browsable(false)]
    public byte MjpegQFactor
    {
      get
      {
        return mjpegQFactor;
      }
      set
      {
        if ((MinMjpegQFactor > 0) && (value < MinMjpegQFactor))//  Инвариант с MinQFactor – если Value меньше, то значение MinQFactor
        {
          mjpegQFactor = MinMjpegQFactor;
        }
        else
          if ((MaxMjpegQFactor > 0) && (value > MaxMjpegQFactor))//  Инвариант с MaxQFactor – если Value больше, то значение MaxQFactor
          {
            mjpegQFactor = MaxMjpegQFactor;
          }
          else
            mjpegQFactor = value;
      }
    }

    [Description("Video resolution")]
    [DisplayName("Resolution")]
    [LocalizedDescription("VideoProfileInfo_Resolution_description")]
    [LocalizedCategory("Video")]
    public virtual  VideoResolution Resolution { get; set; }

    [Browsable(false)]
    public List<VideoResolution> AvailableResolutions { get; set; } = new List<VideoResolution>();

    [Description("Video View Area Index")]
    [DisplayName("ViewAreaIndex")]
    [LocalizedDescription("VideoProfileInfo_ViewAreaIndex_description")]
    [LocalizedCategory("Video")]
    [Browsable(false)]
    public virtual int ViewAreaIndex { get; set; } = 0;


    public TVSystem TVFormat;


    /// <summary>
    /// Sets H264, an empty Uri and FrameRate 0. A zero FrameRate also hides that property in
    /// GetFilteredProperties. Index stays 0.
    /// </summary>
    public VideoProfileInfo(string profileKey)
      : base(profileKey)
    {
      this.Uri = string.Empty;
      this.VideoFormat = StreamFormat.H264;
      this.Resolution = new VideoResolution();
      this.FrameRate = 0;
      this.ViewAreaIndex = 0;
    }

    /// <summary>
    /// Uses the index both as the profile key and for the generated Name. Uri stays null and
    /// VideoFormat keeps its enum default.
    /// </summary>
    public VideoProfileInfo(int index)
      : base(index.ToString())
    {
      this.Index = index;
      this.Resolution = new VideoResolution();
    }

    /// <summary>
    /// All lists except AvailableResolutions are shared with the source by reference.
    /// AvailableResolutions gets a new list holding the same elements, and Resolution is taken
    /// through its Clone.
    /// </summary>
    protected VideoProfileInfo(VideoProfileInfo profile)
      : base(profile)
    {
      this.Uri = profile.Uri;
      this.VideoFormat = profile.VideoFormat;
      this.AvailableStreamFormats = profile.AvailableStreamFormats;
      this.Resolution = (VideoResolution)profile.Resolution.Clone();
      this.AvailableResolutions.AddRange(profile.AvailableResolutions);
      this.Index = profile.Index;
      this.FrameRate = profile.FrameRate;
      // The frame rate bounds go straight to the fields, so their setters neither change FrameRate
      // nor fire MaxFpsGoingToChange.
      this.maxFramerate = profile.MaxFramerate;
      this.minFramerate = profile.MinFramerate;
      this.AvailableFps = profile.AvailableFps;
      this.TVFormat = profile.TVFormat;
      this.CanBeTurnedOn = profile.CanBeTurnedOn;
      this.ViewAreaIndex = profile.ViewAreaIndex;

      this.AvailableRateControl = profile.AvailableRateControl;
      this.RateControl = profile.RateControl;
      // Bitrate is assigned while this instance's MinBitrate and MaxBitrate are still 0, so it is
      // copied unclamped. The MaxBitrate assignment two lines later pulls it down if it exceeds
      // the copied maximum.
      this.Bitrate = profile.Bitrate;
      this.MinBitrate = profile.MinBitrate;
      this.MaxBitrate = profile.MaxBitrate;
      this.AvailableBitrate = profile.AvailableBitrate;
      // The interval bounds are set before VideoKeyFrameInterval, so that value is clamped against
      // the copied range rather than the defaults.
      this.FrameIntervalMin = profile.FrameIntervalMin;
      this.FrameIntervalMax = profile.FrameIntervalMax;
      this.VideoKeyFrameInterval = profile.VideoKeyFrameInterval;
      this.MjpegQFactor = profile.MjpegQFactor;
      this.AvailableQFactorValues = profile.AvailableQFactorValues;
    }

    /// <summary>
    /// Adds the weight from parameters.Priority for each criterion that is given and matches: a
    /// non-null ProfileKey, a VideoFormat other than NONE, and a non-null Resolution. For instance,
    /// key weight 4 and resolution weight 1 with both matching and no format given yields 5. If
    /// nothing matches, the result is 0.
    /// </summary>
    public virtual uint GetSumPriorityFieldsByParameters(ProfileInfoSearchParams parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException("parameters");

      UInt16 _result = 0;

      ProfileInfoSearchParams.PriorityFields _prorityFields = parameters.Priority;

      string _profileKey = parameters.ProfileKey;
      StreamFormat _videoFormat = parameters.VideoFormat;
      VideoResolution _resolution = parameters.Resolution;

      if ((_profileKey != null) && (_profileKey == ProfileKey))
        _result += _prorityFields.ProfileKey;

      if ((_videoFormat != StreamFormat.NONE) && (_videoFormat == VideoFormat))
        _result += _prorityFields.VideoFormat;

      if (_resolution != null && _resolution.Equals(this.Resolution))
        _result += _prorityFields.Resolution;

      return _result;
    }

    protected override PropertyDescriptorCollection GetFilteredProperties(System.Attribute[] attributes)
    {
      // Passing true ignores any custom type descriptor, so this lookup returns the class's own
      // properties that carry the given attributes.
      PropertyDescriptorCollection _descriptors = TypeDescriptor.GetProperties(this, attributes, true);

      PropertyDescriptorCollection _filteredDescriptors = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

      foreach (PropertyDescriptor _prop in _descriptors)
      {
        bool ShouldShow = false;
        bool hasAttributes = false;

        // A property carrying DynamicPropertyFilterAttribute is shown if any such attribute names
        // a property whose current value, as text, is found by IndexOf in ShowOn. The named
        // property must exist and have a non-null value.
        foreach (System.Attribute attribute in _prop.Attributes)
        {
          if (attribute is DynamicPropertyFilterAttribute)
          {
            hasAttributes = true;
            DynamicPropertyFilterAttribute DynamicPropertyFilterAttribute = (DynamicPropertyFilterAttribute)attribute;

            PropertyDescriptor _propDescriptor = _descriptors[DynamicPropertyFilterAttribute.PropertyName];
            if (DynamicPropertyFilterAttribute.ShowOn.IndexOf(_propDescriptor.GetValue(this).ToString()) > -1)
            {
              ShouldShow = true;
            }
          }
        }

        if (!hasAttributes || ShouldShow)
        {
          // FrameRate is left out while its value is 0, so a profile with an unset frame rate does
          // not show it.
          if (_prop.Name == "FrameRate")
          {
            object _framerateValue = _prop.GetValue(this);
            if (_framerateValue is float && (float)_framerateValue == 0f)
              continue;
          }
          _filteredDescriptors.Add(_prop);
        }
      }
      return _filteredDescriptors;
    }

    public override string ToString()
    {
      // Formats as the video format, then the resolution's Representation in parentheses, then
      // Name.
      return string.Format("{0} ({1}) {2}", VideoFormat, this.Resolution.Representation, this.Name);
    }

    public override object Clone()
    {
      // Unless a derived class overrides this method, the copy is a plain VideoProfileInfo,
      // whatever the runtime type of this instance.
      return new VideoProfileInfo(this);
    }
  }
}
