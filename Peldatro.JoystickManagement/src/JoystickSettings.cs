/*
 * Holds the joystick preferences and moves them to and from a configuration database table through
 * ApplicationEnviroment. The preferences are a mapping from command names to button indices,
 * vertical inversion, whether buttons are enabled, and the horizontal and vertical maximum
 * velocities. LoadSettings remembers the database name so the parameterless SaveSettings writes
 * back to the same place; before any load, that overload writes nothing. Saving and loading build
 * a Hashtable keyed by the same setting names, with values when saving and nulls when loading.
 * Clone copies the preferences but not the database name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peldatro.ApplicationEnviroment;
using Peldatro.ApplicationLog;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.JoystickManagement
{
    [Serializable]
    public class JoystickSettings : ICloneable
    {


        /// <summary>
        /// Private constructor: outside code uses the shared instance field or makes copies with
        /// Clone.
        /// </summary>
        private JoystickSettings()
        {
        }

        /// <summary>
        /// Shared object, created when the type is first used.
        /// </summary>
        public static JoystickSettings instance = new JoystickSettings();

        private string tableName = "JoystickSettings";
        private string dbPath = "";

        /// <summary>
        /// Keys are command names, stored as strings by all code here; values are zero-based button
        /// indices, with -1 given to unassigned presets in the defaults.
        /// </summary>
        private Dictionary<object, int> buttons = new Dictionary<object, int>();

        /// <summary>
        /// Настройки соответствия кнопок джойстика внутренним командам
        /// список возможных команд-ключей
        /// `FocusPlus`
        /// `FocusMinus`
        /// `ZoomPlus`
        /// `ZoomMinus`
        /// `Washer`
        /// `Brush`
        /// `Lamp`
        /// `Preset1`
        /// `Preset2`
        /// `Preset3`
        /// `Preset4`
        /// `Preset5`
        /// `Preset6`
        /// `Preset7`
        /// `Preset8`
        /// `Preset9`
        /// </summary>
        public Dictionary<object, int> Buttons
        {
            get
            {
                // Defaults are filled on the first access while the dictionary is empty, adding
                // sixteen commands; Preset4 to Preset9 start at -1.
                if (buttons.Count == 0)
                {
                    buttons.Add("FocusPlus", 0);
                    buttons.Add("FocusMinus", 1);
                    buttons.Add("ZoomPlus", 2);
                    buttons.Add("ZoomMinus", 3);
                    buttons.Add("Washer", 4);
                    buttons.Add("Brush", 5);
                    buttons.Add("Lamp", 6);
                    buttons.Add("Preset1", 7);
                    buttons.Add("Preset2", 8);
                    buttons.Add("Preset3", 9);
                    buttons.Add("Preset4", -1);
                    buttons.Add("Preset5", -1);
                    buttons.Add("Preset6", -1);
                    buttons.Add("Preset7", -1);
                    buttons.Add("Preset8", -1);
                    buttons.Add("Preset9", -1);
                }
                return buttons;
            }
        }
    
        private bool isInversionV;
        public bool IsInversionV
        {
            get
            {
                return this.isInversionV;
            }
            set
            {
                this.isInversionV = value;
            }
        }

        private bool isJoystickButtonsEnabled = true;
        public bool IsJoystickButtonsEnabled
        {
            get
            {
                return this.isJoystickButtonsEnabled;
            }
            set
            {
                this.isJoystickButtonsEnabled = value;
            }
        }

        private int joystickMaxVelocityH = 50;
        public int JoystickMaxVelocityH
        {
            get { return joystickMaxVelocityH; }
            set { joystickMaxVelocityH = value; }
        }

        private int joystickMaxVelocityV = 50;
        public int JoystickMaxVelocityV
        {
            get { return joystickMaxVelocityV; }
            set { joystickMaxVelocityV = value; }
        }

        #region save, load methods
        /// <summary>
        /// сохранение с именем конфигурационной базы данных
        /// </summary>
        public void SaveSettings(String DBName)
        {
            // Writes every setting with its current value to the JoystickSettings table in the
            // named database; this overload leaves the remembered dbPath unchanged.
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(MakeSettingsHashTable(true), DBName, this.tableName);
        }
        /// <summary>
        /// сохранение
        /// </summary>
        public void SaveSettings()
        {
            // Does nothing when LoadSettings has not yet remembered a database name.
            if (this.dbPath != "")
            {
                this.SaveSettings(this.dbPath);
            }
        }


        /// <summary>
        /// загрузка с именем конфигурационной базы данных
        /// </summary>
        public void LoadSettings(String DBName)
        {
            // Stored before reading, so a later parameterless SaveSettings targets this database
            // even if the read throws.
            this.dbPath = DBName;
            Hashtable hashtable = MakeSettingsHashTable(false);
            // The key-only table is passed by ref; any key still null afterwards is skipped by
            // FillFromSettings, so that setting keeps its current value.
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref hashtable, DBName, tableName);
            this.FillFromSettings(hashtable);
        }

        private Hashtable MakeSettingsHashTable(bool includeValues)
        {
            var ht = new Hashtable();
            if (includeValues)
            {
                // Reading Buttons here fills the defaults, so a save before any load still writes
                // every command.
                foreach (String s in this.Buttons.Keys)
                {
                    ht.Add(s, this.Buttons[s]);
                }
                ht.Add("IsInversionV", this.IsInversionV);
                ht.Add("IsJoystickButtonsEnabled", this.IsJoystickButtonsEnabled);
                
                ht.Add("JoystickMaxVelocityH", this.JoystickMaxVelocityH);
                ht.Add("JoystickMaxVelocityV", this.JoystickMaxVelocityV);
            }
            else
            {
                foreach (String s in this.Buttons.Keys)
                {
                    ht.Add(s, null);
                }
                ht.Add("IsInversionV", null);
                ht.Add("IsJoystickButtonsEnabled", null);
                
                ht.Add("JoystickMaxVelocityH", null);
                ht.Add("JoystickMaxVelocityV", null);
            }

            return ht;
        }

        /// <summary>
        /// Only keys already in Buttons are applied as button mappings, so unknown keys from the
        /// store are ignored. A button value that cannot be converted is published through
        /// ExceptionManager and skipped, keeping the old mapping. Conversion errors for the four
        /// other settings are not caught here and reach the caller.
        /// </summary>
        private void FillFromSettings(Hashtable settings)
        {
            if (settings != null)
            {
                foreach (String s in settings.Keys)
                {
                    if (this.Buttons.ContainsKey(s) && settings[s]!= null)
                    {
                        try
                        {
                            this.Buttons[s] = Convert.ToInt32(settings[s]);
                        }
                        catch(Exception ex)
                        {
                            var exception = new LoadingJoystickButtonSettingsException(s, settings[s].ToString(), ex);
                        
                            ExceptionManager.Publish(exception);
                        }
                    }
                }
                
                if (settings.ContainsKey("IsInversionV") && 
                                                    settings["IsInversionV"] != null)
                {
                    this.IsInversionV = Convert.ToBoolean(settings["IsInversionV"]);
                }
              
                if (settings.ContainsKey("IsJoystickButtonsEnabled") && 
                                                    settings["IsJoystickButtonsEnabled"] != null)
                {
                    this.IsJoystickButtonsEnabled = Convert.ToBoolean(settings["IsJoystickButtonsEnabled"]);
                }

                if (settings.ContainsKey("JoystickMaxVelocityH") && 
                                                    settings["JoystickMaxVelocityH"] != null)
                {
                    this.JoystickMaxVelocityH = Convert.ToInt32(settings["JoystickMaxVelocityH"]);
                }

                if (settings.ContainsKey("JoystickMaxVelocityV") && 
                                                    settings["JoystickMaxVelocityV"] != null)
                {
                    this.JoystickMaxVelocityV = Convert.ToInt32(settings["JoystickMaxVelocityV"]);
                }

            }
        }
        #endregion

        public object Clone()
        {
            // Built with the private constructor, so the copy starts with an empty dictionary, an
            // empty dbPath and the default table name.
            JoystickSettings clone = new JoystickSettings();
           
            // Going through the Buttons property fills this object's defaults first; the copy's
            // dictionary is then non-empty, so its own defaults are never added.
            foreach (String s in this.Buttons.Keys)
            {
                clone.buttons.Add(s, 
                this.buttons[s]);
            }
            
            clone.isInversionV = this.isInversionV;
            clone.isJoystickButtonsEnabled = this.isJoystickButtonsEnabled;
          
            clone.joystickMaxVelocityH = this.joystickMaxVelocityH;
            clone.joystickMaxVelocityV = this.joystickMaxVelocityV;
            
            return clone;
        }
    }
}
