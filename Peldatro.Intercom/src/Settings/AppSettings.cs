/*
 * Holds end-user preferences (language, window size, topmost mode, call and door sounds with their
 * durations, and call-log recording options) and maps each one to a string key in the table named
 * "AppSettings". Reading and writing go through the base class. FillHashtable emits key/value
 * strings for storage and change detection, and FillFromHashtable parses them back, taking most
 * missing or unparsable keys from one freshly built default instance. The autorun flag is not kept
 * in that table. It lives as a value under the current user's Run registry key, so Read, Write and
 * IsWriteNeeded each consult the registry after the base step.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Win32;
using System.IO;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.Settings
{
    /// <summary>
    /// Представляет файл, содержащий параметры конечного пользователя
    /// </summary>
    public class AppSettings : BaseKeyValueSettings
    {
        #region Fields and properties 

        /// <summary>
        /// Stored as the culture name from ToString and rebuilt with new CultureInfo when read; an
        /// unusable stored name keeps the current value.
        /// </summary>
        public CultureInfo LanguageName { get; set; }
        
        /// <summary>
        /// Stored as two separate keys, win_width and win_height; SetDefault gives 0 x 0.
        /// </summary>
        public Size IntercomFormSize { get; set; }

        /// <summary>
        /// Not written to the settings table: Read takes it from the Run registry key, and Write
        /// applies it there.
        /// </summary>
        public bool RunOnWindowsStartUp { get; set; }

        public bool ShowTopMost { get; set; }

        #region Sounds

        public bool PlayCallSound { get; set; }

        public string CallSoundFile { get; set; }

        /// <summary>
        /// SetDefault derives this from the sound file, with 1000 as the fallback;
        /// FillFromHashtable accepts only positive stored values.
        /// </summary>
        public int CallSoundDuration { get; set; }

        public bool PlayOpenSound { get; set; }

        public string OpenSoundFile { get; set; }

        public int OpenSoudDuration { get; set; }

        #endregion

        #region Call log settings
        /// <summary>
        /// Holds either a CallLogVideoSettings or a CallLogSnapshotSettings; its type string,
        /// Param1 and Param2 are stored under callLogAction, callLogParam1 and callLogParam2.
        /// </summary>
        public CallLogActionSettings CallLogActionSettings { get; set; }
        /// <summary>
        /// Системный путь к файлам для сохранения видео- и фотоархива
        /// </summary>
        public string CallLogArchivePath { get; set; }
        /// <summary>
        /// Максимальный размер папки архива
        /// </summary>
        public int CallLogAutocleanMaxSize { get; set; }
        /// <summary>
        /// Максимальное время хранения архива
        /// </summary>
        public int CallLogAutocleanMaxTime { get; set; }
        /// <summary>
        /// Stored as True/False strings from bool.ToString and parsed back with bool.TryParse.
        /// </summary>
        public bool CallLogRecordMissedCalls { get; set; }
        public bool CallLogRecordAnsweredCalls { get; set; }
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует значения по умолчанию
        /// </summary>
        public AppSettings()
        {
            // TableName must be set before any Read or Write, because the base class addresses
            // storage by it.
            TableName = "AppSettings";
            // Touches no registry value; RunOnWindowsStartUp stays true until Read replaces it.
            SetDefault();
        }

        /// <summary>
        /// Создает копию заданного экземпляра объекта AppSettings
        /// </summary>
        /// <param name="other"></param>
        public AppSettings(AppSettings other)
        {
            // Copying the snapshot makes the copy's IsWriteNeeded compare against the same stored
            // values; other.saved must not be null, which holds only after other has been read or
            // written.
            TableName = other.TableName;
            saved = new Hashtable(other.saved);

            CallSoundDuration = other.CallSoundDuration;
            CallSoundFile = other.CallSoundFile;
            LanguageName = other.LanguageName;
            IntercomFormSize = other.IntercomFormSize;
            OpenSoudDuration = other.OpenSoudDuration;
            OpenSoundFile = other.OpenSoundFile;
            PlayCallSound = other.PlayCallSound;
            PlayOpenSound = other.PlayOpenSound;
            RunOnWindowsStartUp = other.RunOnWindowsStartUp;
            ShowTopMost = other.ShowTopMost;

            // Cloned, so that edits to the copy's call-log parameters do not change other; the
            // other members are assigned directly.
            CallLogActionSettings = other.CallLogActionSettings.Clone();
            CallLogArchivePath = other.CallLogArchivePath;
            CallLogAutocleanMaxSize = other.CallLogAutocleanMaxSize;
            CallLogAutocleanMaxTime = other.CallLogAutocleanMaxTime;
            CallLogRecordMissedCalls = other.CallLogRecordMissedCalls;
            CallLogRecordAnsweredCalls = other.CallLogRecordAnsweredCalls;

        }

        #endregion 

        /// <summary>
        /// Устанавливает значения всех полей по умолчанию
        /// </summary>
        public override void SetDefault()
        {
            LanguageName = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            IntercomFormSize = new Size(0, 0);
            RunOnWindowsStartUp = true;
            ShowTopMost = false;
            PlayCallSound = true;
            CallSoundFile = DefaultAppSoundsDir + "DoorBell.mp3";
            PlayOpenSound = true;
            OpenSoundFile = DefaultAppSoundsDir + "OpenSound.mp3";
            // 1000 is the value kept if reading a file's duration fails below.
            CallSoundDuration = OpenSoudDuration = 1000;
            try
            {
                // Rounds the duration to one decimal, then scales by 1000: for example 2.47
                // becomes 2.5 and then 2500; the int cast drops any remainder.
                CallSoundDuration = (int)(Math.Round(FileAudioPlayer.GetFileDuration(CallSoundFile), 1) * 1000);
            }
            catch (Exception ex)
            {
                // The failure is published and swallowed, so a missing or unreadable sound file
                // does not stop construction, and the 1000 fallback stays.
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.GetAudioFileDurationError, CallSoundFile), ex));
            }
            // Handled in its own try, so a failure on the call sound still lets the open sound's
            // duration be read.
            try
            {
                OpenSoudDuration = (int)(Math.Round(FileAudioPlayer.GetFileDuration(OpenSoundFile), 1) * 1000);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.GetAudioFileDurationError, OpenSoundFile), ex));
            }

            // Video is the default action here, while FillFromHashtable picks snapshot when the
            // callLogAction key is absent altogether.
            CallLogActionSettings = new CallLogVideoSettings();
            CallLogArchivePath = DefaultCallLogArchivePath;
            CallLogAutocleanMaxSize = 3;
            CallLogAutocleanMaxTime = 2;
            CallLogRecordMissedCalls = true;
            CallLogRecordAnsweredCalls = true;
        }

        #region Default Path and File Names

        public static string DefaultSoundsDir
        {
            // Rebuilt from Application.StartupPath on every access; like the two sound paths below
            // it ends with a backslash, so SetDefault can append file names directly.
            get { return Application.StartupPath + "\\Sounds\\"; }
        }

        /// <summary>
        ///  Каталог звуковых файлов уверомления для UI
        /// </summary>
        public static string DefaultAppSoundsDir
        {
            get { return Application.StartupPath + "\\Sounds\\Application\\"; }
        }

        /// <summary>
        /// Каталог звуков для домофонов Intercom
        /// </summary>
        public static string DefaultIntercomSoundsDir
        {
            get { return Application.StartupPath + "\\Sounds\\Intercom\\"; }
        }

        public static string DefaultCallLogArchivePath
        {
            // Unlike the sound directories, this path is built with Path.Combine and has no
            // trailing separator.
            get { return Path.Combine(Program.GetLocalUserAppDataPath(), "Archive"); }
        }

        #endregion

        #region BaseKeyValueSettings implementation

        /// <summary>
        /// Заполняет HashTable значениями полей. Если addValues=false, просто добавляет имена
        /// ключей.
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="addValues"></param>
        protected override void FillHashtable(ref Hashtable ht, bool addValues)
        {
            // With addValues true, every member becomes a string (bools as True/False); this table
            // is what Write stores and what IsWriteNeeded compares against saved.
            if (addValues)
            {
                ht.Add("languageName", LanguageName.ToString());
                ht.Add("win_width", IntercomFormSize.Width.ToString());
                ht.Add("win_height", IntercomFormSize.Height.ToString());
                ht.Add("top_most", ShowTopMost.ToString());
                ht.Add("incoming_call", PlayCallSound.ToString());
                ht.Add("ring_filename", CallSoundFile);
                ht.Add("playringtime", CallSoundDuration.ToString());
                ht.Add("door_sound_on", PlayOpenSound.ToString());
                ht.Add("door_filename", OpenSoundFile);
                ht.Add("playdoortime", OpenSoudDuration.ToString());
                // The action is stored as its type string so that FillFromHashtable can choose
                // which class to create.
                ht.Add("callLogAction", CallLogActionSettings.GetTypeString());
                ht.Add("callLogParam1", CallLogActionSettings.Param1);
                ht.Add("callLogParam2", CallLogActionSettings.Param2);
                ht.Add("callLogArchivePath", CallLogArchivePath);
                ht.Add("callLogAutocleanMaxSize", CallLogAutocleanMaxSize.ToString());
                ht.Add("callLogAutocleanMaxTime", CallLogAutocleanMaxTime.ToString());
                ht.Add("callLogRecordMissedCalls", CallLogRecordMissedCalls.ToString());
                ht.Add("callLogRecordAnsweredCalls", CallLogRecordAnsweredCalls.ToString());
                // Both branches must list the same 18 keys, because Read asks storage only for the
                // keys that the false branch emits.
                return;
            }

            // Read passes this key-only table to ReadAppSettings by reference to be filled with
            // stored values.
            ht.Add("languageName", null);
            ht.Add("win_width", null);
            ht.Add("win_height", null);
            ht.Add("top_most", null);
            ht.Add("incoming_call", null);
            ht.Add("ring_filename", null);
            ht.Add("playringtime", null);
            ht.Add("door_sound_on", null);
            ht.Add("door_filename", null);
            ht.Add("playdoortime", null);
            ht.Add("callLogAction", null);
            ht.Add("callLogParam1", null);
            ht.Add("callLogParam2", null);
            ht.Add("callLogArchivePath", null);
            ht.Add("callLogAutocleanMaxSize", null);
            ht.Add("callLogAutocleanMaxTime", null);
            ht.Add("callLogRecordMissedCalls", null);
            ht.Add("callLogRecordAnsweredCalls", null);
        }

        /// <summary>
        /// Заполняет значения полей из HashTable.
        /// </summary>
        /// <param name="ht"></param>
        protected override void FillFromHashtable(Hashtable ht)
        {
            // Built once per call; constructing it runs SetDefault, including the audio-duration
            // lookups, and every fallback below comes from this one instance.
            AppSettings defaultSettings = Default;

            // Any exception from a null, non-string or unknown name is ignored and LanguageName
            // stays as it was; only a missing key resets it to the default culture.
            if (ht.ContainsKey("languageName"))
            {
                try
                {
                    LanguageName = new CultureInfo((string)ht["languageName"]);
                }
                catch { }
            }
            else
                LanguageName = defaultSettings.LanguageName;

            // Reset first so that each dimension below is replaced on its own: a valid width with
            // a bad height yields the stored width and the default height.
            IntercomFormSize = new Size(0, 0);
            int sizeValue;
            bool blValue;
            if (ht.ContainsKey("win_width") && int.TryParse((string)ht["win_width"], out sizeValue))
                IntercomFormSize = new Size(sizeValue, IntercomFormSize.Height);
            else
                IntercomFormSize = new Size(defaultSettings.IntercomFormSize.Width, IntercomFormSize.Height);
            if (ht.ContainsKey("win_height") && int.TryParse((string)ht["win_height"], out sizeValue))
                IntercomFormSize = new Size(IntercomFormSize.Width, sizeValue);
            else
                IntercomFormSize = new Size(IntercomFormSize.Width, defaultSettings.IntercomFormSize.Height);

            if (ht.ContainsKey("top_most") && bool.TryParse((string)ht["top_most"], out blValue))
                ShowTopMost = blValue;
            else
                ShowTopMost = defaultSettings.ShowTopMost;

            if (ht.ContainsKey("incoming_call") && bool.TryParse((string)ht["incoming_call"], out blValue))
                PlayCallSound = blValue;
            else
                PlayCallSound = defaultSettings.PlayCallSound;

            // The as-cast turns a null, DBNull or non-string entry into null, so all of those,
            // like an empty string, fall back to the default file.
            if (ht.ContainsKey("ring_filename") && !String.IsNullOrEmpty(ht["ring_filename"] as string))
                CallSoundFile = ht["ring_filename"] is DBNull ? "" : (string)ht["ring_filename"];
            else
                CallSoundFile = defaultSettings.CallSoundFile;

            // A missing or non-numeric value leaves CallSoundDuration at its current value (after
            // construction, the one SetDefault computed); a parsed zero or negative takes the
            // default instance's value.
            if (ht.ContainsKey("playringtime") && int.TryParse((string)ht["playringtime"], out sizeValue))
            {
                if (sizeValue > 0)
                    CallSoundDuration = sizeValue;
                else
                    CallSoundDuration = defaultSettings.CallSoundDuration;
            }

            if (ht.ContainsKey("door_sound_on") && bool.TryParse((string)ht["door_sound_on"], out blValue))
                PlayOpenSound = blValue;
            else
                PlayOpenSound = defaultSettings.PlayOpenSound;

            if (ht.ContainsKey("door_filename") && !String.IsNullOrEmpty(ht["door_filename"] as string))
                OpenSoundFile = ht["door_filename"] is DBNull ? "" : (string)ht["door_filename"];
            else
                OpenSoundFile = defaultSettings.OpenSoundFile;

            // Same rule as playringtime: missing or non-numeric keeps the current value, and
            // non-positive takes the default.
            if (ht.ContainsKey("playdoortime") && int.TryParse((string)ht["playdoortime"], out sizeValue))
            {
                if (sizeValue > 0)
                    OpenSoudDuration = sizeValue;
                else
                    OpenSoudDuration = defaultSettings.OpenSoudDuration;
            }

            // The snapshot string gives snapshot settings, and a null entry or the video string
            // gives video settings; any other text throws NotImplementedException, which Read
            // wraps, and no key at all gives snapshot.
            if (ht.ContainsKey("callLogAction"))
            {
                if ((string)ht["callLogAction"] == CallLogSnapshotSettings.GetTypeString_())
                {
                    CallLogActionSettings = new CallLogSnapshotSettings();
                }
                else if (ht["callLogAction"] == null || (string)ht["callLogAction"] == CallLogVideoSettings.GetTypeString_())
                {
                    CallLogActionSettings = new CallLogVideoSettings();
                }
                else
                {
                    throw new NotImplementedException("AppSettings.FillFromHashtable(): unknown CallLogActionSettings type.");
                }
            }
            else
                CallLogActionSettings = new CallLogSnapshotSettings();

            // Param1 and Param2 are applied only after the action object is chosen, because they
            // are set on that object; a missing or null Param1 runs the action's SetDefault
            // instead.
            if (ht.ContainsKey("callLogParam1") && ht["callLogParam1"] != null)
                CallLogActionSettings.Param1 = (string)ht["callLogParam1"];
            else
                CallLogActionSettings.SetDefault();

            if (ht.ContainsKey("callLogParam2") && ht["callLogParam2"] != null)
                CallLogActionSettings.Param2 = (string)ht["callLogParam2"];
            else
            {
                // The default comes from a clone, so SetDefault cannot disturb the Param1 already
                // loaded into the live object; only the clone's Param2 is copied.
                var defaultAction = CallLogActionSettings.Clone();
                defaultAction.SetDefault();
                CallLogActionSettings.Param2 = defaultAction.Param2;
            }

            // Any non-null value is taken as is, including an empty string; only a missing or null
            // entry uses the default archive path.
            if (ht.ContainsKey("callLogArchivePath") && ht["callLogArchivePath"] != null)
                CallLogArchivePath = (string)ht["callLogArchivePath"];
            else
                CallLogArchivePath = defaultSettings.CallLogArchivePath;

            // No range check is made: any integer, including zero or a negative number, is
            // accepted, and the same holds for the max-time key below.
            if (ht.ContainsKey("callLogAutocleanMaxSize") && int.TryParse((string)ht["callLogAutocleanMaxSize"], out sizeValue))
                CallLogAutocleanMaxSize = sizeValue;
            else
                CallLogAutocleanMaxSize = defaultSettings.CallLogAutocleanMaxSize;

            if (ht.ContainsKey("callLogAutocleanMaxTime") && int.TryParse((string)ht["callLogAutocleanMaxTime"], out sizeValue))
                CallLogAutocleanMaxTime = sizeValue;
            else
                CallLogAutocleanMaxTime = defaultSettings.CallLogAutocleanMaxTime;

            if (ht.ContainsKey("callLogRecordMissedCalls") && bool.TryParse((string)ht["callLogRecordMissedCalls"], out blValue))
                CallLogRecordMissedCalls = blValue;
            else
                CallLogRecordMissedCalls = defaultSettings.CallLogRecordMissedCalls;

            if (ht.ContainsKey("callLogRecordAnsweredCalls") && bool.TryParse((string)ht["callLogRecordAnsweredCalls"], out blValue))
                CallLogRecordAnsweredCalls = blValue;
            else
                CallLogRecordAnsweredCalls = defaultSettings.CallLogRecordAnsweredCalls;

        }
        #endregion

        #region Autorun
        /// <summary>
        /// Returns true when a value named by _appName exists under the current user's Run key,
        /// whatever command it holds; any failure, including a missing key, is rethrown wrapped in
        /// AutorunCheckException.
        /// </summary>
        public static bool GetAutorunValue()
        {
            try
            {
                using (RegistryKey runKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false))
                {
                    string[] valueNames = runKey.GetValueNames();
                    if (valueNames.Contains(_appName))
                        return true;

                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.AutorunCheckException, ex);
            }
        }
        /// <summary>
        /// Sets the value to the executable path plus the -a argument, or deletes it. A failure
        /// inside the inner try, such as deleting a value that does not exist, returns false;
        /// failing to open the key throws AutorunSetException.
        /// </summary>
        private bool SetAutorunValue(bool autorun)
        {
            try
            {
                string ExePath = Application.ExecutablePath;
                using (RegistryKey runKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run\"))
                {
                    try
                    {
                        if (autorun)
                            runKey.SetValue(_appName, ExePath + " -a");
                        else
                            runKey.DeleteValue(_appName);

                        runKey.Close();
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.AutorunSetException, ex);
            }
        }

        /// <summary>
        /// The registry value name used by both autorun methods; entries written under one name are
        /// not found under another.
        /// </summary>
        private static string _appName = "Peldatro.Intercom";
        #endregion

        /// <summary>
        /// Adds a registry check because RunOnWindowsStartUp is absent from the compared table; the
        /// base check runs first, so the registry is read only when the table values match.
        /// </summary>
        public override bool IsWriteNeeded
        {
            get
            {
                try
                {
                    if (base.IsWriteNeeded)
                        return true;
                    if (GetAutorunValue() != RunOnWindowsStartUp)
                        return true;

                    return false;
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(ErrorMessages.CheckWriteNeededException, GetType().Name), ex);
                }
            }
        }

        /// <summary>
        /// Загружает параметры, сохраненные по умолчанию
        /// </summary>
        public static AppSettings Default
        {
            // Returns a new instance on every access, so each use re-runs SetDefault and its
            // file-duration lookups.
            get { return new AppSettings(); }
        }

        /// <summary>
        /// The registry update follows the table write, so if base.Write throws, the autorun value
        /// is left unchanged.
        /// </summary>
        public override void Write()
        {
            base.Write();
            SetAutorunValue(RunOnWindowsStartUp);
        }
        /// <summary>
        /// Runs after base.Read, which ends in FillFromHashtable; the registry state then sets
        /// RunOnWindowsStartUp, since the table has no key for it.
        /// </summary>
        public override void Read()
        {
            base.Read();
            RunOnWindowsStartUp = GetAutorunValue();
        }
    }
}
