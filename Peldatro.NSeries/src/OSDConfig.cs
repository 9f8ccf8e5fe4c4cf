/*
 * Keeps six unvalidated mutable settings and copies them all into a new instance through an
 * explicit ICloneable.Clone.
 */
using System;

namespace Peldatro.NSeries
{
	public class OSDConfig : ICloneable
	{
		/// <summary>
		/// Only OSDOn is nullable, so it alone can be left unset (null) rather than false.
		/// </summary>
		private bool? osdOn;
		public bool? OSDOn 
		{ 
			get { return osdOn; }
			set { osdOn = value; }
		}

		private bool dateOn;
		public bool DateOn
		{
			get { return dateOn; }
			set { dateOn = value; }
		}

		private string title;
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		private string tColor;
		public string TColor
		{
			get { return tColor; }
			set { tColor = value; }
		}

		private string bColor;
		public string BColor
		{
			get { return bColor; }
			set { bColor = value; }
		}

		private bool positionTop;
		public bool PositionTop
		{
			get { return positionTop; }
			set { positionTop = value; }
		}

		#region ICloneable Members

		/// <summary>
		/// Explicit implementation, so callers must cast to ICloneable to reach it and cast the
		/// result back to OSDConfig.
		/// </summary>
		object ICloneable.Clone()
		{
			return new OSDConfig()
			{
				bColor = this.bColor,
				dateOn = this.dateOn,
				osdOn = this.osdOn,
				tColor = this.tColor,
				title = this.title,
				positionTop = this.positionTop
			};
		}

		#endregion
	}
}
