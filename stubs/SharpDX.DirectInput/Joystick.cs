// Stand-in for SharpDX.DirectInput's Joystick device: the file's joystick, whose state is read
// from the file at every Poll.
using System;

namespace SharpDX.DirectInput
{
    public class DeviceProperties
    {
        public DeviceAxisMode AxisMode { get; set; }
    }

    public class Capabilities
    {
        public int AxeCount { get; internal set; }
    }

    public class JoystickState
    {
        /// <summary>Axes in DirectInput's default range 0..65535, 32767 being the centre.</summary>
        public int X { get; internal set; }
        public int Y { get; internal set; }
        public bool[] Buttons { get; } = new bool[128];
    }

    public class Joystick : IDisposable
    {
        // DirectInput's HRESULTs.
        private const int DIERR_DEVICENOTREG = unchecked((int)0x80040154);
        private const int DIERR_NOTACQUIRED = unchecked((int)0x8007000C);
        private const int DIERR_INPUTLOST = unchecked((int)0x8007001E);

        private bool acquired;
        private bool disposed;
        private JoystickFile.Values last = new JoystickFile.Values();

        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            if (deviceGuid != JoystickFile.InstanceGuid || !JoystickFile.Exists)
                throw new SharpDXException(new Result(DIERR_DEVICENOTREG));
        }

        public DeviceProperties Properties { get; } = new DeviceProperties();

        /// <summary>X and Y.</summary>
        public Capabilities Capabilities { get; } = new Capabilities { AxeCount = 2 };

        /// <summary>The window is not used: the file is read whatever window has the focus.</summary>
        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
        }

        public void Acquire()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(Joystick));
            if (!JoystickFile.Exists)
                throw new SharpDXException(new Result(DIERR_INPUTLOST));
            acquired = true;
        }

        public void Unacquire()
        {
            acquired = false;
        }

        /// <summary>
        /// Reads the file. A removed file is an unplugged device: the device is lost (DIERR_INPUTLOST)
        /// and must be acquired again. A file caught half written keeps the last state.
        /// </summary>
        public void Poll()
        {
            if (!acquired)
                throw new SharpDXException(new Result(DIERR_NOTACQUIRED));
            if (!JoystickFile.Exists)
            {
                acquired = false;
                throw new SharpDXException(new Result(DIERR_INPUTLOST));
            }
            JoystickFile.Values values = JoystickFile.Read();
            if (values != null)
                last = values;
        }

        public JoystickState GetCurrentState()
        {
            if (!acquired)
                throw new SharpDXException(new Result(DIERR_NOTACQUIRED));
            var state = new JoystickState { X = last.X, Y = last.Y };
            foreach (int button in last.Buttons)
                state.Buttons[button] = true;
            return state;
        }

        public void Dispose()
        {
            acquired = false;
            disposed = true;
        }
    }
}
