/*
 * Extends the base image options with sharpness and exposure-target levels, per-setting support
 * flags, per-setting default levels, and exposure, shutter and gain text. Every support flag
 * starts true and every default starts 0, so a new instance reports all settings as supported
 * until the flags are cleared. Properties only store values; no setter checks a support flag or
 * any range beyond byte's 0–255. Clone rebuilds the instance through the six-level constructor and
 * copies the remaining fields in its initializer.
 */
using System;
using VideoSource;

namespace Peldatro.NSeries
{
	[Serializable]
	public class NSeriesImageOptions : VideoSource.ImageOptions
	{
        #region FIELDS

        /// <summary>
        /// Protected so that derived classes can read and change them directly; the parameterless
        /// constructor leaves both at 0.
        /// </summary>
        protected byte exptarget;
		protected byte sharpness;
        #endregion

        /// <summary>
        /// The support flags are plain stored values that no code here consults, so setting a level
        /// for an unsupported setting is not rejected.
        /// </summary>
        protected bool isContrastSupported = true;
		public bool IsContrastSupported
		{
			get { return this.isContrastSupported; }
            set { this.isContrastSupported = value; }
		}
		protected bool isBrightnessSupported = true;
		public bool IsBrightnessSupported
		{
			get { return this.isBrightnessSupported; }
			set { this.isBrightnessSupported = value; }
		}
		protected bool isSaturationSupported = true;
		public bool IsSaturationSupported
		{
			get { return this.isSaturationSupported; }
			set { this.isSaturationSupported = value; }
		}
		protected bool isHueSupported = true;
		public bool IsHueSupported
		{
			get { return this.isHueSupported; }
			set { this.isHueSupported = value; }
		}
		protected bool isExpTargetSupported = true;
		public byte ExpTarget
		{
			get { return this.exptarget; }
			set { this.exptarget = value; }
		}
		public bool IsExpTargetSupported
		{
			get { return this.isExpTargetSupported; }
			set { this.isExpTargetSupported = value; }
		}
		protected bool isSharpnessSupported = true;
		public byte Sharpness
		{
			get { return this.sharpness; }
			set { this.sharpness = value; }
		}
		public bool IsSharpnessSupported
		{
			get { return this.isSharpnessSupported; }
			set { this.isSharpnessSupported = value; }
		}

        #region Default Values
        /// <summary>
        /// Defaults are kept apart from the current levels, and nothing in this class copies a
        /// default into its level.
        /// </summary>
        protected byte brightness_default = 0;
        public byte Brightness_Default
        {
            get { return this.brightness_default; }
            set { this.brightness_default = value; }
        }

        protected byte hue_default = 0;
        public byte Hue_Default
        {
            get { return this.hue_default; }
            set { this.hue_default = value; }
        }

        protected byte saturation_default = 0;
        public byte Saturation_Default
        {
            get { return this.saturation_default; }
            set { this.saturation_default = value; }
        }

        protected byte contrast_default = 0;
        public byte Contrast_Default
        {
            get { return this.contrast_default; }
            set { this.contrast_default = value; }
        }

        protected byte sharpness_default = 0;
        public byte Sharpness_Default
        {
            get { return this.sharpness_default; }
            set { this.sharpness_default = value; }
        }
        protected byte exptarget_default = 0;
        public byte ExpTarget_Default
        {
            get { return this.exptarget_default; }
            set { this.exptarget_default = value; }
        }
        #endregion

        /// <summary>
        /// Exposure, shutter speed and gain are kept as free text and passed through unchanged.
        /// </summary>
        protected string exposure;
		public string Exposure
		{
			get { return exposure; }
			set { exposure = value; }
		}
		
		protected string shutterSpeed;
		public string ShutterSpeed
		{
			get { return shutterSpeed; }
			set { shutterSpeed = value; }
		}
		
		protected string gain;
		public string Gain
		{
			get { return gain; }
			set { gain = value; }
		}
		
		protected bool slowShutter;
		public bool SlowShutter
		{
			get { return slowShutter; }
			set { slowShutter = value; }
		}

		public NSeriesImageOptions() : base()
		{
		}

		/// <summary>
		/// The first four levels go to the base constructor, and sharpness and exposure target are
		/// stored here. Support flags and defaults keep their initial values.
		/// </summary>
		public NSeriesImageOptions(byte brightness, byte hue, byte saturation, byte contrast, byte sharpness, byte exptarget)
			: base(brightness, hue, saturation, contrast)
		{
			this.sharpness = sharpness;
			this.exptarget = exptarget;
		}

        public override object Clone()
		{
			// The four base levels pass through the constructor, then the initializer copies the
			// support flags, defaults and text settings, so every field declared in this class
			// reaches the copy. Strings are immutable, so sharing them does not link the two
			// instances.
			return new NSeriesImageOptions(
				brightness: this.brightness, hue: this.hue,
				saturation: this.saturation, contrast: this.contrast,
				sharpness: this.sharpness, exptarget: this.exptarget)
			{
				brightness_default	= this.brightness_default,
				contrast_default	= this.contrast_default,
				hue_default			= this.hue_default,
				saturation_default	= this.saturation_default,
				sharpness_default	= this.sharpness_default,
				exptarget_default	= this.exptarget_default,
				
				isBrightnessSupported	= this.isBrightnessSupported,
				isContrastSupported		= this.isContrastSupported,
				isExpTargetSupported	= this.isExpTargetSupported,
				isHueSupported			= this.isHueSupported,
				isSaturationSupported	= this.isSaturationSupported,
				isSharpnessSupported	= this.isSharpnessSupported,

				exposure      = this.exposure,
				slowShutter   = this.slowShutter,
				shutterSpeed  = this.shutterSpeed,
				gain          = this.gain,
			};
		}
	}
}
