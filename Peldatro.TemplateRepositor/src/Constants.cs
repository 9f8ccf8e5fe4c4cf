/*
 * Holds the Name element name, the type attribute values that tie a Parameters element to a
 * SettingsItemTypes member when templates are written and read, and the list separator.
 */
namespace Peldatro.TemplateRepositor
{
    class Constants
    {
        public const string SAVE_ELEMENT_NAME = "Name";
        public const string SAVE_ELEMENT_TYPE_ENUM = "enum";
        public const string SAVE_ELEMENT_TYPE_INT = "int";
        public const string SAVE_ELEMENT_TYPE_STRING = "string";
        public const string SAVE_ELEMENT_TYPE_CHECK = "checkbox";
        public const string SAVE_ELEMENT_TYPE_MULCHECK = "mulCheck";
        public const string SAVE_ELEMENT_TYPE_MULINT = "mulInt";
        public const string SAVE_ELEMENT_TYPE_MULSTRINGS = "mulString";
        public const string SAVE_ELEMENT_TYPE_MULENUM = "mulEnum";
        public const string SAVE_ELEMENT_TYPE_SCHEDULE = "schedule";
        public const string SAVE_ELEMENT_TYPE_MULSCHEDULE = "mulSchedule";

        /// <summary>
        /// Separates the elements of a multi-value parameter inside one Value text. A trailing
        /// separator leaves an empty piece, and convertNode skips it when counting.
        /// </summary>
        public const char MULTISTRING_DELIMITER = '|';
	}
}
