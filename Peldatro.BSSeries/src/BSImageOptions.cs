/*
 * Holds one camera's image settings on top of the base VideoSource.ImageOptions. It adds
 * sharpness, color level and exposure compensation values, plus flags saying which adjustments the
 * device supports. BSSeriesVideoOptions calls Clone when it copies settings, so a field added here
 * has to be copied in Clone as well.
 */
using System;
using Peldatro.Camera;

namespace Peldatro.BSSeries
{
	[Serializable()]
    public class BSImageOptions : VideoSource.ImageOptions
	{
		public bool IsContrastSupported 
		{
			get { return isContrastSupported; }
			set { isContrastSupported = value; }
		}

		/// <summary>
		/// Contrast, brightness and sharpness start as supported, while color level, exposure
		/// compensation and hue start as unsupported.
		/// </summary>
		protected bool isContrastSupported = true;

		public bool IsBrightnessSupported 
		{
			get { return isBrightnessSupported; }
			set { isBrightnessSupported = value; }
		}

		protected bool isBrightnessSupported = true;

		protected byte sharpness = default;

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

		protected bool isSharpnessSupported = true;

		/// <summary>
		/// Upper bound advertised for Sharpness; it defaults to the full byte range, 255, and the
		/// Sharpness setter does not check it.
		/// </summary>
		protected byte maxSharpness = 255;

		public byte MaxSharpness 
		{
			get { return maxSharpness; }
			set { maxSharpness = value; }
		}

		protected byte colorLevel = default;

		public byte ColorLevel 
		{
			get { return colorLevel; }
			set { colorLevel = value; }
		}

		protected bool isColorLevelSupported = false;

		public bool IsColorLevelSupported 
		{
			get { return isColorLevelSupported; }
			set { isColorLevelSupported = value; }
		}

		protected byte expcomp = default;

		public byte Expcomp 
		{
			get { return expcomp; }
			set { expcomp = value; }
		}

		protected bool isExpcompSupported = false;

		public bool IsExpcompSupported 
		{
			get { return isExpcompSupported; }
			set { isExpcompSupported = value; }
		}

		protected bool isHueSupported = false;

		public bool IsHueSupported 
		{
			get { return isHueSupported; }
			set { isHueSupported = value; }
		}

		public BSImageOptions()
			: base ()
		{
		}

		/// <summary>
		/// Only brightness and contrast go to the base constructor; colorLevel and sharpness are
		/// stored here, and every other value keeps its default.
		/// </summary>
		public BSImageOptions( byte brightness, byte colorLevel, byte contrast, byte sharpness)
			: base (brightness, 0, 0, contrast)
		{
			this.colorLevel = colorLevel;
			this.sharpness = sharpness;
		}

		public override object Clone()
		{
			// The constructor carries four values and the initializer copies the rest, including
			// the base-class Hue and Saturation and every support flag declared here, so each byte
			// and bool is duplicated into the new instance.
			return new BSImageOptions( brightness, colorLevel, contrast, sharpness )
			{ 
				expcomp = expcomp, 
				Hue = Hue, 
				Brightness = Brightness, 
				ColorLevel = ColorLevel, 
				Contrast = Contrast,
				Saturation = Saturation,
				Sharpness = Sharpness,
				MaxSharpness = MaxSharpness,
				isExpcompSupported = isExpcompSupported,
				isColorLevelSupported = isColorLevelSupported,
				isSharpnessSupported = isSharpnessSupported,
				isBrightnessSupported = isBrightnessSupported,
				isContrastSupported = isContrastSupported,
				isHueSupported = isHueSupported,
			};
		}
	}
}
