/*
 * Defines the common settings contract and the static code that copies settings from an older,
 * separate database file into the current settings database. Migrate reads the application values
 * of an IntercomSettings table into a Hashtable. It writes the window, sound and language values
 * through AppSettings and keeps the remaining flags on a template IntercomSettings. Each unique
 * camera row of a Cameras table then becomes its own IntercomSettings, copied from that template
 * and written. IsMigrationNeeded reports whether the source file exists and a target table is
 * still absent from the settings database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Data;
using System.Drawing;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using DBManager;
using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.Components;
using XCtrls_i;
using System.Windows.Forms;
using System.Globalization;

namespace Peldatro.Intercom.Settings
{
	public abstract class BaseSettings
	{
		public string TableName { get; protected set; }

		public abstract void Write();
		public abstract void Read();
		public abstract bool IsWriteNeeded { get; }

		#region Methods

		/// <summary>
		/// Returns false when the source file is absent, when either database cannot be opened or
		/// when any step throws; exceptions are published rather than rethrown. In the finally
		/// block the source file is deleted only when deleteSource is set and result is still true.
		/// </summary>
		public static bool Migrate(string sourceDb, bool deleteSource = false)
		{
			bool result = true;

			if (!File.Exists(sourceDb))
				return false;

			DBManager.DBManager configDB = null;
			DBManager.DBManager settingsManager = null;

			try
			{
				configDB = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager(sourceDb);
				settingsManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");

				if (configDB == null || settingsManager == null)
					return false;

				// Template for every migrated camera. The general flags are set on it below and
				// each camera copies it, so with no IntercomSettings table each camera starts from
				// what this constructor sets.
				IntercomSettings settings = new IntercomSettings(-1);

				if (configDB.ExistsTable("IntercomSettings"))
				{
					#region Read settings

					// The keys name the values to fetch, and ReadAppSettings fills them by
					// reference. A value left null is read below through Convert, which gives 0,
					// false or an empty string.
					Hashtable hashApp = new Hashtable();
					hashApp.Add("languageName", null);
					hashApp.Add("win_width", null);
					hashApp.Add("win_height", null);
					hashApp.Add("incoming_sound_on", null);
					hashApp.Add("always_streeeming", null);
					hashApp.Add("always_decoding", null);
					hashApp.Add("top_most", null);
					hashApp.Add("incoming_open_win", null);
					hashApp.Add("inc_task_msg", null);
					hashApp.Add("show_Missed_calls", null);
					hashApp.Add("hide_on_inactivity", null);
					hashApp.Add("inactivity_time", null);
					hashApp.Add("incoming_call", null);
					hashApp.Add("ring_filename", null);
					hashApp.Add("playringtime", null);
					hashApp.Add("door_sound_on", null);
					hashApp.Add("door_filename", null);
					hashApp.Add("playdoortime", null);

					ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref hashApp, sourceDb, "IntercomSettings");

					#endregion

					#region Write settings

					AppSettings appSettings = new AppSettings();

					int width = Convert.ToInt32(hashApp["win_width"]);
					int height = Convert.ToInt32(hashApp["win_height"]);

					appSettings.IntercomFormSize = new Size(width, height);
					appSettings.PlayCallSound = Convert.ToBoolean(hashApp["incoming_call"]);
					appSettings.PlayOpenSound = Convert.ToBoolean(hashApp["door_sound_on"]);

					string file = Convert.ToString(hashApp["ring_filename"]);
					if (!string.IsNullOrEmpty(file))
						appSettings.CallSoundFile = file;

					file = Convert.ToString(hashApp["door_filename"]);
					if (!string.IsNullOrEmpty(file))
						appSettings.OpenSoundFile = file;

					// Stored durations are multiplied by 1000, e.g. 5 becomes 5000. A 0 or missing
					// value keeps the AppSettings default.
					int duration = Convert.ToInt32(hashApp["playringtime"]);
					if (duration != 0) appSettings.CallSoundDuration = duration * 1000;

					duration = Convert.ToInt32(hashApp["playdoortime"]);
					if (duration != 0) appSettings.OpenSoudDuration = duration * 1000;

					appSettings.ShowTopMost = Convert.ToBoolean(hashApp["top_most"]);

					// Unlike the other values, the language is read through the single-argument
					// ReadAppSettings overload rather than from hashApp; an empty value keeps the
					// AppSettings default.
					string language = Convert.ToString(ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings("languageName"));
					if (!string.IsNullOrEmpty(language))
						appSettings.LanguageName = new CultureInfo(language);

					appSettings.RunOnWindowsStartUp = AppSettings.GetAutorunValue();

					appSettings.Write();

					#endregion

					#region Update general IntercomSettings

					settings.IncomingSoundOn = Convert.ToBoolean(hashApp["incoming_sound_on"]);
					settings.KeepStreamingWhenHidden = Convert.ToBoolean(hashApp["always_streeeming"]);
					settings.KeepDecodingWhenHidden = Convert.ToBoolean(hashApp["always_decoding"]);
					settings.ShowWindowOnIncomingCall = Convert.ToBoolean(hashApp["incoming_open_win"]);
					settings.ShowCallNotification = Convert.ToBoolean(hashApp["inc_task_msg"]);
					settings.ShowMissedCallsNotification = Convert.ToBoolean(hashApp["show_Missed_calls"]);
					settings.HideOnInactivity = Convert.ToBoolean(hashApp["hide_on_inactivity"]);
					// The inactivity time goes the other way: it is divided by 1000 with integer
					// truncation, e.g. 30000 becomes 30 and 1500 becomes 1.
					settings.HideOnInactivityTime = Convert.ToInt32(hashApp["inactivity_time"]) / 1000;

					// Showing the window on an incoming call turns off the call notification, so
					// at most one of the two stays on. Without that window, hiding on inactivity
					// is turned off as well.
					if (settings.ShowWindowOnIncomingCall && settings.ShowCallNotification)
						settings.ShowCallNotification = false;

					if (!settings.ShowWindowOnIncomingCall)
						settings.HideOnInactivity = false;

					#endregion
				}

				#region Migrate cameras

				if (configDB.ExistsTable("Cameras"))
				{
					DataSet cams = (DataSet)configDB.QuerryExecuteSellect("select * from Cameras", new object[0]);

					List<string> ips = new List<string>();
					List<string> macs = new List<string>();

					foreach (DataRow row in cams.Tables[0].Rows)
					{
						string ip = Convert.ToString(row["Ip"]);
						string mac = (cams.Tables[0].Columns.Contains("MacAddress")) ? Convert.ToString(row["MacAddress"]) : "";

						// A row is skipped when its IP was already taken, its MAC is empty or its
						// MAC was already taken, so each IP and each MAC yields at most one
						// intercom. E.g. rows (A,m1), (A,m2), (B,m1) and (C,"") keep only (A,m1).
						// Without a MacAddress column every MAC is empty and no row is migrated.
						if (ips.Contains(ip) || mac == "" || macs.Contains(mac))
							continue;

						ips.Add(ip);
						macs.Add(mac);

						IntercomSettings iSettings = new IntercomSettings(settings);

						iSettings.IPorURL = ip;
						iSettings.MacAddress = mac;

						// Each optional column falls back to the IntercomSettings default when the
						// old table lacks it, so older layouts still migrate.
						iSettings.DataPort = (cams.Tables[0].Columns.Contains("DataPort"))
							? Convert.ToUInt16(row["DataPort"]) : IntercomSettings.DefaultDataPort;

						iSettings.WebPort = (cams.Tables[0].Columns.Contains("WebPort"))
							? Convert.ToUInt16(row["WebPort"]) : IntercomSettings.DefaultWebPort;

						iSettings.Login = (cams.Tables[0].Columns.Contains("Login"))
							? Convert.ToString(row["Login"]) : IntercomSettings.DefaultLogin;

						iSettings.Pass = (cams.Tables[0].Columns.Contains("Pass"))
							? Convert.ToString(row["Pass"]) : IntercomSettings.DefaultPass;

						// The name falls back to the IP both when the column is missing and when
						// its value is empty.
						iSettings.Name = (cams.Tables[0].Columns.Contains("Name"))
							? Convert.ToString(row["Name"]) : ip;
						
						if (string.IsNullOrEmpty(iSettings.Name))
							iSettings.Name = ip;

						iSettings.NoiseGateThreshold = (cams.Tables[0].Columns.Contains("NoiseGateThreshold"))
							? Convert.ToDecimal(row["NoiseGateThreshold"]) : IntercomSettings.DefaultNoiseGateThreshold;

						iSettings.Latency = (cams.Tables[0].Columns.Contains("Latency"))
							? Convert.ToInt32(row["Latency"]) : IntercomSettings.DefaultLatency;

						// LockNormalOpen is true when the stored character has code 0; AecOn below
						// is true only when the stored character equals '\x01'.
						iSettings.LockNormalOpen = (cams.Tables[0].Columns.Contains("LockNormalState"))
							? Convert.ToChar(row["LockNormalState"]) == 0 : IntercomSettings.DefaultLockNormalOpen;

						iSettings.AecOn = (cams.Tables[0].Columns.Contains("Aec"))
							? Convert.ToChar(row["Aec"]) == '\x01' : IntercomSettings.DefaultAecOn;

						iSettings.AecTail = (cams.Tables[0].Columns.Contains("AecTail"))
							? Convert.ToInt32(row["AecTail"]) : IntercomSettings.DefaultAecTail;

						iSettings.DisplayId = IntercomSettings.DefaultDisplayId;

						iSettings.Suspended = IntercomSettings.DefaultSuspended;

						// Record IntercomSettings data in DB
						iSettings.Write();
					}
				}

				#endregion
			}
			catch (Exception exc)
			{
				result = false;
				// The message carries the source path and, when it was opened, the target
				// database.
				ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.MigrateDBException, sourceDb, settingsManager == null ? null : (object)settingsManager.Database), exc));
			}
			finally
			{
				if (configDB != null)
					configDB.Dispose();

				if (settingsManager != null) 
					settingsManager.Dispose();
				
				if (result)
				{
					if (deleteSource)
						File.Delete(sourceDb);
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the parameter array for one row, in the order of fields. For a two-field
		/// name/value row whose name is inactivity_time, playringtime or playdoortime (any case),
		/// the value string is divided by 1000, e.g. "5000" becomes "5". This assumes both values
		/// are strings and that the value parses as an integer.
		/// </summary>
		private static object[] Migrate_GetRowValues(DataRow row, List<FieldDefinition> fields)
		{
			object[] result = new object[fields.Count];

			for (int i = 0; i < fields.Count; i++)
			{
				result[i] = row[fields[i].Name];
			}

			if (fields.Count == 2)
			{
				switch (((string)result[0]).ToLower())
				{
					case "inactivity_time":
					case "playringtime":
					case "playdoortime":
						result[1] = (int.Parse((string)result[1]) / 1000).ToString();
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the column list and placeholders of an INSERT, e.g. fields Name and Value give "
		/// (Name, Value) values(?, ?)". TrimEnd drops the ", " after the last name. The final "?)"
		/// is added outside the loop, so the placeholders match the field count when there is at
		/// least one field.
		/// </summary>
		private static string Migrate_GetInsertString(List<FieldDefinition> fields)
		{
			string result = " (";

			foreach (FieldDefinition def in fields)
			{
				result += def.Name + ", ";
			}
			result = result.TrimEnd(' ', ',') + ") values(";

			for (int i = 0; i < fields.Count - 1; i++)
			{
				result += "?, ";
			}

			result += "?)";
			return result;
		}

		/// <summary>
		/// True only when the source file exists, the settings database opens and at least one
		/// table in targetTables is missing there; the first missing table ends the search. Any
		/// exception is swallowed and the method returns the result as it stood.
		/// </summary>
		public static bool IsMigrationNeeded(string sourceDb, List<string> targetTables)
		{
			bool result = false;
			if (!File.Exists(sourceDb))
				return result;
			DBManager.DBManager dbManager = null;

			try
			{
				dbManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");

				if (dbManager == null)
					return result;

				foreach (string table in targetTables)
				{
					if (!dbManager.ExistsTable(table))
					{
						result = true;
						break;
					}
				}
			}
			catch { }
			finally
			{
				if (dbManager != null)
					dbManager.Dispose();
			}

			return result;
		}

		#endregion
	}
}
