using System;
using System.Collections.Generic;
using System.Data;

namespace Peldatro.Intercom.Settings
{
    public class CustomSettingsCollection
    {
        #region Fields and properties

		/// <summary>
		/// Keyed by the application name, while DbName is the column. The SQL builders and
		/// GetValues all enumerate this dictionary, so column lists and value arrays line up only
		/// if it does not change between calls.
		/// </summary>
		private Dictionary<string, CustomSetting> _settings;

		public int Count 
		{
			get {return _settings.Count;}
		}
        #endregion 

		#region Constructors

		/// <summary>
		/// Инициализирует пустой объект.
		/// </summary>
		public CustomSettingsCollection() 
		{
			_settings = new Dictionary<string, CustomSetting>();
		}
              
		/// <summary>
		/// Создает копию заданного объекта класса.
		/// </summary>
		/// <param name="other"></param>
		/// <exception cref="System.Exception"></exception>
		public CustomSettingsCollection(CustomSettingsCollection other)
		{
			try 
			{
				_settings = new Dictionary<string, CustomSetting>();
				// Each CustomSetting is copied, but the value object inside it is shared by
				// reference.
				foreach (var pair in other._settings)
				{
					_settings.Add(pair.Key, new CustomSetting(pair.Value));
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ErrorMessages.CustomSettingsCollectionCreateError, ex);
			}
		}
		#endregion

        /// <summary>
        /// Добавляет элемент в коллекцию
        /// </summary>
        /// <param name="appName">Название свойства класса CustomSetting</param>
        /// <param name="dbName">Имя столбца таблицы</param>
        /// <param name="dbDefinition">Описание типа поля таблицы</param>
		public void Add(string appName, string dbName, string dbDefinition)
		{
		    // A duplicate appName throws ArgumentException from Dictionary.Add.
		    _settings.Add(appName, new CustomSetting() {DbName = dbName, DbDefinition = dbDefinition});
		}

		/// <summary>
		/// Проверяет наличие ключа в коллекции.
		/// </summary>
		/// <param name="key">Значение для поиска.</param>
		public bool ContainsKey(string key)
		{
			return _settings.ContainsKey(key);
		}

		public CustomSetting this[string key] 
		{
			// A missing key returns null instead of throwing. The setter adds a new key or
			// replaces an existing one.
			get { return _settings.ContainsKey(key) ? _settings[key] : null; }
		    set
		    {
		        _settings[key] = value;
		    }
		}

		// object.Equals override
		public override bool Equals (object obj)
		{
			try 
			{
                if (obj == null)
                    return false;
				// An argument of another type throws, and the error is wrapped, instead of
				// returning false.
				if (!(obj is CustomSettingsCollection))
					throw new ArgumentException("SettingsCollection.Equals", "obj");

				CustomSettingsCollection other = (CustomSettingsCollection)obj;
				if (_settings.Count != other._settings.Count)
					return false;

				foreach (var pair in _settings)
				{
					if (!other.ContainsKey(pair.Key))
						return false;
					// Each pair compares DbName, DbDefinition and the value.
					if (!other[pair.Key].Equals(pair.Value))
						return false;
				}

				foreach (var pair in other._settings)
				{
					if (!ContainsKey(pair.Key))
						return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				throw new Exception (ErrorMessages.CustomSettingsCollectionEqualsError, ex);
			}
		}

		/// <summary>
		/// Устанавливает значения полей коллекции из соответствующих полей базы данных
		/// </summary>
		/// <param name="row"></param>
		public void SetValues(DataRow row)
		{
			foreach (CustomSetting setting in _settings.Values)
			{
				// The row needs a column for every DbName, otherwise the indexer throws.
				setting.SetValue(row[setting.DbName]);
			}
		}

		/// <summary>
		/// Генерирует описание структуры таблицы для добавления новой таблицы
		/// </summary>
		/// <returns></returns>
		public string GetTableStructure()
		{
			try
			{
				string result = "";
				foreach (var pair in _settings)
				{
					// Example: Id "id integer primary key" and Name "name text" give "id integer
					// primary key, name text".
					result += pair.Value.DbName + " " + pair.Value.DbDefinition + ", ";
				}
				return result.TrimEnd(new char[]{' ', ','});
			}
			catch (Exception ex)
			{
				throw new Exception (String.Format(ErrorMessages.GetTableStructureException, GetType().Name), ex);
			}
		}

		/// <summary>
		/// Заполняет строку данными из коллекции
		/// </summary>
		/// <param name="row"></param>
		public void FillDataRow (DataRow row)
		{
			try
			{
				foreach (CustomSetting setting in _settings.Values)
				{
					object newVal;
					setting.GetValue(out newVal);
					row[setting.DbName] = newVal;
				}
			}
			catch (Exception ex) 
			{
				throw new Exception (ErrorMessages.CustomSettingsFillDataRowError, ex);
			}
		}

		#region SQLite SQL strings

		/// <summary>
		/// Метод используется для генерации подстроки SQL-запроса на добавление записи.
		/// Для наглядности приведен пример строки с заполненными параметрами.
		/// </summary>
		/// <param name="excludeId">Нужно ли создавать подстроку, включая параметр autoincement поля Id</param>
		/// <returns>id, column1, column2 values (?, ?, ?)</returns>
		public string GetInsertString(bool excludeId)
		{
			try 
			{
				string result = " (";
				foreach (var pair in _settings)
				{
					// Id is matched by its application key "Id", not by DbName.
					if (!(excludeId && pair.Key == "Id"))
						result += pair.Value.DbName + ", ";
				}
				result = result.TrimEnd(new char[]{' ', ','}) + ") values(";

				int i = 0;
				// One "?" is added after the loop, so the loop adds Count - 1, or one fewer when
				// Id is excluded. For example, three settings with excludeId true give two
				// placeholders for two columns. This needs a key "Id" to exist when excludeId is
				// true.
				while (i < _settings.Count - (excludeId ? 2 : 1))
				{
					result += "?, ";
					++i;
				}
				return result + "?)";
			}
			catch (Exception ex)
			{
				throw new Exception (ErrorMessages.CustomSettingsCollectionGetInsertStringError, ex);
			}
		}

		/// <summary>
		/// Создает массив значений полей нужной длины для передачи в метод ExecuteNonQuery
		/// объекта SQLiteCommand
		/// </summary>
		/// <param name="excludeId"></param>
		/// <returns></returns>
		public object[] GetValues(bool excludeId)
		{
			try
			{
				int i = 0;
				// This is the array length. With excludeId true it assumes exactly one "Id" key.
				// Without one, the loop overruns the array and the error is wrapped.
				int toSkip = excludeId ? _settings.Count - 1 : _settings.Count;
				object[] result = new object[toSkip];
				foreach (var pair in _settings)
				{
					if (!(excludeId && pair.Key == "Id"))
					{
						object value;
						// A null or DBNull value is passed as DBNull.Value for the command
						// parameter.
						if (pair.Value.GetValue(out value))
							result[i++] = value;
						else
							result[i++] = DBNull.Value;
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				throw new Exception (ErrorMessages.CustomSettingsCollectionGetValuesError, ex);
			}
		}

		/// <summary>
		/// Метод используется для генерации подстроки SQL-запроса на обновление записи.
		/// Для наглядности приведен пример строки с заполненными параметрами.
		/// </summary>
		/// <param name="excludeId">Нужно ли создавать подстроку, включая параметр autoincement поля Id</param>
		/// <returns>column1 = ?, column2 = ?</returns>
		public string GetUpdateString(bool excludeId)
		{
			try 
			{
				string result = " set ";
				foreach (var pair in _settings)
				{
					if (!(excludeId && pair.Key == "Id"))
						result += pair.Value.DbName + " = ?, ";
				}

				// Example result: " set name = ?, code = ?".
				return result.TrimEnd(new char[]{' ', ','});
			}
			catch (Exception ex)
			{
				throw new Exception (ErrorMessages.CustomSettingsCollectionGetUpdateStringError, ex);
			}
		}
		#endregion
    }
}
