/*
 * Describes a device found by an NVR search, adding a serial number to the base device info;
 * construction sets the series to NVR, and ToString appends the serial number.
 */
using System;
using System.Dynamic;

using Peldatro.Camera;
using VideoSource;

namespace Peldatro.NVR
{
	/// <summary>
	/// Информация о найденном NVR/DVR устройстве
	/// </summary>
	[Serializable]
	public class NVRSearchInfo : Peldatro.NetworkDeviceInfo.DeviceInfo
	{
		#region Properties
		/// <summary>
		/// Device serial number
		/// </summary>
		public virtual int SerialNumber { get; set; }
		#endregion

		#region Constructors
		public NVRSearchInfo()
		{
			Series = CamType.NVR;
		}
		#endregion

		#region Methods

		#region Override
		public override string ToString()
		{
			// With SerialNumber 42 this appends a newline, a tab and "SerialNumber = 42" after the
			// base text.
			return base.ToString() + String.Format("\n\t{0} = {1}", "SerialNumber", SerialNumber);
		}
		#endregion
		#endregion
	}

}
