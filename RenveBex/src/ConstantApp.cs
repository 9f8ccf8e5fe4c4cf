using Peldatro.ApplicationEnviroment;
using System;
using System.IO;
using VideoSource;

namespace RenveBex
{

	public static class ConstantApp
	{
		//Наименование файла базы настроек приложения
		private const string SettingsDbFile = @"\DB\SETTINGS.FDB";
		//Наименование файла базы для системных логов
		private const string SysLogDbFile = @"\DB\SYSLOG.FDB";

		public static readonly string PrefixDBUserGrid = "UG";

		/// <summary>
		/// Максимально допустимый индекс одного из каналов
		/// </summary>
		internal const int MaxChanelNum = 36;
		public const int MaxGridSize = 100;
		public static CamType defaultCamType = CamType.Unknown;


		/// <summary>
		/// Путь до файлы базы настроек
		/// </summary>
		public static readonly string SettingsDB = ApplicationEnviroment.SettingsPath + SettingsDbFile;

		/// <summary>
		/// Путь до файлы базы для системных логов
		/// </summary>
		public static readonly string SysLogDB = ApplicationEnviroment.SettingsPath + SysLogDbFile;


		/// <summary>
		/// Static field initializers run in text order, so this getter runs once, when the type is
		/// first initialized.
		/// </summary>
		public static readonly string AppEnvSettingsDb = ApplicationEnviroment.SettingsPath + AppEnvSettingsDbFile;

		private static string AppEnvSettingsDbFile {
			get {
				string dbFileName = ApplicationEnviroment.GetDefaultDBFileName();
				// Upper-cased to match the other file names: a default name of "main" gives
				// "\DB\MAIN.FDB".
				return string.Format("\\DB\\{0}.FDB", dbFileName).ToUpper();
			}
		}

		/// <summary>
		/// Field initializers run before this body, so SettingsDB is already set when the folder is
		/// created.
		/// </summary>
		static ConstantApp()
		{
			CreateNewRootPathForSettingsFiles();
		}

		private static void CreateNewRootPathForSettingsFiles()
		{
			string path = Path.GetDirectoryName(ConstantApp.SettingsDB);
			if (!Directory.Exists(path)) {
				try {
					Directory.CreateDirectory(path);
				} catch (Exception ex) {
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
				}
			}
		}
	}
}
