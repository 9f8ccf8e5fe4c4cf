/*
 * Keeps a port range and five parallel groups of multicast settings as unvalidated mutable fields.
 * One group has no suffix, and the other four carry the H264, MPEG4, MJPEG and G3PP suffixes. Each
 * group has the same five members: an on flag, an address string, a video port, an audio port and
 * a TTL. An explicit ICloneable.Clone copies all 27 fields into a new instance.
 */
using System;

namespace Peldatro.NSeries
{
	public class RTPConfig : ICloneable
	{
		/// <summary>
		/// Because the type is ushort, every port here is limited to 0–65535. The setters accept
		/// any value, so nothing keeps StartPort at or below EndPort.
		/// </summary>
		private ushort startPort;
		public ushort StartPort
		{
			get { return startPort; }
			set { startPort = value; }
		}

		private ushort endPort;
		public ushort EndPort
		{
			get { return endPort; }
			set { endPort = value; }
		}

		/// <summary>
		/// The unsuffixed group is separate from the four suffixed ones. Each setter touches only
		/// its own field, so turning on one group's flag leaves the other groups as they were.
		/// </summary>
		private bool multicastOn;
		public bool MulticastOn
		{
			get { return multicastOn; }
			set { multicastOn = value; }
		}

		/// <summary>
		/// Kept as a string and never parsed, so an empty, null or malformed address is stored as
		/// is.
		/// </summary>
		private string multicastIP;
		public string MulticastIP
		{
			get { return multicastIP; }
			set { multicastIP = value; }
		}

		private ushort videoPort;
		public ushort VideoPort
		{
			get { return videoPort; }
			set { videoPort = value; }
		}

		private ushort audioPort;
		public ushort AudioPort
		{
			get { return audioPort; }
			set { audioPort = value; }
		}

		/// <summary>
		/// Typed as ushort like the ports, so any value from 0 to 65535 is stored without a range
		/// check.
		/// </summary>
		private ushort ttl;
		public ushort TTL
		{
			get { return ttl; }
			set { ttl = value; }
		}

		/// <summary>
		/// From here on, each suffixed group repeats the unsuffixed pattern field for field.
		/// </summary>
		private bool multicastOn_H264;
		public bool MulticastOn_H264
		{
			get { return multicastOn_H264; }
			set { multicastOn_H264 = value; }
		}

		private string multicastIP_H264;
		public string MulticastIP_H264
		{
			get { return multicastIP_H264; }
			set { multicastIP_H264 = value; }
		}

		private ushort videoPort_H264;
		public ushort VideoPort_H264
		{
			get { return videoPort_H264; }
			set { videoPort_H264 = value; }
		}

		private ushort audioPort_H264;
		public ushort AudioPort_H264
		{
			get { return audioPort_H264; }
			set { audioPort_H264 = value; }
		}

		private ushort ttl_H264;
		public ushort TTL_H264
		{
			get { return ttl_H264; }
			set { ttl_H264 = value; }
		}

		private bool multicastOn_MPEG4;
		public bool MulticastOn_MPEG4
		{
			get { return multicastOn_MPEG4; }
			set { multicastOn_MPEG4 = value; }
		}

		private string multicastIP_MPEG4;
		public string MulticastIP_MPEG4
		{
			get { return multicastIP_MPEG4; }
			set { multicastIP_MPEG4 = value; }
		}

		private ushort videoPort_MPEG4;
		public ushort VideoPort_MPEG4
		{
			get { return videoPort_MPEG4; }
			set { videoPort_MPEG4 = value; }
		}

		private ushort audioPort_MPEG4;
		public ushort AudioPort_MPEG4
		{
			get { return audioPort_MPEG4; }
			set { audioPort_MPEG4 = value; }
		}

		private ushort ttl_MPEG4;
		public ushort TTL_MPEG4
		{
			get { return ttl_MPEG4; }
			set { ttl_MPEG4 = value; }
		}

		private bool multicastOn_MJPEG;
		public bool MulticastOn_MJPEG
		{
			get { return multicastOn_MJPEG; }
			set { multicastOn_MJPEG = value; }
		}

		private string multicastIP_MJPEG;
		public string MulticastIP_MJPEG
		{
			get { return multicastIP_MJPEG; }
			set { multicastIP_MJPEG = value; }
		}

		private ushort videoPort_MJPEG;
		public ushort VideoPort_MJPEG
		{
			get { return videoPort_MJPEG; }
			set { videoPort_MJPEG = value; }
		}

		private ushort audioPort_MJPEG;
		public ushort AudioPort_MJPEG
		{
			get { return audioPort_MJPEG; }
			set { audioPort_MJPEG = value; }
		}

		private ushort ttl_MJPEG;
		public ushort TTL_MJPEG
		{
			get { return ttl_MJPEG; }
			set { ttl_MJPEG = value; }
		}

		private bool multicastOn_G3PP;
		public bool MulticastOn_G3PP
		{
			get { return multicastOn_G3PP; }
			set { multicastOn_G3PP = value; }
		}

		private string multicastIP_G3PP;
		public string MulticastIP_G3PP
		{
			get { return multicastIP_G3PP; }
			set { multicastIP_G3PP = value; }
		}

		private ushort videoPort_G3PP;
		public ushort VideoPort_G3PP
		{
			get { return videoPort_G3PP; }
			set { videoPort_G3PP = value; }
		}

		private ushort audioPort_G3PP;
		public ushort AudioPort_G3PP
		{
			get { return audioPort_G3PP; }
			set { audioPort_G3PP = value; }
		}

		private ushort ttl_G3PP;
		public ushort TTL_G3PP
		{
			get { return ttl_G3PP; }
			set { ttl_G3PP = value; }
		}

		#region ICloneable Members

		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an ICloneable
		/// reference, and the result needs a cast back to RTPConfig.
		/// </summary>
		object ICloneable.Clone()
		{
			// Every field is copied by value, and the strings are immutable, so sharing them is
			// enough. A field added to the class but not listed here comes back as 0, false or
			// null in the copy.
			return new RTPConfig()
			{
				endPort = this.endPort,
				startPort = this.startPort,
				multicastIP = this.multicastIP,
				multicastOn = this.multicastOn,
				audioPort = this.audioPort,
				videoPort = this.videoPort,
				ttl = this.ttl,

				multicastIP_H264 = this.multicastIP_H264,
				multicastOn_H264 = this.multicastOn_H264,
				audioPort_H264 = this.audioPort_H264,
				videoPort_H264 = this.videoPort_H264,
				ttl_H264 = this.ttl_H264,

				multicastIP_MPEG4 = this.multicastIP_MPEG4,
				multicastOn_MPEG4 = this.multicastOn_MPEG4,
				audioPort_MPEG4 = this.audioPort_MPEG4,
				videoPort_MPEG4 = this.videoPort_MPEG4,
				ttl_MPEG4 = this.ttl_MPEG4,

				multicastIP_MJPEG = this.multicastIP_MJPEG,
				multicastOn_MJPEG = this.multicastOn_MJPEG,
				audioPort_MJPEG = this.audioPort_MJPEG,
				videoPort_MJPEG = this.videoPort_MJPEG,
				ttl_MJPEG = this.ttl_MJPEG,

				multicastIP_G3PP = this.multicastIP_G3PP,
				multicastOn_G3PP = this.multicastOn_G3PP,
				audioPort_G3PP =  this.audioPort_G3PP,
				videoPort_G3PP = this.videoPort_G3PP,
				ttl_G3PP = this.ttl_G3PP
			};
		}

		#endregion
	}
}
