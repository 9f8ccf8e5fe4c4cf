/*
 * A WPF hotkey command tied to one camera, with user keys only and no separate default. Its group
 * label is built from the camera's connection data. Each change to the shortcut is mirrored into
 * the camera's OutPinsCloseHotKey.
 */
using Peldatro.Camera;
using System;
using System.Resources;
using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    internal class WpfDeviceShortcutCommand : BaseWpfShortcutCommand, IWPFShortcutCommand
    {
        IAMCamera device;

        string group = null;

        public WpfDeviceShortcutCommand(long? id, int commandType, ResourceManager resourceManager, IAMCamera cam,
            Key userKey, ModifierKeys userModifiers, Action<object> execute, Predicate<object> canExecute = null) : base(id, commandType, resourceManager, execute, canExecute)
        {
            this.userKey = userKey;
            this.userModifiers = userModifiers;
            device = cam;
        }

        /// <summary>
        /// Converts a stored virtual-key code through KeyInterop and casts the stored modifier
        /// integer.
        /// </summary>
        public WpfDeviceShortcutCommand(long? id, int commandType, ResourceManager resourceManager, IAMCamera cam,
            int userKey, int userModifiers, Action<object> execute, Predicate<object> canExecute = null) : base(id, commandType, resourceManager, execute, canExecute)
        {
            this.userKey = KeyInterop.KeyFromVirtualKey(userKey);
            this.userModifiers = (ModifierKeys)userModifiers;

            device = cam;
        }

        public bool ShortcutAssignedToControl => false;

        public bool NeedsInterruption => false;

        /// <summary>
        /// Возвращает идентификатор устройства камеры для которого создана горячая клавиша(в слечае глобальной команды возвращается ноль)
        /// </summary>
        public int? CamId => device?.CameraID;
        

        /// <summary>
        /// Built on first read and cached, so later changes to the device are not reflected.
        /// </summary>
        public override string Group
        {
            get
            {
                if (group == null)
                {
                    // The channel number is added only for devices with more than one channel.
                    // Example: a two-channel device gets "ch" plus its channel between the address
                    // and the model.
                    if (device.ChannelNum > 1)
                    {
                        group = $"{device.DeviceName} {device.conString.ip}:{device.conString.port} ch{device.conString.channel} {device.CamModel}";
                    }
                    else
                    {
                        group = $"{device.DeviceName} {device.conString.ip}:{device.conString.port} {device.CamModel}";
                    }
                }
                return group;
            }
        }

        public override void SetUserShortcut(ModifierKeys modifier, Key key, string representation)
        {
            base.SetUserShortcut(modifier, key, representation);
            // Written after the base call, so the camera receives the same representation the
            // command now holds.
            device.SpecialParams.OutPinsCloseHotKey = representation;
        }

        public override void ResetToDefault()
        {
            // Reset and clear both empty the camera's copy before the base logic runs.
            device.SpecialParams.OutPinsCloseHotKey = null;
            base.ResetToDefault();
        }

        public override void ClearShortcut()
        {
            device.SpecialParams.OutPinsCloseHotKey = null;
            base.ClearShortcut();
        }

    }
}
