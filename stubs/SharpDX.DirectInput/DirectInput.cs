// Stand-in for SharpDX.DirectInput's DirectInput (device enumeration over the Windows input driver):
// it knows one game controller, present while the file named by DIRECTINPUT_JOYSTICK_FILE exists.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    /// <summary>DI8DEVCLASS_*.</summary>
    public enum DeviceClass
    {
        GameControl = 4,
    }

    /// <summary>DIEDFL_*.</summary>
    [Flags]
    public enum DeviceEnumerationFlags
    {
        AttachedOnly = 1,
    }

    /// <summary>DISCL_*.</summary>
    [Flags]
    public enum CooperativeLevel
    {
        NonExclusive = 2,
        Background = 8,
    }

    /// <summary>DIPROPAXISMODE_*.</summary>
    public enum DeviceAxisMode
    {
        Absolute = 0,
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; internal set; }
        public string InstanceName { get; internal set; }
    }

    public class DirectInput : IDisposable
    {
        public DirectInput()
        {
        }

        /// <summary>
        /// The attached devices of a class: the file's joystick for GameControl while its file exists,
        /// nothing otherwise.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags enumerationFlags)
        {
            var devices = new List<DeviceInstance>();
            if (deviceClass == DeviceClass.GameControl && JoystickFile.Exists)
            {
                JoystickFile.Values values = JoystickFile.Read();
                devices.Add(new DeviceInstance { InstanceGuid = JoystickFile.InstanceGuid, InstanceName = values?.Name ?? JoystickFile.DefaultName });
            }
            return devices;
        }

        public void Dispose()
        {
        }
    }
}
