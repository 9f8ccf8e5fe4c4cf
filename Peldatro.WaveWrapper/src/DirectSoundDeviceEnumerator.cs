/*
 * Lists DirectSound capture and render devices as AudioDeviceInfo entries keyed by their driver
 * GUID strings. A default-device entry is put first whenever at least one real device is found.
 * Lookups by ID check the GUID format and then scan the full list, so the default entry's ID also
 * resolves. An unknown ID yields a not-ready placeholder rather than null.
 */
using SharpDX.DirectSound;
using System;
using System.Collections.Generic;

namespace Peldatro.WaveWrapper
{
    public class DirectSoundDeviceEnumerator : AudioDeviceEnumerator
    {
        #region Public methods
        public override List<AudioDeviceInfo> GetCaptureDevicesInfo()
        {
            List<AudioDeviceInfo> res = new List<AudioDeviceInfo>();
            foreach (DeviceInformation di in DirectSoundCapture.GetDevices())
            {
                Guid guid = di.DriverGuid;
                // Entries with an empty driver GUID are skipped; the empty GUID is used as the ID
                // of the default entry inserted below.
                if (!guid.Equals(Guid.Empty))
                {
                    res.Add(new AudioDeviceInfo(di.DriverGuid.ToString(), di.ModuleName, di.Description, true));
                }
            }
            if(res.Count > 0)
            {
                res.Insert(0, GetDefaultCaptureDeviceInfo());
            }
            return res;
        }

        public override List<AudioDeviceInfo> GetRenderDevicesInfo()
        {
            List<AudioDeviceInfo> res = new List<AudioDeviceInfo>();
            foreach (DeviceInformation di in DirectSound.GetDevices())
            {
                Guid guid = di.DriverGuid;
                if (!guid.Equals(Guid.Empty))
                {
                    res.Add(new AudioDeviceInfo(di.DriverGuid.ToString(), di.ModuleName, di.Description, true));
                }
            }
            if (res.Count > 0)
            {
                res.Insert(0, GetDefaultRenderDeviceInfo());
            }
            return res;
        }

        /// <summary>
        /// A new object on each call; equality is by ID, so == still matches it against other
        /// default entries.
        /// </summary>
        public override AudioDeviceInfo GetDefaultCaptureDeviceInfo()
        {
            return new AudioDeviceInfo(Guid.Empty.ToString(), "", DefaultDeviceMessage);
        }

        public override AudioDeviceInfo GetDefaultRenderDeviceInfo()
        {
            return new AudioDeviceInfo(Guid.Empty.ToString(), "", DefaultDeviceMessage);
        }

        public override AudioDeviceInfo GetCaptureDeviceInfo(string id)
        {
            Guid g;
            // A malformed ID throws; a well-formed but unknown one falls through to the
            // placeholder.
            if (!Guid.TryParse(id, out g))
            {
                throw new ArgumentInvalidException("id", id);
            }
            foreach (AudioDeviceInfo adi in GetCaptureDevicesInfo())
            {
                // A plain string comparison against the lowercase GUID text produced by ToString,
                // so the same GUID written in uppercase or with braces is not found.
                if(adi.ID == id)
                {
                    return adi;
                }
            }
            // Returned with IsReady false and the not-found message, and it keeps the caller's ID.
            return new AudioDeviceInfo(id, "", Messages.DeviceNotFound, false);
        }

        public override AudioDeviceInfo GetRenderDeviceInfo(string id)
        {
            Guid g;
            if (!Guid.TryParse(id, out g))
            {
                throw new ArgumentInvalidException("id", id);
            }
            // The same lookup as GetCaptureDeviceInfo, run over the render devices.
            foreach (AudioDeviceInfo adi in GetRenderDevicesInfo())
            {
                if (adi.ID == id)
                {
                    return adi;
                }
            }
            return new AudioDeviceInfo(id, "", Messages.DeviceNotFound, false);
        }
        #endregion
    }
}
