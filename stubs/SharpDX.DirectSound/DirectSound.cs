// Stand-in for SharpDX.DirectSound's devices (DirectSound / DirectSoundCapture over the Windows
// sound driver): one default playback device and one default capture device.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectSound
{
    public class DeviceInformation
    {
        public Guid DriverGuid { get; internal set; }
        public string Description { get; internal set; }
        public string ModuleName { get; internal set; }

        /// <summary>Checks a requested device; Guid.Empty means the default one. DSERR_NODRIVER otherwise.</summary>
        internal void Open(Guid driverGuid)
        {
            if (driverGuid != Guid.Empty && driverGuid != DriverGuid)
                throw new SharpDXException(new Result(unchecked((int)0x88780078)));
        }
    }

    public enum CooperativeLevel
    {
        Normal = 1,
    }

    public class DirectSound : IDisposable
    {
        private static readonly DeviceInformation device = new DeviceInformation
        {
            DriverGuid = new Guid("3f6b2d3e-52a4-4c1e-9a3d-6f0b8e2a1c01"),
            Description = "Default sound device",
            ModuleName = "SharpDX.DirectSound stand-in",
        };

        public DirectSound() : this(Guid.Empty) { }

        public DirectSound(Guid driverGuid)
        {
            device.Open(driverGuid);
        }

        /// <summary>
        /// Always this one fixed entry, whatever sound hardware the machine has, unlike SharpDX,
        /// which lists the devices that DirectSound enumerates.
        /// </summary>
        public static List<DeviceInformation> GetDevices() => new List<DeviceInformation> { device };

        public IntPtr WindowHandle { get; private set; }
        public CooperativeLevel CooperativeLevel { get; private set; }

        /// <summary>
        /// Only records the handle and level and checks neither, unlike SharpDX, which hands them
        /// to the DirectSound driver.
        /// </summary>
        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel cooperativeLevel)
        {
            WindowHandle = windowHandle;
            CooperativeLevel = cooperativeLevel;
        }

        /// <summary>The device holds nothing beyond its buffers, which are disposed on their own.</summary>
        public void Dispose() { }
    }

    public class DirectSoundCapture : IDisposable
    {
        private static readonly DeviceInformation device = new DeviceInformation
        {
            DriverGuid = new Guid("3f6b2d3e-52a4-4c1e-9a3d-6f0b8e2a1c02"),
            Description = "Default capture device",
            ModuleName = "SharpDX.DirectSound stand-in",
        };

        public DirectSoundCapture() : this(Guid.Empty) { }

        public DirectSoundCapture(Guid driverGuid)
        {
            device.Open(driverGuid);
        }

        public static List<DeviceInformation> GetDevices() => new List<DeviceInformation> { device };

        public void Dispose() { }
    }
}
