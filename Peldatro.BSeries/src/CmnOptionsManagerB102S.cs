/*
 * Reports audio and PTZ capabilities for a device that can run in intercom mode, in which every
 * capability is switched off. Intercom mode is decided by a live common-options request, so every
 * read of a capability property costs one device round trip.
 */
using Peldatro.Camera;
using Peldatro.BSeries.API;
using VideoSource;

namespace Peldatro.BSeries
{
    class CmnOptionsManagerB102S : BaseSettingsManager, Peldatro.Camera.ICmnOptionsManager, IAudioCapabilities, IPtzCapabilities
    {
        public CmnOptionsManagerB102S(BSeriesBaseCamera camera) : base(camera)
        {
        }

        /// <summary>
        /// Serialises the IntercomMode device requests, so concurrent property reads wait for each
        /// other.
        /// </summary>
        readonly object _intercomModeLocker = new object();

        public bool AudioInSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool AudioOutSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool AudioSettingsSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool EPtzSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool PanSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool TiltSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool ZoomSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool AutoFocusSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool ManualFocusSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool BrushSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool AutoStopBrushSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool ManualLightSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        public bool UpdatePTZProtocolSupported
        {
            get
            {
                return !IntercomMode;
            }
        }

        /// <summary>
        /// True only when the options come back with a positive AdaptersCount. A null result makes
        /// the lifted comparison false, so every capability then reports as supported.
        /// </summary>
        public bool IntercomMode
        {
            get
            {
                lock (_intercomModeLocker)
                {
                    return GetCmnOptions()?.AdaptersCount > 0;
                }
            }
        }

        /// <summary>
        /// Builds a new request on every call, so the result always reflects the device's current
        /// state.
        /// </summary>
        public CmnOptions GetCmnOptions()
        {
            CmnCgiRequest request = new CmnCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.GetCmnOptions(30);
        }
    }
}
