/*
 * Declares how the library lists capture and render audio devices, finds the default ones and
 * resolves a device by ID, and exposes the shared message texts.
 */
using System.Collections.Generic;

namespace Peldatro.WaveWrapper
{
    public abstract class AudioDeviceEnumerator
    {
        #region Public Methods
        public abstract List<AudioDeviceInfo> GetCaptureDevicesInfo();

        public abstract List<AudioDeviceInfo> GetRenderDevicesInfo();

        public abstract AudioDeviceInfo GetDefaultCaptureDeviceInfo();

        public abstract AudioDeviceInfo GetDefaultRenderDeviceInfo();

        public abstract AudioDeviceInfo GetCaptureDeviceInfo(string id);

        public abstract AudioDeviceInfo GetRenderDeviceInfo(string id);

        /// <summary>
        /// Always returns the DirectSound implementation, built anew on each call, so callers get
        /// no shared enumerator state.
        /// </summary>
        public static AudioDeviceEnumerator Create()
        {
            return new DirectSoundDeviceEnumerator();
        }
        #endregion

        public string DeviceNotFoundMessage { get { return Messages.DeviceNotFound; } }

        public string DefaultDeviceMessage { get { return Messages.DefaultDeviceMessage; } }
    }
}
