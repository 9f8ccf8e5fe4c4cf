/*
 * Checks user-entered passwords and cleans up user-entered names for three naming groups. The
 * password methods test length, allow only letters, digits and '.', and the intercom check also
 * scores complexity. For names, a per-character test and a whole-string filter share the same two
 * regexes and the same blocked-character string, so both stay consistent for each group.
 */
namespace Peldatro
{
    using Peldatro.Unsorted;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class UserInputValidator
    {
        /// <summary>
        /// Blocked characters for group names. ValidateNameChar reports them and ValidateNameString
        /// removes them.
        /// </summary>
        private static readonly string charactersUsedForSqlOperators = "*|\\/'\"()[]{}+=<>,.~!^;";

        /// <summary>
        /// Each pattern matches exactly one character, so Matches yields one match per allowed
        /// character.
        /// </summary>
        private static readonly Regex deviceNameAllowedSymbols = new Regex("[A-Za-z0-9()_ -]");
        private static readonly Regex intercomNameAllowedSymbols = new Regex(@"[\.\p{L}\p{N}()_ -]");

        public static bool ValidatePasswordForDevice(string pass)
        {
            // Length must be 4 to 15 inclusive.
            if (pass.Length < 4 || pass.Length > 15)
                return false;

            var regex = new Regex("[^A-Za-z0-9.]");
            if (regex.IsMatch(pass))
                return false;

            return true;
        }

        public static bool ValidatePasswordForIntercom(string pass, string login)
        {
            var complexityCounter = 0;

            // Contains also covers equality. An empty login makes every password fail, since every
            // string contains "".
            if (pass == login || pass.Contains(login))
                return false;

            if (pass.Length < 8 || pass.Length > 15)
                return false;

            var regex = new Regex("[^A-Za-z0-9.]");
            if (regex.IsMatch(pass))
                return false;

            // Needs at least three of four kinds: "Abcdefg1" scores 3 and passes, while "abcdefgh"
            // scores 1 and fails.
            complexityCounter += new Regex("[A-Z]").IsMatch(pass) ? 1 : 0;
            complexityCounter += new Regex("[a-z]").IsMatch(pass) ? 1 : 0;
            complexityCounter += new Regex("[0-9]").IsMatch(pass) ? 1 : 0;
            complexityCounter += pass.Contains('.') ? 1 : 0;

            return complexityCounter >= 3;
        }

        /// <summary>
        /// Returns true when the character is rejected for the group.
        /// </summary>
        public static bool ValidateNameChar(char chr, ValidationGroup group)
        {
            switch (group)
            {
                case ValidationGroup.GroupName:
                    return charactersUsedForSqlOperators.Contains(chr);

                case ValidationGroup.DeviceName:
                    return !(char.IsControl(chr) || deviceNameAllowedSymbols.IsMatch(chr.ToString()));

                case ValidationGroup.IntercomName:
                    return !(char.IsControl(chr) || intercomNameAllowedSymbols.IsMatch(chr.ToString()));

                default:
                    throw new EnumValueIsUnexpectedException<ValidationGroup>(group);
            }
        }

        public static string ValidateNameString(string text, ValidationGroup group)
        {
            switch (group)
            {
                case ValidationGroup.DeviceName:
                    // Keeps allowed characters in their order, so "Cam#1!" becomes "Cam1".
                    return string.Join("", deviceNameAllowedSymbols.Matches(text).Cast<Match>().Select(s => s.Value).ToArray());

                case ValidationGroup.IntercomName:
                    return string.Join("", intercomNameAllowedSymbols.Matches(text).Cast<Match>().Select(s => s.Value).ToArray());

                // Group names use a block list instead of an allow list, so "a.b(c)" becomes
                // "abc".
                case ValidationGroup.GroupName:
                    var allowed = new StringBuilder();
                    foreach (var ch in text)
                    {
                        if (!charactersUsedForSqlOperators.Contains(ch))
                        {
                            allowed.Append(ch);
                        }
                    }

                    return allowed.ToString();

                // An enum value not handled above throws instead of passing text through
                // unfiltered.
                default:
                    throw new EnumValueIsUnexpectedException<ValidationGroup>(group);
            }
        }
    }
}
