/*
 * Holds the program's access-control state in static fields and in a Hashtable mirrored to the
 * application settings. That state is two passwords, a protection on/off flag and one true/false
 * right per UserFunctions value. Get rebuilds the table with every expected key, lets
 * ReadAppSettings fill it, runs the ModifySettingsOnNewRules hook, and derives isEnable and
 * isUseOperatorAuth. The login methods call Get first so their dialogs act on freshly loaded
 * values. Assigning CurrentRole raises OnRoleChanged, and in shell mode the rights listed in
 * ShellModeIllegalFunctions read as false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Security
{
    public static class SecuritySettings
    {
        /// <summary>
        /// Keys are the two password keys, the enable key and the enum names; every value is stored
        /// as a string.
        /// </summary>
        public static Hashtable settingsHashtable = new Hashtable();
        

        public const string administratorKey = "Administrator";
        public const string operatorKey = "Operator";
 
        private const string secureEnableKey = "SecureEnable";

        /// <summary>
        /// In shell mode GetRight reports these as false whatever is stored, and leaves the table
        /// unchanged.
        /// </summary>
        static List<UserFunctions> ShellModeIllegalFunctions = new List<UserFunctions>() { UserFunctions.IsEnableMinMainForm, UserFunctions.IsEnableMinPlayer };

        internal static bool isEnable = false;

        internal static bool isUseOperatorAuth = false;
     
        /// <summary>
        /// Stays Administrator until Authentication or another caller assigns CurrentRole.
        /// </summary>
        private static UserRole currentRole = UserRole.Administrator;

        public static UserRole CurrentRole
        {
            get { return SecuritySettings.currentRole; }
            set
            {
                SecuritySettings.currentRole = value;
                // Raised on every assignment, even when the role does not change, with a boxed
                // true as sender and null args.
                OnRoleChanged(true, null);
            }
        }

        public static bool IsEnable
        {
            get { return SecuritySettings.isEnable; }
            set { SecuritySettings.isEnable = value; }
        }

        public static bool IsShellMode { get; set; }

        /// <summary>
        /// Starts as an empty delegate, so raising it needs no null check.
        /// </summary>
        public static event EventHandler OnRoleChanged = delegate {};
        public static Action ModifySettingsOnNewRules;

        private static void OnModifySettingsOnNewRules()
        {
            ModifySettingsOnNewRules?.Invoke();
        }

        private static void CreateHashtable()
        {
            settingsHashtable.Clear();
            settingsHashtable.Add(administratorKey, "");
            settingsHashtable.Add(operatorKey, "");
            settingsHashtable.Add(secureEnableKey, "");
            // Adds one empty entry per enum value, so ReadAppSettings has a key to fill for each
            // right.
            foreach (UserFunctions function in Enum.GetValues(typeof(UserFunctions)))
            {
                settingsHashtable.Add(function.ToString(), "");
            }
        }

        public static void SetRight(UserFunctions valueName, bool state)
        {
            if (settingsHashtable.Contains(valueName.ToString()))
            {
                settingsHashtable[valueName.ToString()] = state.ToString();
            }
            else
            {
                settingsHashtable.Add(valueName.ToString(), state.ToString());
            }
        }

        public static bool GetRight(UserFunctions valueName)
        {
            if (IsShellMode && ShellModeIllegalFunctions.Contains(valueName))
            {
                return false;
            }

            object storedValue = settingsHashtable[valueName.ToString()];

            // An empty or missing value means the right is not granted. The fallback writes
            // "False" back, so the next Save persists it; for example, a newly added enum value
            // reads as empty and becomes "False".
            if (storedValue != null && storedValue.ToString().Length > 0)
            {
                return bool.Parse(storedValue.ToString());
            }
            else
            {
                settingsHashtable[valueName.ToString()] = false.ToString();
                return false;
            }
        }

        public static bool Authentication(bool needOperatorAuth = true)
        {
            Get();

            // With no operator password and no operator login demanded by the caller, no dialog
            // appears; if protection is on, the role becomes Operator directly.
            if (!isUseOperatorAuth && !needOperatorAuth)
            {
                if (isEnable)
                { 
                    CurrentRole = UserRole.Operator; 
                }

                return true;
            }

            // Otherwise the dialog is shown only when protection is on, and its DialogResult
            // decides the outcome; with protection off the method returns true without prompting.
            if (isEnable)
            {
                AuthenticationForm authenticationForm = new AuthenticationForm();
                if (authenticationForm.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }

                return false;
            }
            return true;
        }

        public static bool AuthenticationMainForm(bool needOperatorAuth = true)
        {
            Get();
            bool succeeded = true;
            // While protection is off, the user first goes through password setup; cancelling it
            // returns false and skips authentication.
            if (!IsEnable)
            {
                succeeded = Identification();
            }
            if (succeeded)
            {
                succeeded = Authentication(needOperatorAuth);
            }
            return succeeded;
        }

        public static bool Identification()
        {
            IdentificationForm identificationForm = new IdentificationForm();
            // The stored passwords preload the form, and its fields are read back after OK.
            identificationForm.administratorPassword = GetKey(administratorKey);
            identificationForm.operatorPassword = GetKey(operatorKey);

            if (identificationForm.ShowDialog() == DialogResult.OK)
            {
                settingsHashtable[operatorKey] = identificationForm.operatorPassword;
                settingsHashtable[administratorKey] = identificationForm.administratorPassword;
                settingsHashtable[secureEnableKey] = true.ToString();
                isEnable = true;

                // An empty operator password leaves isUseOperatorAuth unchanged here; Get
                // recomputes it from the stored key on its next call.
                if (identificationForm.operatorPassword.Length > 0)
                {
                    isUseOperatorAuth = true;
                }

                Save();
                return true;
            }
            return false;
        }

        public static void Save()
        {
            ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(settingsHashtable);
        }

        /// <summary>
        /// Order matters: the table is rebuilt before reading so every key exists, and the hook
        /// runs before the flags are derived so they reflect its changes.
        /// </summary>
        private static void Get()
        {
            CreateHashtable();
            ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref settingsHashtable);
            OnModifySettingsOnNewRules();
            if (GetKey(secureEnableKey).Length > 0)
            {
                // Only a non-empty stored value updates isEnable; otherwise the in-memory value is
                // kept.
                isEnable = bool.Parse(GetKey(secureEnableKey));
            }

            isUseOperatorAuth = GetKey(operatorKey).Length > 0;
        }

        internal static string GetKey(string keyWord)
        {
            // A missing key and a null value both give an empty string.
            return settingsHashtable[keyWord]?.ToString() ?? "";
        }

        public static void Restore()
        {
            // Keeps the current flag, blanks both passwords and writes the whole table; the rights
            // are left as they are.
            settingsHashtable[secureEnableKey] = isEnable.ToString();
            settingsHashtable[operatorKey] = "";
            settingsHashtable[administratorKey] = "";
            Save();
        }

        public static void StopShellMode()
        {
            // The flag is cleared before the logoff request is made.
            IsShellMode = false;
            ProcessTools.LogOffWindows();
        }
    }
}
