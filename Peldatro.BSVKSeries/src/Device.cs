/*
 * Models a BS-series IP device within the BaseCamera and IAMNVR contracts, mainly as a holder of
 * connection and identity data. Two constructors fill that data, one from a discovery record and
 * one from an existing connection string and settings, and both first run the parameterless
 * constructor to set the camera type. Movement, focus, brush, lamp and EPTZ capabilities all
 * report false, Connect reports success without contacting the device, and most configuration
 * members throw NotImplementedException, leaving identity, network settings and the audio and talk
 * flags as the usable surface.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.NetworkDeviceInfo;
using Peldatro.NVR;

namespace Peldatro.BSVKSeries
{
    /// <summary>
    /// Абстракция IP - камер Peldatro под BSxxxx (BS2xxx/BS3xxx/BS5xxx /xBS4xxxxxxx)
    /// </summary>
    public class Device:BaseCamera,IAMNVR
    {
        /// <summary>
        /// Each capability flag in this group returns false, so pan, tilt, zoom, focus, autofocus,
        /// brush, lamp and EPTZ controls stay unavailable for this device.
        /// </summary>
        public override bool isAutoFocusSupported
        {
            get { return false; }
        }

        public override bool isPanSupported
        {
            get { return false; }
        }

        public override bool isTiltSupported
        {
            get { return false; }
        }

        public override bool isZoomSupported
        {
            get { return false; }
        }

        public override bool isFocusSupported
        {
            get { return false; }
        }

        public override bool isBrushSupported
        {
            get { return false; }
        }

        public override bool isLampSupported
        {
            get { return false; }
        }

        public override bool isEPTZSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the device type and copies it into NetworkSettings.CameraSeries; the other
        /// constructors chain here, so this runs before their own assignments.
        /// </summary>
        public Device()
            : base()
        {
            _type = CamType.BSSeries;

            // Инициализация параметров камеры
            NetworkSettings.CameraSeries = _type;
        }

        /// <summary>
        /// Ports are narrowed to ushort, so a value above 65535 wraps. The serial number becomes
        /// the device ID, and the channel total becomes channelNum.
        /// </summary>
        public Device(NVRSearchInfo searchInfo)
            : this()
        {
            conString = new ConString
            {
                ip = searchInfo.IPAddress,
                port = (ushort)searchInfo.DataPort,
                HttpPort = (ushort)searchInfo.WebPort,
                login = searchInfo.Login,
                password = searchInfo.Password,
                channel = searchInfo.Channel
            };

            _macAddress = searchInfo.MacAddress;
            _camModel = searchInfo.Model;
            _CamID = searchInfo.SerialNumber;
            deviceName = searchInfo.Name;
            channelNum = (uint)searchInfo.ChannelTotal;

            // Инициализация параметров камеры
            NetworkSettings.CameraModel = _camModel;
            NetworkSettings.Mask = searchInfo.Mask;
            // NetworkSettings receives the result of Clone rather than the same connection-string
            // reference.
            NetworkSettings.conString = (ConString)conString.Clone();
            NetworkSettings.MACAddress = _macAddress;
            NetworkSettings.CameraName = deviceName;
            NetworkSettings.Gateway = searchInfo.Gateway;
        }

		/// <summary>
		/// Keeps the caller's connection string reference and uses the MAC address as device ID.
		/// The caller's settings object replaces the NetworkSettings instance the parameterless
		/// constructor configured.
		/// </summary>
		public Device(ConString conString, uint channelNum, CameraNetworkSettings networkSettings)
            : this()
        {
            this.conString = conString;
            
            _macAddress = networkSettings.MACAddress;
            _CamID = _macAddress;
            _camModel = networkSettings.CameraModel;
            DeviceName = networkSettings.CameraName;
            this.channelNum = channelNum;

            NetworkSettings = networkSettings;
        }

        /// <summary>
        /// Returns success without using the argument or opening a connection.
        /// </summary>
        public override HHERR_CODE Connect(ConString conString)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        public void ResetDeviceConString(ConString conString)
        {
            
        }

        public string GetDeviceModel(ConString conString)
        {
            return "";
        }

        #region Image options
        /// <summary>
        /// Image, network, user, system, video, date-time, live-stream and OSD members all throw
        /// NotImplementedException, as do ConnectedChannels, IsSensorSupport and
        /// IsMotionDetectorSupport.
        /// </summary>
        public override IAMImageOptions GetImageOptions()
        {
            throw new NotImplementedException();
        }

        public override void SetImageOptions(IAMImageOptions opt)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Network options
        public override IAMNetworkOptions GetNetworkConfig()
        {
            throw new NotImplementedException();
        }

        public override void SetNetworkConfig(IAMNetworkOptions opt)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region User options
        public override List<UserOptions> GetUserConfig()
        {
            throw new NotImplementedException();
        }

        public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region System options
        public override IAMSysOptions GetSysConfig()
        {
            throw new NotImplementedException();
        }

        public override void SetSysConfig(IAMSysOptions opt)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Video options
        public override IAMVideoOptions GetVideoConfig()
        {
            throw new NotImplementedException();
        }

        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region Datetime
        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region Live stream

        public override HHERR_CODE GetVideoStream()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IAMNVR Members

        public List<ChannelInfo> ConnectedChannels
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Returns null instead of a default image set.
        /// </summary>
        public override IAMImageOptions SetDefaultImageSet()
        {
            return null;
        }

        /// <summary>
        /// ThreadAbortException is rethrown unchanged so aborts are not wrapped; any other
        /// exception becomes CameraParamsReceptionException carrying _conString and the "CamInfo"
        /// tag.
        /// </summary>
        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                return HHERR_CODE.HHERR_NOERROR;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "CamInfo", ex);
            }
        }

        /// <summary>
        /// Leaves the profile list as it is.
        /// </summary>
        public override void RefreshAvailableProfiles()
        {
            
        }
        #endregion

        /// <summary>
        /// Returns null, so callers cloning this device get no copy.
        /// </summary>
        public override object Clone()
        {
            return null;
        }

        /// <summary>
        /// Audio and talk state come straight from the base-class flags IsAudioOn and IsTalkOn.
        /// </summary>
        public override bool IsAudioEnabled
        {
            get { return IsAudioOn; }
        }

        public override bool IsTalkEnabled
        {
            get { return base.IsTalkOn; }
        }

		public override bool IsSensorSupport
		{
			get { throw new NotImplementedException(); }
		}

		public override bool IsMotionDetectorSupport
		{
			get { throw new NotImplementedException(); }
		}

		public override HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
		{
			throw new NotImplementedException();
		}
		public override IAMTextOverlay GetOSDConfig()
		{
			throw new NotImplementedException();
		}
	}
}
