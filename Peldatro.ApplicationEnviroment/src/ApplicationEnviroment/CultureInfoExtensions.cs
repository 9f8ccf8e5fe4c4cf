using System.Globalization;

namespace Peldatro.ApplicationEnviroment
{
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// The culture's own name of itself with a capital first letter, e.g. "Русский (Россия)".
        /// </summary>
        public static string NativeNameToTitleCase(this CultureInfo culture)
        {
            string name = culture.NativeName;
            return name.Length == 0 ? name : culture.TextInfo.ToUpper(name[0]) + name.Substring(1);
        }
    }
}
