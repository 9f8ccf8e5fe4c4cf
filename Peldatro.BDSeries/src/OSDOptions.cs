/*
 * Holds on-screen display settings: three bool switches and three strings for colours and text.
 * Properties pass values straight through, and Clone returns a separate instance with all six
 * fields copied.
 */
namespace Peldatro.BDSeries
{
	using System;

	public class OSDOptions : ICloneable
	{
		private bool textOn;
		private bool clockOn;
		private bool dateOn;
		private string color;
		private string bgcolor;
		private string text;

		public bool TextOn
		{
			get { return this.textOn; }
			set { this.textOn = value; }
		}

		public bool ClockOn
		{
			get { return this.clockOn; }
			set { this.clockOn = value; }
		}

		public bool DateOn
		{
			get { return this.dateOn; }
			set { this.dateOn = value; }
		}

		public string Color
		{
			get { return this.color; }
			set { this.color = value; }
		}

		public string BGColor
		{
			get { return this.bgcolor; }
			set { this.bgcolor = value; }
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}

		/// <summary>
		/// Public, unlike the FtpOptions and TimeOptions clones. It writes the private fields
		/// directly, and its result must be cast back to OSDOptions.
		/// </summary>
		public object Clone()
			=> new OSDOptions()
			{
				bgcolor = this.bgcolor,
				clockOn = this.clockOn,
				color = this.color,
				dateOn = this.dateOn,
				text = this.text,
				textOn = this.textOn
			};
	}
}
