/*
 * Holds the in-memory list of shortcut commands. One of the InitializeApplicationShortcuts
 * overloads reads user records through an IDBReaderWriter and turns them into commands via a
 * factory. Device add and remove calls then grow or shrink that list, and SaveChangesToDB writes
 * the changed commands back. Every other member reads the commands list, which stays null until an
 * initialize overload has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peldatro.Camera;
using WpfCommon;

namespace Peldatro.HotKeysManagement
{
    public abstract class BaseShortcutManager : IShortcutManager
    {
        protected IDBReaderWriter dbRW;

        protected IShortcutFactoryWithDevice factory;

        protected List<IShortcutCommand> commands;

        public static readonly Key[] reservedKeys = new Key[] { Key.LWin,
                                                                Key.RWin,
                                                                Key.Capital,
                                                                Key.Tab,
                                                                Key.Escape,
                                                               };

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Static lock object shared with derived classes; ShortcutManager locks it when it creates
        /// its single instance.
        /// </summary>
        protected static object syncRoot = new object();

        public IEnumerable<T> CreateViewModelsForCommands<T>(object parent) where T : class
        {
            // The query is deferred, so each enumeration builds new view models. T needs a public
            // constructor taking (command, parent), or Activator throws.
            return commands
                .Select(command => (T)Activator.CreateInstance(typeof(T), command, parent));
        }

        public void InitializeApplicationShortcuts(IDBReaderWriter dbReaderWriter, IShortcutFactory factory)
        {
            dbRW = dbReaderWriter;
            // This overload leaves factory unset, so HandleDeviceAdding later does nothing.
            commands = factory.GetApplicationShortcuts(dbReaderWriter.GetUserShortcuts())
                              .ToList();
            IsInitialized = true;
        }

        public void InitializeApplicationShortcuts(IDBReaderWriter dbReaderWriter, IShortcutFactoryWithDevice factory, List<IAMCamera> devicesWithHotKeys)
        {
            dbRW = dbReaderWriter;
            this.factory = factory;
            // The records are read once and shared by both factory calls below.
            var dbRecordsCache = dbReaderWriter.GetUserShortcuts();
            commands = factory.GetApplicationShortcuts(dbRecordsCache).ToList();
            if (devicesWithHotKeys != null && devicesWithHotKeys.Count > 0)
            {
                // Device commands are appended after the application ones, ordered by camera id
                // and then by channel.
                commands.AddRange(factory.GetDeviceShortcuts(dbRecordsCache, devicesWithHotKeys.OrderBy(device => device.CameraID).ThenBy(device => device.ChannelNum)));
            }
            IsInitialized = true;
        }

        public void HandleDeviceRemoving(IEnumerable<IAMCamera> removedDevices)
        {
            foreach (IAMCamera camera in removedDevices)
            {
                commands.RemoveAll(c => c.CamId == camera.CameraID);
            }
        }

        public void HandleDeviceAdding(IEnumerable<IAMCamera> addedDevices)
        {
            if (factory != null)
            {
                // Passes null in place of stored records for the newly added devices.
                IEnumerable<IShortcutCommand> deviceShortcuts = factory.GetDeviceShortcuts(null, addedDevices);
                commands.AddRange(deviceShortcuts);
            }
        }

        public void SaveChangesToDB()
        {
            // Only changed commands are passed, and the writer deletes each database row whose id
            // is absent from this list, so a command reset to default loses its row. The cast
            // throws if a command does not implement IUserShortcutSettings.
            List<IUserShortcutSettings> list = commands.Where(c => c.IsChanged).Select(c => (IUserShortcutSettings)c).ToList();

            if (list != null)
            {
                dbRW.SaveChangedCommands(list);
            }
        }
    }
}
