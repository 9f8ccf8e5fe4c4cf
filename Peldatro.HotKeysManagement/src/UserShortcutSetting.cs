/*
 * Holds one stored user shortcut: its database id, command type, virtual key, optional camera id
 * and, when given, its modifier keys.
 */
namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Представляет проинициализированную запись в таблице USER_SHORTCUT_SETTINGS
    /// </summary>
    public class UserShortcutSetting : IUserShortcutSettings
    {
        /// <summary>
        /// -1 marks a value that was never set. Both constructors set VirtualKey, but ModifierKey
        /// stays -1 when the four-argument constructor is used.
        /// </summary>
        public int VirtualKey { get; private set; } = -1;

        public int ModifierKey { get; private set; } = -1;

        public UserShortcutSetting(long id, int commandType, int key, int? camId)
        {
            DbId = id;
            CommandType = commandType;
            VirtualKey = key;
            CamId = camId;
        }

        public UserShortcutSetting(long id, int commandType, int key, int modifiers, int? camId) : this(id, commandType, key, camId)
        {
            ModifierKey = modifiers;
        }

        /// <summary>
        /// Unlike the other properties, this one stays publicly settable after construction.
        /// </summary>
        public long? DbId { get; set; }

        public int CommandType { get; private set; }

        public int? CamId { get; private set; }
    }
}
