/*
 * Holds four byte-sized picture adjustments (brightness, hue, saturation, contrast) behind
 * IAMImageOptions. The fields are protected so subclasses can write them directly, and there is no
 * range checking beyond the byte type.
 */
using System;

namespace VideoSource
{
	/// <summary>
	/// Реализация IAMImageOptions c бесполезным public set/get.
	/// (Оставлена для совместимости)
	/// </summary>
	[Serializable]
	public class ImageOptions : IAMImageOptions, ICloneable
	{
		protected byte brightness;
		public byte Brightness
		{
			get { return brightness; }
			set { brightness = value; }
		}

		protected byte hue;
		public byte Hue
		{
			get { return hue; }
			set { hue = value; }
		}

		protected byte saturation;
		public byte Saturation
		{
			get { return saturation; }
			set { saturation = value; }
		}

		protected byte contrast;
		public byte Contrast
		{
			get { return contrast; }
			set { contrast = value; }
		}

		public ImageOptions()
		{
		}

		public ImageOptions(byte brightness, byte hue, byte saturation, byte contrast)
		{
			this.brightness = brightness;
			this.hue = hue;
			this.saturation = saturation;
			this.contrast = contrast;
		}

		/// <summary>
		/// MemberwiseClone copies every field, including those of any subclass; here all are bytes,
		/// so the copy is fully independent.
		/// </summary>
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
