/*
 * Holds one setting value together with the database column name and column definition it maps to.
 * The value is kept as an object and read back through typed GetValue overloads that parse its
 * text form; they return false and leave a sentinel when the value is null, DBNull or unparsable.
 * Equality compares name, definition and value, treats null and DBNull alike, and converts this
 * value to the other value's type before comparing.
 */
using System;

namespace Peldatro.Intercom.Settings
{
    /// <summary>
    /// Представляет пару "ключ-значение", описывающее одну настройку.
    /// </summary>
    public class CustomSetting
    {
		public string DbName { get; set; }
		public string DbDefinition { get; set; }
		/// <summary>
		/// A private property rather than a field; only SetValue and the copy constructor change
		/// it.
		/// </summary>
		private object _value { get; set; }

		public CustomSetting()
		{}

		public CustomSetting (CustomSetting other)
		{
			DbName = other.DbName;
			DbDefinition = other.DbDefinition;
			// The value reference is shared between the two instances, not cloned.
			_value = other._value;
		}

		public override bool Equals (object obj)
		{
			try 
			{
				// A null or different-type argument throws, wrapped as CustomSettingEqualsError,
				// instead of returning false.
				if (!(obj is CustomSetting))
					throw new ArgumentException("Setting.Equals", "obj");

				CustomSetting other = obj as CustomSetting;
			    // For example, a stored string "5" against a long 5 converts to 5L and matches; a
			    // value that cannot be converted makes ChangeType throw.
			    return DbName == other.DbName
			           && DbDefinition == other.DbDefinition
			           && ((_value is DBNull || _value == null)
			               ? other._value is DBNull || other._value == null
			               : !(other._value is DBNull) && other._value != null 
                            && Convert.ChangeType(_value, other._value.GetType()).Equals(other._value));
			}
			catch (Exception ex)
			{
				throw new Exception (ErrorMessages.CustomSettingEqualsError, ex);
			}
		}

		public void SetValue(object val)
		{
			_value = val;
		}

		public bool GetValue(out long val)
		{
			val = long.MinValue;
			if (_value is DBNull || _value == null) 
				return false;
			return long.TryParse(_value.ToString(), out val);
		}

        public bool GetValue(out int val)
        {
            val = Int32.MinValue;
            if (_value is DBNull || _value == null)
                return false;    
            return Int32.TryParse(_value.ToString(), out val);
        }

        public bool GetValue(out ushort val)
        {
            val = 0;
            if (_value is DBNull || _value == null)
                return false;
            return UInt16.TryParse(_value.ToString(), out val);
        }

        public bool GetValue(out Decimal val)
        {
            val = Decimal.MinValue;
            if (_value is DBNull || _value == null)
                return false;
            return Decimal.TryParse(_value.ToString(), out val);
        }

        public bool GetValue(out char val)
        {
            val = Char.MinValue;
            if (_value is DBNull || _value == null)
                return false;
            return Char.TryParse(_value.ToString(), out val);
        }

        public bool GetValue(out bool val)
        {
            if (_value is DBNull || _value == null)
                return val = false;  
            return Boolean.TryParse(_value.ToString(), out val);
        }

        public bool GetValue(out string val)
        {
            val = "";
            if (_value is DBNull || _value == null)
                return false;
			// A cast, not ToString, so a non-string value throws InvalidCastException.
			val = (string) _value;
            return true;
        }

		public bool GetValue(out object val)
		{
			val = DBNull.Value;
			if (_value is DBNull || _value == null)
				return false;
			val = _value;
			return true;
		}

        public override string ToString()
        {
            return "_value = " + _value;
        }
    }
}
