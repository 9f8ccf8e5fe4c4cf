using System.Collections.Generic;

namespace Peldatro.HotKeysManagement
{
    //Should be implemented for the storage custom hotkeys
    public interface IDBReaderWriter
    {
        /// <summary>
        /// Selects from dabase all custom hotkeys
        /// </summary>
        /// <returns>returns list of all custom hotkeys</returns>
        List<IUserShortcutSettings> GetUserShortcuts();

        /// <summary>
        /// Save changes into the database.
        /// </summary>
        /// <param name="changedCommands">List of hotkeys which have been changed.</param>
        void SaveChangedCommands(List<IUserShortcutSettings> changedCommands);
    }
}
