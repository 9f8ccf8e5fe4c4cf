/*
 * Carries notification settings as unvalidated mutable fields; Clone builds a new instance and
 * copies every field into it one by one.
 */
using System;

namespace Peldatro.NSeries
{
	public class NotifyConfig : ICloneable
	{
		private bool on;
		public bool On
		{
			get { return on; }
			set { on = value; }
		}

		/// <summary>
		/// Nullable, so null is a third state beside true and false. Manual and PPPOE work the same
		/// way, while On is a plain bool that defaults to false.
		/// </summary>
		private bool? dhcp;
		public bool? DHCP
		{
			get { return dhcp; }
			set { dhcp = value; }
		}

		private bool? manual;
		public bool? Manual
		{
			get { return manual; }
			set { manual = value; }
		}

		private bool? pppoe;
		public bool? PPPOE
		{
			get { return pppoe; }
			set { pppoe = value; }
		}

		private string toAddr;
		public string ToAddr
		{
			get { return toAddr; }
			set { toAddr = value; }
		}

		private string subject;
		public string Subject
		{
			get { return subject; }
			set { subject = value; }
		}

		private string message;
		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		#region ICloneable Members

		public object Clone()
		{
			// Strings are immutable, so sharing them still leaves the copy independent. A field
			// added to the class must also be listed here, or the copy keeps its default.
			return new NotifyConfig()
			{
				dhcp = dhcp,
				manual = manual,
				on = on,
				pppoe = pppoe,
				toAddr = toAddr,
				message = message,
				subject =subject
			};
		}

		#endregion
	}
}
