/*
 * Singleton form of the base manager, which adds lookup of a command by its numeric type.
 */
using System.Linq;
using Peldatro.Camera;

namespace Peldatro.HotKeysManagement
{
    public class ShortcutManager : BaseShortcutManager
    {
        private static ShortcutManager instance;

        public static ShortcutManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Double-checked locking on the shared syncRoot creates the instance only once
                    // across threads.
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ShortcutManager();
                    }
                }
                return instance;
            }
        }

        public ShortcutManager() : base()
        {
        }

        public IShortcutCommand GetCommandByType(int type)
        {
            // Returns the first match in list order, with application commands before device ones,
            // or null if there is none.
            return commands.FirstOrDefault(c => c.CommandType == type);
        }
    }
}
