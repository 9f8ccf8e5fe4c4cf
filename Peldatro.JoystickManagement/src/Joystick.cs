/*
 * Opens one attached DirectInput game controller by its instance name and turns its raw X and Y
 * readings into signed offsets from a centre measured at startup. The constructor acquires the
 * device. It then polls UpdateStatus until two readings half a second apart match, takes that
 * reading as the centre, and takes 5% of it as the dead zone. Each later UpdateStatus call
 * refreshes the axes, the running maximum travel and a fresh copy of the buttons, which the
 * properties expose. Changing a stored movement direction resets that axis's last velocity to
 * zero.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;

using SharpDX.DirectInput;

using System;
using System.Threading;
using System.Windows.Forms;

namespace Peldatro.JoystickManagement
{
    public class Joystick : IDisposable
    {
        private int axisCount;

        /// <summary>
        /// -1 means "not read yet" for the current values and "no centre yet" for the zero values;
        /// UpdateStatus skips max-offset tracking while a zero value is -1.
        /// </summary>
        private int currentAxisX = -1;
        private int zeroAxisX = -1;
        private int currentAxisY = -1;
        private int zeroAxisY = -1;

        
        private JoystickMovingState upDownState;
        private JoystickMovingState leftRightState;
        private bool[] buttons;

        private JoystickZoomFocusState zoomState;
        private JoystickZoomFocusState focusState;

        private int maxOffsetX;
        private int maxOffsetY;
        private int lastVelocityX;
        private int lastVelocityY;

        SharpDX.DirectInput.Joystick joystickDevice;
        JoystickState state;

        private IntPtr hWnd;

        /// <summary>
        /// Zero until the constructor finishes, so calibration compares readings exactly;
        /// afterwards 5% of the centre, e.g. a centre of 32767 gives 1638.
        /// </summary>
        private int deadZoneX;
        private int deadZoneY;

        public Joystick(IntPtr windowHandle, String deviceName)
        {
            this.hWnd = windowHandle;
            AcquireJoystick(deviceName);
            try
            {
// инициализируем джойстик, определяя центр осей
            for (int i = 0; i <= 99; ++i)
            {
                // Up to 100 passes of 500 ms each. On the first pass the centre is still -1, so a
                // real reading becomes the centre. A later pass breaks only when both offsets are
                // zero, i.e. the reading equals the previous one. If no device was matched,
                // UpdateStatus does nothing, both values stay -1 and the first pass breaks.
                Thread.Sleep(500);
                UpdateStatus();
                if(OffsetX == 0 && OffsetY == 0)
                {
                    break;
        }
                this.zeroAxisX = currentAxisX;
                this.zeroAxisY = currentAxisY;
            }
            }
            catch
            {
                // A failure during calibration releases the acquired device before the exception
                // reaches the caller.
                Dispose();
                throw;
            }
// значение мертвой зоны в центре при простое джойстика
            this.deadZoneX = (int)(this.zeroAxisX * 0.05);
            this.deadZoneY = (int)(this.zeroAxisY * 0.05);
        }

        /// <summary>
        /// Takes the first attached game controller whose instance name equals deviceName exactly.
        /// If none matches, no exception is raised and joystickDevice stays null, which makes
        /// UpdateStatus return without polling.
        /// </summary>
        void AcquireJoystick(String deviceName)
        {
            try
            {
                var devices = JoystickList.DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly);

                foreach (var device in devices)
                {
                    if (device.InstanceName == deviceName)
                    {
                        this.joystickDevice = new SharpDX.DirectInput.Joystick(JoystickList.DirectInput, device.InstanceGuid);
                        // Non-exclusive background access lets the device be read while the window
                        // is not in the foreground and while other programs use it.
                        this.joystickDevice.SetCooperativeLevel(this.hWnd, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                        this.joystickDevice.Properties.AxisMode = DeviceAxisMode.Absolute;
                        this.joystickDevice.Acquire();
                        this.axisCount = this.joystickDevice.Capabilities.AxeCount;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                
                // A device created before the failure is released; the error is rethrown wrapped
                // in JoystickAcquireException.
                if (this.joystickDevice != null)
                {
                    this.joystickDevice.Dispose();
                    this.joystickDevice = null;
                }
                throw new JoystickAcquireException(ex);
            }

        }

        /// <summary>
        /// Call this before reading axes, offsets or buttons, since the properties only return what
        /// the last poll stored. DirectInput errors are rethrown as
        /// JoystickStateReceptionException.
        /// </summary>
        public void UpdateStatus()
        {
            if (joystickDevice == null)
            {
                return;
            }


            try
            {
                this.joystickDevice.Poll();
                this.state = this.joystickDevice.GetCurrentState();
                
                this.currentAxisX = state.X;
                this.currentAxisY = state.Y;
                // Offsets are tracked only after a centre exists (not -1). The maximum only grows
                // and records travel from the centre either way.
                if (this.zeroAxisX != -1)
                {
                    int offx = Math.Abs(this.currentAxisX - this.zeroAxisX);
                    if (this.maxOffsetX < offx)
                    {
                        this.maxOffsetX = offx;
                    }
                }
                if (this.zeroAxisY != -1)
                {
                    int offy = Math.Abs(this.currentAxisY - this.zeroAxisY);
                    if (this.maxOffsetY < offy)
                    {
                        this.maxOffsetY = offy;
                    }
                }
                

                bool[] polledButtons = state.Buttons;
                // A new array is built on every poll, so an array taken earlier from Buttons keeps
                // its older values.
                buttons = new bool[polledButtons.Length];
                int index = 0;
                foreach (var pressed in polledButtons)
                {
                    this.buttons[index] = pressed;
                    ++index;
                }

            }
            catch (Exception ex)
            {
                throw new JoystickStateReceptionException(ex);
            }
        }

        public int AxisCount
        {
            get
            {
                return axisCount;
            }
        }
        
        public int AxisX
        {
            get
            {
                return this.currentAxisX;
            }
        }

        /// <summary>
        /// Signed distance of X from the centre, or 0 while that distance is within the dead zone
        /// (equal counts as inside). Example: centre 32767, dead zone 1638; X 34000 gives 0, X
        /// 35000 gives 2233.
        /// </summary>
        public int OffsetX
        {
            get
            {
                if (Math.Abs(this.currentAxisX - this.zeroAxisX) > deadZoneX)
                {
                    return this.currentAxisX - this.zeroAxisX;
                }
                return 0;
            }
        }

        public int AxisY
        {
            get
            {
                return this.currentAxisY;
            }
        }

        /// <summary>
        /// Same rule as OffsetX, using the Y centre and dead zone.
        /// </summary>
        public int OffsetY
        {
            get
            {
                if (Math.Abs(this.currentAxisY - this.zeroAxisY) > deadZoneY)
                {
                    return this.currentAxisY - this.zeroAxisY;
                }
                return 0;
            }
        }

        /// <summary>
        /// Pairs with the Y velocity: a new direction clears LastVelocityY, while setting the same
        /// value keeps it.
        /// </summary>
        public JoystickMovingState UpDownState
        {
            get { return upDownState; }
            set
            {
                if (upDownState != value)
                {
                    this.upDownState = value;
                    this.LastVelocityY = 0;
                }
            }
        }

        /// <summary>
        /// Pairs with the X velocity in the same way.
        /// </summary>
        public JoystickMovingState LeftRightState
        {
            get { return leftRightState; }
            set
            { 
                if (leftRightState != value)
                {
                    this.leftRightState = value;
                    this.LastVelocityX = 0;
                }
            }
        }

        /// <summary>
        /// Null until the first successful UpdateStatus.
        /// </summary>
        public bool[] Buttons
        {
            get { return buttons; }
        }

        public JoystickZoomFocusState ZoomState
        {
            get { return zoomState; }
            set
            { 
                zoomState = value;
            }
        }

        public JoystickZoomFocusState FocusState
        {
            get { return focusState; }
            set
            {
                focusState = value; 
            }
        }

        /// <summary>
        /// Largest absolute travel from the centre so far; it never shrinks and includes readings
        /// taken during calibration after the first pass.
        /// </summary>
        public int MaxOffsetX
        {
            get
            {
                return this.maxOffsetX;
            }
        }

        public int MaxOffsetY
        {
            get
            {
                return this.maxOffsetY;
            }
        }

        public int LastVelocityX
        {
            get { return lastVelocityX; }
            set { this.lastVelocityX = value; }
        }

        public int LastVelocityY
        {
            get { return lastVelocityY; }
            set { this.lastVelocityY = value; }
        }

        private bool disposed = false;
        /// <summary>
        /// Only the first call releases the device, unacquiring it before disposing it.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                if (this.joystickDevice != null)
                {
                    this.joystickDevice.Unacquire();
                    this.joystickDevice.Dispose();
                }
                disposed = true;
            }
        }
    }
}
