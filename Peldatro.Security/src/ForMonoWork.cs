/*
 * Keeps one on/off lockdown flag in the application settings and can apply or lift that lockdown.
 * Applying it passes a list of blocked key combinations to HotKeyCatcher and then hides the task
 * manager and the taskbar through ProcessTools. Save and Get share one static Hashtable, and each
 * clears it and seeds the single key before writing or reading, so only this flag travels.
 * CheckMonopolyWorking links the stored flag to SecuritySettings.CurrentRole. When the flag is on,
 * an Operator gets the lockdown and any other role has it lifted.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Security
{
    public static class ForMonoWork
    {
        private const string monopolyEnableKey = "MonopolyEnable";

        /// <summary>
        /// Scratch table reused by Save and Get; each one clears it first, so no earlier entry
        /// leaks into a write.
        /// </summary>
        private static Hashtable table = new Hashtable();
     
        public static void Save(bool value)
        {
            table.Clear();
            table.Add(monopolyEnableKey, value.ToString());
            ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(table);
        }

        public static bool Get()
        {
            table.Clear();
            // Seeding the key with an empty string gives ReadAppSettings a slot to fill; if
            // nothing is stored, the value stays empty and Get returns false.
            table.Add(monopolyEnableKey, "");
            ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref table);

            // bool.Parse accepts the "True"/"False" text written by bool.ToString in Save; any
            // other non-empty text makes it throw FormatException.
            string monoWork = table[monopolyEnableKey]?.ToString() ?? "";

            if (monoWork.Length == 0)
            {
                return false;
            }

            return bool.Parse(monoWork);
        }

        public static void StartMonopolyWorking()
        {
            List<HotKey> listUnallowedHotKeys = new List<HotKey>();
            // Each entry is a modifier, a key and whether a Windows key is held; for example
            // Keys.None with Keys.D and true describes Win+D.
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.RWin, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.LWin, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Control, Keys.Escape, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.D, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.E, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.R, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.F, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.M, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.None, Keys.Tab, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Shift, Keys.Tab, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Alt, Keys.Tab, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Shift|Keys.Alt, Keys.Tab, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Control, Keys.Tab, true);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Shift, Keys.Tab, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Alt, Keys.Escape, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Shift|Keys.Control, Keys.Escape, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Control, Keys.T, false);
            AddToUnallowedList(ref listUnallowedHotKeys, Keys.Control, Keys.D, false);
            
            // The whole list is handed over in one call, after it is fully built.
            HotKeyCatcher.AllowAllButUnallowed(listUnallowedHotKeys);
            ProcessTools.HideTaskManager();
            ProcessTools.HideTaskBar();
        }

        public static void StopMonopolyWorking()
        {
            // Undoes StartMonopolyWorking's three steps in the same order, without looking at the
            // stored flag or the role.
            HotKeyCatcher.StopCatchHotKey();
            ProcessTools.KillTaskManager();
            ProcessTools.ShowTaskBar();
        }

        /// <summary>
        /// Wraps the three arguments in a HotKey and appends it; the list keeps insertion order and
        /// keeps duplicates.
        /// </summary>
        private static void AddToUnallowedList(ref List<HotKey> list, Keys modifier, Keys pressed, bool winPressed)
        {
            HotKey hotKey = new HotKey(modifier, pressed, winPressed);
            list.Add(hotKey);
        }
        
        public static void CheckMonopolyWorking()
        {
            // With the stored flag off, nothing is started or stopped here.
            if (Get())
            {
                if (SecuritySettings.CurrentRole==UserRole.Operator)
                {
                    StartMonopolyWorking();
                }
                else
                {
                    StopMonopolyWorking();
                }
            }
        }
    }
}
