/*
 * Turns a WPF Key or WinForms Keys value into the unshifted character its key produces. On Windows
 * NT it uses the Win32 MapVirtualKey and ToAscii calls; on other platforms it reads a fixed table.
 * The WPF overload first tries to make an English input language current, and any Cyrillic letters
 * that ToAscii still returns are mapped to the US character on the same key. It also reads an enum
 * member's GroupAttribute to get a group name, falling back to the member name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.HotKeysManagement
{
    public static class HotKeyTools
    {
        /// <summary>
        /// Matched as a prefix of culture names, so "en-US" and "en-GB" both count as English.
        /// </summary>
        const string eng = "en";

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, MapType mapType);
        [DllImport("user32.dll")]
        static extern int ToAscii(uint uVirtualKey, uint uScanCode, byte[] lpKeyState, out char ipChar, uint wFlags);

        // Цифры, буквы, цифровой и OEM-блок: код клавиши и её символ на той же позиции.
        const string usVirtualKeys = " 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ\x60\x61\x62\x63\x64\x65\x66\x67\x68\x69\x6A\x6B\x6C\x6D\x6E\x6F\xBA\xBB\xBC\xBD\xBE\xBF\xC0\xDB\xDC\xDD\xDE\xE2";
        /// <summary>
        /// Must keep the same length and order as usVirtualKeys, because a key's character is read
        /// at the index where its code is found.
        /// </summary>
        const string usKeyChars = " 0123456789abcdefghijklmnopqrstuvwxyz0123456789*+,-./;=,-./`[\\]'\\";

        /// <summary>
        /// Gets the character for a virtual-key code with no modifier state. On Windows the result
        /// depends on the keyboard layout active for the calling thread.
        /// </summary>
        static char GetCharFromVirtualKey(uint virtualKey)
        {
            char ch = ' ';

            // Any platform other than Win32NT uses the table instead of user32, and a code missing
            // from the table gives a space.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // Без user32 (Mono): символ клавиши английской раскладки без Shift, как его дал бы ToAscii.
                int index = usVirtualKeys.IndexOf((char)virtualKey);
                return index >= 0 ? usKeyChars[index] : ch;
            }

            uint scanCode = MapVirtualKey(virtualKey, MapType.MAPVK_VK_TO_VSC);
            // All 256 entries are zero, so Shift, Caps Lock and every other key count as up, and
            // ToAscii reports the unshifted character.
            byte[] keyboardState = new byte[256];

            ToAscii(virtualKey, scanCode, keyboardState, out ch, 0);

            // With a Russian layout active, ToAscii returns Cyrillic letters for these keys. Each
            // letter is replaced by the character the same key carries in the US layout, e.g. the
            // key that gives 'ж' yields ';'.
            switch (ch)
            {
                case 'ё':
                    ch = '`';
                    break;

                case 'ж':
                    ch = ';';
                    break;

                case 'э':
                    ch = '\'';
                    break;

                case 'х':
                    ch = '[';
                    break;

                case 'ъ':
                    ch = ']';
                    break;

                case 'б':
                    ch = ',';
                    break;

                case 'ю':
                    ch = '.';
                    break;

                default:
                    break;
            }

            return ch;
        }

        public static char GetCharFromKey(System.Windows.Input.Key key)
        {
            // The '/' key returns its character directly, skipping both the language switch and
            // the ToAscii lookup.
            if (key == System.Windows.Input.Key.Oem2)
                return '/';

            CheckLanguageInput();

            // KeyInterop turns the WPF key into the Win32 virtual-key code that ToAscii expects.
            return GetCharFromVirtualKey((uint)System.Windows.Input.KeyInterop.VirtualKeyFromKey(key));
        }

        public static char GetCharFromKey(System.Windows.Forms.Keys key)
        {
            // As in the WPF overload, '/' is returned without a lookup; this overload never
            // changes the input language.
            if (key == System.Windows.Forms.Keys.OemQuestion)
                return '/';

            return GetCharFromVirtualKey((uint)key);
        }

        /// <summary>
        /// Makes the first available English input language current unless the current one is
        /// already English. If no English language is installed, the language is left as it is.
        /// </summary>
        static void CheckLanguageInput()
        {
            try
            {
                if (System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name.StartsWith(eng))
                    return;

                var englishLanguage = System.Windows.Input.InputLanguageManager.Current.AvailableInputLanguages.Cast<CultureInfo>()
                                      .FirstOrDefault(c => c.Name.StartsWith(eng));

                if (englishLanguage != null)
                {
                    System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage = englishLanguage;
                }
            }
            catch (Exception ex)
            {
                // Failures are published wrapped in CheckInputLanguageException and not rethrown,
                // so the character lookup still goes on.
                ExceptionManager.Publish(new CheckInputLanguageException(ex));
            }
        }

        /// <summary>
        /// Returns the Name of the GroupAttribute on the enum member, or the member name when there
        /// is no attribute or its Name is null.
        /// </summary>
        public static string GetGroupFromAttribute(Enum en)
        {
            string memberName = en.ToString();
            try
            {
                Type type = typeof(GroupAttribute);
                // For a value with no named member, e.g. an undefined 5 whose ToString is "5",
                // GetMember returns an empty array and indexing it throws, so the catch returns
                // "5".
                MemberInfo memInfo = en.GetType().GetMember(memberName)[0];
                GroupAttribute attribute = memInfo.GetCustomAttribute(type, false) as GroupAttribute;
                if (attribute != null && attribute.Name != null)
                    return attribute.Name;
                return memberName;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                return memberName;
            }
        }
    }

    /// <summary>
    /// Name is fixed by the constructor and may be null, which GetGroupFromAttribute treats as no
    /// group.
    /// </summary>
    public class GroupAttribute : Attribute
    {
        public string Name { get; private set; }

        public GroupAttribute(string name)
        {
            Name = name;
        }
    }
}
