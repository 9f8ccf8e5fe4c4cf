/*
 * Shortcut command bound to one camera, whose key combination is also kept as text in the camera's
 * SpecialParams.OutPinsCloseHotKey. When no key is passed in, the constructor parses that text
 * back into a Keys value. Setting the shortcut writes the text back, resetting or clearing it sets
 * the text to null, and Group labels the command by the camera's name, address and model.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows.Input;
using Peldatro.Camera;

namespace Peldatro.HotKeysManagement
{
    public class WinFormsDeviceShortcutCommand : BaseWinFormsShortcutCommand, IWinFormsShortcutCommand
    {
        private IAMCamera device;

        private string group;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="id">Идентификатор записи в базе данных</param>
        /// <param name="commandType">Тип команды</param>
        /// <param name="resourceManager">Менеджер ресурсов для названий</param>
        /// <param name="cam">Камера</param>
        /// <param name="userKey">Комбинация клавиш, заданная пользователем</param>
        /// <param name="execute">Делегат на выполнение команды</param>
        /// <param name="canExecute">Делегат на проверку возможности выполнения команды</param>
        public WinFormsDeviceShortcutCommand(long? id, object commandType, ResourceManager resourceManager, IAMCamera cam, System.Windows.Forms.Keys userKey, Action<object> execute, Predicate<object> canExecute = null)
            : base(id, commandType, resourceManager, execute, canExecute)
        {
            userShortcut = userKey;
            // This runs only when no key was passed: the stored text is split on '+' and each
            // trimmed token is parsed. For example, in "Ctrl+Shift+F5", "Ctrl" is no Keys name and
            // so maps to Control, while "Shift" and "F5" parse directly, giving Control|Shift|F5.
            if (userShortcut == System.Windows.Forms.Keys.None && !string.IsNullOrEmpty(cam.SpecialParams.OutPinsCloseHotKey))
            {
                var parts = cam.SpecialParams.OutPinsCloseHotKey.Split('+').Select(s => s.Trim()).ToArray();
                int pressed = 0;
                foreach (var s in parts)
                {
                    System.Windows.Forms.Keys parsedKey;
                    // Parsing ignores case and, as Enum.TryParse does, also accepts numeric
                    // tokens.
                    if (Enum.TryParse<System.Windows.Forms.Keys>(s, true, out parsedKey))
                    {
                        userShortcut |= parsedKey;
                        pressed++;
                    }
                    else if (string.Equals(s, "Ctrl", StringComparison.OrdinalIgnoreCase))
                    {
                        userShortcut |= System.Windows.Forms.Keys.Control;
                        pressed++;
                    }
                }
                // Any unrecognised token discards the whole combination rather than keeping part
                // of it.
                if (pressed < parts.Length)
                {
                    userShortcut = System.Windows.Forms.Keys.None;
                }
            }

            device = cam;
        }

        public bool ShortcutAssignedToControl { get => false; }

        /// <summary>
        /// Возвращает номер камеры (считается, что команда выполняется только над одной камерой).
        /// </summary>
        public int? CamId { get => device?.CameraID; }

        /// <summary>
        /// Возвращает строку для отображения в WPF-интерфейсе в качестве заголовка группы.
        /// </summary>
        public override string Group
        {
            //Наименование устройства (IP адрес, канал).
            get
            {
                if (group == null)
                {
                    // The channel is shown only for devices with more than one channel; the text
                    // is built once and cached.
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

        public bool NeedsInterruption => false;

        public override void SetUserShortcut(ModifierKeys modifier, Key key, string representation)
        {
            base.SetUserShortcut(modifier, key, representation);
            // The representation is stored on the camera, so a later constructor call can rebuild
            // the shortcut from it.
            device.SpecialParams.OutPinsCloseHotKey = representation;
        }

        public override void ResetToDefault()
        {
            // The camera's stored text is cleared before the base clears the key.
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
