/*
 * Lists the instance names of attached game controllers at construction time and holds the single
 * DirectInput object that Joystick also uses to open devices.
 */
using SharpDX.DirectInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Peldatro.JoystickManagement
{
    public class JoystickList
    {
        public List<String> Joysticks { get; }

        public int Count
        {
            get
            {
                // Joysticks stays null when no controller is attached, so Count reports 0 instead
                // of failing.
                return Joysticks?.Count ?? 0;
            }
        }

        public JoystickList()
        {
            try
            {
                var devices = DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly);
                if (devices.Count > 0)
                {
        Joysticks = devices.Select(x => x.InstanceName).ToList();
                }
            }
            catch (Exception ex)
            {
                // Enumeration errors are rethrown wrapped in JoystickListReceptionException.
                throw new JoystickListReceptionException(ex);
            }

    }

    public static DirectInput DirectInput { get; } = new DirectInput();
    }
}
