/*
 * Holds brightness, contrast, hue and saturation read from a VideoSource.IAMImageOptions, and
 * clamps every later property write to the range 0 to 100.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
	public class IAMImageOptionsBindingContainer
	{
		private int _brightness = 0;
		public int Brightness
		{
			get
			{
				return _brightness;
			}
			set
			{
				_brightness = Validate_0_100(value);
			}
		}
		private int _contrast = 0;
		public int Contrast
		{
			get
			{
				return _contrast;
			}
			set
			{
				_contrast = Validate_0_100(value);
			}
		}
		private int _hue = 0;
		public int Hue
		{
			get
			{
				return _hue;
			}
			set
			{
				_hue = Validate_0_100(value);
			}
		}
		private int _saturation = 0;
		public int Saturation
		{
			get
			{
				return _saturation;
			}
			set
			{
				_saturation = Validate_0_100(value);
			}
		}

		/// <summary>
		/// Clamps to the inclusive range 0 to 100: -5 gives 0, 150 gives 100, and 42 stays 42.
		/// </summary>
		public int Validate_0_100(int value)
		{
			if (value < 0)
				return 0;
			if (value > 100)
				return 100;
			return value;
		}

		/// <summary>
		/// Writes the four fields directly rather than through the setters, so the starting values
		/// skip Validate_0_100 and keep whatever range opt supplies.
		/// </summary>
		public IAMImageOptionsBindingContainer(VideoSource.IAMImageOptions opt)
		{
			_brightness = opt.Brightness;
			_contrast = opt.Contrast;
			_hue = opt.Hue;
			_saturation = opt.Saturation;
		}
	}
}
