/*
 * Holds the player's application settings: a hashtable of named values seeded with defaults in the
 * constructor, plus a record storage settings object. Read loads both parts. It also fills in a
 * registration type and storage folders when none are stored. Write saves both parts back. Clone
 * makes a copy with its own hashtable. The overloaded ==, !=, Equals and GetHashCode compare
 * instances by their setting values.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Peldatro.RecordStorage;
using VideoSource;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс настроек приложения.
	/// </summary>
	class ApplicationSettings : ICloneable
	{
		/// <summary>
		/// Типы отображения Device Name, GUID
		/// </summary>
		public const DeviceNameDisplayFormat defTypeCameraListVeiw			= DeviceNameDisplayFormat.DeviceNameOnly;
		/// <summary>
		/// Holds each simple setting by key. The constructor seeds every key with its default, and
		/// Read passes the table by ref to ReadAppSettings, which may fill it or replace it.
		/// </summary>
		private Hashtable _storedSettings											= new System.Collections.Hashtable();
		/// <summary>
		/// Настройки хранилища.
		/// </summary>
		private RecordStorageSettings _recordStorageSettings;

		/// <summary>
		/// Путь к папке сохранения кадров.
		/// </summary>
		public string CaptureFrameFolder
		{
			set
			{
                _storedSettings["captureFrameFolder"] = value;
			}
			get
			{
				return (string)_storedSettings["captureFrameFolder"];
			}
		}

		/// <summary>
		/// Номер монитора вывода.
		/// </summary>
		public int MonitorNumber
		{
			set
			{
				_storedSettings["monitorNumber"] = value;
			}
			get
			{
				// Convert accepts the stored value whether it is a boxed int or a string such as
				// "2".
				return Convert.ToInt32(_storedSettings["monitorNumber"]);
			}
		}

		/// <summary>
		/// Режим печати на принтер.
		/// </summary>
		public bool PrinterSelect
		{
			set
			{
                _storedSettings["printerSelect"] = value;
			}
			get
			{
				return Convert.ToBoolean(_storedSettings["printerSelect"]);
			}
		}

		/// <summary>
		/// Состояние отображения текста для плеера (вкл, вЫкл).
		/// </summary>
		public bool OsdOn
		{
			set
			{
                _storedSettings["osdOn"] = value;
			}
			get
			{
				return Convert.ToBoolean(_storedSettings["osdOn"]);
			}
		}

		/// <summary>
		/// Настройки хранилища.
		/// </summary>
		public RecordStorageSettings RecordStorageSettings
		{
			get
			{
				return _recordStorageSettings;
			}
		}

		/// <summary>
		/// Отображается тип имени (GUID/Name)
		/// </summary>
		public DeviceNameDisplayFormat TypeCameraListVeiw
		{
			get
			{
				// The stored value is turned into text and parsed back. This lets the getter work
				// both for the enum placed by the constructor or setter and for a plain string
				// value.
				return ToolsClass.GetDeviceNameDisplayFormatByStr(_storedSettings["MGPlayerTypeCameraListVeiw"].ToString());
            }
			set
			{
                _storedSettings["MGPlayerTypeCameraListVeiw"] = value;
			}
		}
		public ApplicationSettings()
		{			
			//  Пути и папки.
			_storedSettings.Add("captureFrameFolder", "");
			
			//  Видео-тракт.
			_storedSettings.Add("printerSelect",						false);
			_storedSettings.Add("osdOn",								false);   
			_storedSettings.Add("monitorNumber",						 0);
            _storedSettings.Add("MGPlayerTypeCameraListVeiw",           defTypeCameraListVeiw);
		}

		public void Read()
		{
			// A fresh object is created on each Read, and this field is assigned nowhere else
			// except Clone. Until Read runs it is null, so Write, Clone and GetHashCode need Read
			// to have run first.
			_recordStorageSettings = new RecordStorageSettings();

			ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref _storedSettings);
           
			// A stored registration type of None is treated as LowRegister.
			if (_recordStorageSettings.FileRegistrationType == FileRegistrationType.None)
			{
				_recordStorageSettings.FileRegistrationType = FileRegistrationType.LowRegister;
			}
			// For LowRegister with no directory rows, folders come from the keys "txtBoxPath",
			// "txtBoxPath1", "txtBoxPath2" and so on. Reading stops at the first key that returns
			// null, and blank or whitespace-only paths are skipped.
			if (_recordStorageSettings.FileRegistrationType == FileRegistrationType.LowRegister && _recordStorageSettings.DirectoriesSettings.Rows.Count == 0)
			{
                object storedPath = ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings("txtBoxPath");
                for (int i = 0; storedPath != null; storedPath = ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings("txtBoxPath" + (++i)))
                {
                    string path = (string)storedPath;
                    if (path.Trim().Length > 0)
                    {
                        _recordStorageSettings.DirectoriesSettings.Rows.Add(new object[] { path });
                    }
                }
			}
		}

		public void Write()
		{
            ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(_storedSettings);
			_recordStorageSettings.WriteSettings();
		}

		#region ICloneable Members

		public object Clone()
		{
			// The constructor first puts in the defaults. The table is then replaced by a shallow
			// Hashtable copy, so adding or replacing a key on either instance does not touch the
			// other.
			ApplicationSettings settings 			= new ApplicationSettings();
			settings._storedSettings				= (Hashtable)_storedSettings.Clone();
			settings._recordStorageSettings			= (RecordStorageSettings)_recordStorageSettings.Clone();
			return settings;
		}

		#endregion
		#region Перегрузка операторов

		public static bool operator == (ApplicationSettings left, ApplicationSettings right)
		{
			// object.Equals is used instead of == so this operator does not call itself. Two nulls
			// give true, and one null gives false.
			if (object.Equals(left, null) || object.Equals(right, null))
				return object.Equals(left, right);

			return left.CaptureFrameFolder		== right.CaptureFrameFolder 		&&
				   left.MonitorNumber			== right.MonitorNumber				&&
				   left.PrinterSelect			== right.PrinterSelect				&&
				   left.OsdOn					== right.OsdOn						&&				  
				   left._recordStorageSettings	== right._recordStorageSettings		&&
                   left.TypeCameraListVeiw      == right.TypeCameraListVeiw;
		}

		public static bool operator != (ApplicationSettings left, ApplicationSettings right)
		{
			if (object.Equals(left, null) || object.Equals(right, null))
				return (object.Equals(left, right) == false);
			
			// Each term is the negation of the matching term in ==, so the two operators must be
			// changed together.
			return left.CaptureFrameFolder		!= right.CaptureFrameFolder 		||
				   left.MonitorNumber			!= right.MonitorNumber				||
				   left.PrinterSelect			!= right.PrinterSelect				||
				   left.OsdOn					!= right.OsdOn						||
				   left._recordStorageSettings  != right._recordStorageSettings		||
				   left.TypeCameraListVeiw		!= right.TypeCameraListVeiw;
		}

		public override int GetHashCode()
		{
			// Built only from the values that == compares, so equal instances hash alike.
			return this.CaptureFrameFolder.GetHashCode()^
                   this.MonitorNumber.GetHashCode()		^
				   this.PrinterSelect.GetHashCode()		^
				   this.OsdOn.GetHashCode()				^
				   this._recordStorageSettings.GetHashCode()	^
				   this.TypeCameraListVeiw.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Any other object, including null, falls to base.Equals, which compares references
			// and so gives false.
			if (obj is ApplicationSettings)
				return this == (ApplicationSettings)obj;
			
			return base.Equals(obj);
		}

		#endregion
	} // class ApplicationSettings
}
