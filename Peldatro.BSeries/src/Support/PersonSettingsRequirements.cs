/*
 * Chooses, from a camera model string and firmware version, which API field names a person's name
 * parts go to, and holds fixed date bounds. Distribute starts from a one-to-one map and, for
 * listed models below a firmware threshold, swaps in a map that folds Surname into Name and
 * Patronymic into Notes; FullNameInSeparateFields reads whichever map was chosen.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.BSeries.Support
{
	public sealed class PersonSettingsRequirements
	{
		/// <summary>
		/// These bounds are the same for every model; Distribute never changes them.
		/// </summary>
		public DateTime MinValidDateTime { get; } = new DateTime(1970, 1, 1, 0, 0, 0);

		public DateTime MaxValidDateTime { get; } = new DateTime(2038, 1, 18, 23, 59, 59);

		public bool FullNameInSeparateFields
		{
			get
			{
				// True for the one-to-one map; false for the folded map, where both keys give
				// "Name".
				return ApiFiedsNames["Name"] != ApiFiedsNames["Surname"];
			}
		}


		/// <summary>
		/// Only Distribute fills this; on an instance from the plain constructor it stays null, so
		/// reading FullNameInSeparateFields would throw.
		/// </summary>
		public Dictionary<string, string> ApiFiedsNames { get; private set; }


		public static PersonSettingsRequirements Distribute(string camModel, Peldatro.BSeries.TFR.TFRFirmwareVersion firmwareVersion = null)
		{
			PersonSettingsRequirements chosen = new PersonSettingsRequirements();
			chosen.ApiFiedsNames = new Dictionary<string, string>() { { "Name", "Name" }, { "Surname", "Surname" }, { "Patronymic", "Patronymic" } };

			// Surname and Name both target "Name", and Patronymic goes to "Notes".
			Dictionary<string, string> nameInSurname = new Dictionary<string, string>() { { "Name", "Name" }, { "Surname", "Name" }, { "Patronymic", "Notes" } };



			switch (camModel)
			{
				case "TFR50-202":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR50-202 - 4.1.7.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR70-202":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR70-202 - 3.1.8.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR70-202RB":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR70-202RB - 3.1.8.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR70-210":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR70-210 - 3.1.8.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR70-210-W":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR70-210-W - 3.1.8.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR80-210":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR80-210 - 2.1.7.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR80-210-W":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR80-210-W - 2.1.7.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR80-210T1":
					if (firmwareVersion < new TFR.TFRFirmwareVersion("TFR80-210T1 - 1.1.15.0")) chosen.ApiFiedsNames = nameInSurname;
					break;
				case "TFR80-210T1Q":
					// This model gets the folded map whatever its firmware; models not listed keep
					// the one-to-one map.
					chosen.ApiFiedsNames = nameInSurname;
					break;
				default:
					break;
			}

			return chosen;
		}
	}
}
