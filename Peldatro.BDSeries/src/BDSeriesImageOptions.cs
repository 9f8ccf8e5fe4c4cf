/*
 * Extends the base image options with device settings for sharpness, color level and exposure
 * compensation, plus a flag per setting that says whether the device supports it. Values and flags
 * are stored as given, with no range checks and no link between a flag and its value. Clone builds
 * a copy through the four-argument constructor and fills in the rest of the state in an object
 * initializer.
 */
using System;
using VideoSource;

namespace Peldatro.BDSeries
{
	[Serializable]
	public class BDSeriesImageOptions : ImageOptions
	{
		/// <summary>
		/// Each value defaults to 0 and takes the full byte range 0–255 unchanged, since the
		/// setters do no clamping.
		/// </summary>
		protected byte sharpness = 0;
		protected byte colorLevel = 0;
		protected byte expcomp = 0;

		/// <summary>
		/// Every flag starts true, so a new instance claims each setting is supported until a
		/// caller clears it; nothing in this class reads the flags before a value is set.
		/// </summary>
		protected bool isContrastSupported = true;
		protected bool isBrightnessSupported = true;
		protected bool isSharpnessSupported = true;
		protected bool isColorLevelSupported = true;
		protected bool isExpcompSupported = true;
		protected bool isHueSupported = true;

		public bool IsContrastSupported {
			get { return isContrastSupported; }
			set { isContrastSupported = value; }
		}
		public bool IsBrightnessSupported {
			get { return isBrightnessSupported; }
			set { isBrightnessSupported = value; }
		}
		public byte Sharpness
		{
			get { return sharpness; }
			set { sharpness = value; }
		}
		public bool IsSharpnessSupported
		{
			get { return isSharpnessSupported; }
			set { isSharpnessSupported = value; }
		}
		public byte ColorLevel
		{
			get { return colorLevel; }
			set { colorLevel = value; }
		}
		public bool IsColorLevelSupported
		{
			get { return isColorLevelSupported; }
			set { isColorLevelSupported = value; }
		}
		public byte Expcomp
		{
			get { return expcomp; }
			set { expcomp = value; }
		}
		public bool IsExpcompSupported
		{
			get { return isExpcompSupported; }
			set { isExpcompSupported = value; }
		}
		public bool IsHueSupported
		{
			get { return isHueSupported; }
			set { isHueSupported = value; }
		}

		public BDSeriesImageOptions() : base() { }

		/// <summary>
		/// Brightness and contrast go to the base constructor with 0 for its two middle arguments,
		/// and exposure compensation stays at its default 0.
		/// </summary>
		public BDSeriesImageOptions(byte brightness, byte colorLevel, byte contrast, byte sharpness)
			: base(brightness, 0, 0, contrast)
		{
			this.colorLevel = colorLevel;
			this.sharpness = sharpness;
		}

		/// <summary>
		/// The constructor call carries only four values, so the initializer copies what it does
		/// not take: exposure compensation, hue, saturation and all six support flags. Brightness,
		/// color level, contrast and sharpness are then assigned a second time, from the
		/// properties.
		/// </summary>
		public override object Clone()
		{
			return new BDSeriesImageOptions(brightness, colorLevel, contrast, sharpness)
			{
				expcomp = expcomp,
				Hue = base.Hue,
				Brightness = base.Brightness,
				ColorLevel = this.ColorLevel,
				Contrast = base.Contrast,
				Saturation = base.Saturation,
				Sharpness = this.Sharpness,
				isExpcompSupported = this.isExpcompSupported,
				isColorLevelSupported = this.isColorLevelSupported,
				isSharpnessSupported = this.isSharpnessSupported,
				isBrightnessSupported = this.isBrightnessSupported,
				isContrastSupported = this.isContrastSupported,
				isHueSupported = this.isHueSupported
			};
		}
	}
}
