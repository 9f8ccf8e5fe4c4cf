/*
 * Holds three UPnP settings behind pass-through properties: an on flag, a friendly name string and
 * a NAT traversal flag. Clone copies all three fields into a new instance, sharing the string
 * reference.
 */
namespace Peldatro.BDSeries
{
	using System;

	public class UPNPOptions : ICloneable
	{
		private bool uPNPOn;
		private string friendlyName;
		private bool natTraversal;

		public bool UPNPOn
		{
			get { return this.uPNPOn; }
			set { this.uPNPOn = value; }
		}

		public string FriendlyName
		{
			get { return this.friendlyName; }
			set { this.friendlyName = value; }
		}
		public bool NATTraversal
		{
			get { return this.natTraversal; }
			set { this.natTraversal = value; }
		}

		public object Clone()
			=> new UPNPOptions()
			{
				friendlyName = this.friendlyName,
				natTraversal = this.natTraversal,
				uPNPOn = this.uPNPOn
			};
	}
}
