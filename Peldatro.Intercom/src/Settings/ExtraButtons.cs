/*
 * Keeps the extra output buttons configured for one intercom in the ExtraButtons table, one row
 * per pin number. ExtraButtonCollection holds an editable list (_current) and a snapshot of what
 * was last read or written (_saved). The add, remove and clear methods change only the list; the
 * base class Write syncs it to the table, and Rollback restores the snapshot. The read-out methods
 * sort copies of the list with PinNumComparer, so buttons, pins and image sets come back in
 * ascending pin order. ExtraButtonInfo gives typed access to a single entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Intercom.Components;
using XCtrls_i;

using DBManager;
using System.Data;

namespace Peldatro.Intercom.Settings
{
	#region Classes

	public class ExtraButtonCollection : BaseCustomSettings
	{
		#region Fields

		/// <summary>
		/// Entries being edited; AddButton keeps their pin numbers unique.
		/// </summary>
		private List<CustomSettingsCollection> _current;
		/// <summary>
		/// Copies of the entries as of the last ReadInternal or WriteInternal; IsWriteNeeded
		/// compares against them.
		/// </summary>
		private List<CustomSettingsCollection> _saved;
		private int _intercomId;

		#endregion

		#region Properties

		public int Count { get { return _current.Count; } }

		/// <summary>
		/// Searches by pin, not by position, and returns null when no entry has that pin. The
		/// result wraps the stored entry itself, so setting ImageSet or Caption on it edits
		/// _current.
		/// </summary>
		public ExtraButtonInfo this[int pinNum]
		{
			get
			{
				int _pinNum;

				foreach (CustomSettingsCollection collection in _current)
				{
					collection["PinNum"].GetValue(out _pinNum);
					if (_pinNum == pinNum)
						return new ExtraButtonInfo(collection);
				}

				return null;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// GetTableStructure also creates both lists, so it must run before anything else touches
		/// them; CreateTable then uses the structure to make the table if it is missing. Entries
		/// are not loaded here; Read does that.
		/// </summary>
		public ExtraButtonCollection(int intercomId) : base("ExtraButtons")
		{
			_intercomId = intercomId;
			this.tableStructure = GetTableStructure();
			CreateTable();
		}

		/// <summary>
		/// Throws ArgumentException if the pin is already in use. The new entry leaves Id unset;
		/// WriteInternal gets one from the generator when it inserts.
		/// </summary>
		public void AddButton(ButtonsImageSets imageSet, int pinNum, string caption)
		{
			int _pinNum;

			foreach (CustomSettingsCollection collection in _current)
			{
				collection["PinNum"].GetValue(out _pinNum);

				if (_pinNum == pinNum)
					throw new ArgumentException("PinNum");
			}

			CustomSettingsCollection widget = GetEmptyCollection();
			widget["IntercomId"].SetValue(_intercomId);
			widget["ImageSetId"].SetValue((int)imageSet);
			widget["PinNum"].SetValue(pinNum);
			widget["Caption"].SetValue(caption);

			_current.Add(widget);
		}

		/// <summary>
		/// Removes the first entry with that pin, which is the only one given AddButton's check,
		/// and returns false when none matches.
		/// </summary>
		public bool RemoveButton(int pinNum)
		{
			int _pinNum;
			CustomSettingsCollection toRemove = null;

			foreach (CustomSettingsCollection collection in _current)
			{
				collection["PinNum"].GetValue(out _pinNum);

				if (_pinNum == pinNum)
				{
					toRemove = collection;
					break;
				}
			}

			if (toRemove != null)
			{
				_current.Remove(toRemove);
				return true;
			}
			return false;
		}

		public void Clear()
		{
			_current.Clear();
		}

		/// <summary>
		/// Returns null, with imageSets also null, when there are no entries. Otherwise both arrays
		/// are parallel and in ascending pin order, while the list keeps its own order.
		/// </summary>
		public BitmapButton[] CreateButtons(bool forSmall, out ButtonsImageSets[] imageSets)
		{
			imageSets = null;

			if (_current.Count == 0)	// no extra widgets
				return null;

			BitmapButton[] result = new BitmapButton[_current.Count];
			imageSets = new ButtonsImageSets[_current.Count];

			CustomSettingsCollection[] sortedCollection = new CustomSettingsCollection[_current.Count];
			_current.CopyTo(sortedCollection);
			Array.Sort<CustomSettingsCollection>(sortedCollection, new PinNumComparer());

			int counter = 0;
			int pinNum, imageSetId;
			string caption;
			foreach (CustomSettingsCollection collection in sortedCollection)
			{
				collection["PinNum"].GetValue(out pinNum);
				collection["ImageSetId"].GetValue(out imageSetId);
				collection["Caption"].GetValue(out caption);

				imageSets[counter] = (ButtonsImageSets)imageSetId;

				ButtonImageSet iSet = ButtonImageSet.GetImageSet(imageSets[counter], forSmall);

				result[counter] = new BitmapButton();
					// Small buttons show no caption, only images.
					if (forSmall)
			            result[counter].Text = "";
					else
						result[counter].Text = caption;

				result[counter].ImageClampedMouseOver = iSet.ImageClampedOver;
				result[counter].ImageInactive = iSet.ImageInactive;
				result[counter].ImageMouseOver = iSet.ImageMouseOver;
				result[counter].ImageNormal = iSet.ImageNormal;
				result[counter].ImagePressed = iSet.ImagePressed;
				// The pin is encoded in the control name, e.g. pin 3 gives "btOutAlarm_3".
				result[counter].Name = "btOutAlarm_" + pinNum.ToString();

				counter++;
			}
			return result;
		}

		/// <summary>
		/// Returns the pins in ascending order, e.g. buttons added with pins 5 then 2 give [2, 5].
		/// With no entries the array is empty, not null.
		/// </summary>
		public int[] GetEnabledPins()
		{
			int[] result = new int[_current.Count];

			CustomSettingsCollection[] sortedCollection = new CustomSettingsCollection[_current.Count];
			_current.CopyTo(sortedCollection);
			Array.Sort<CustomSettingsCollection>(sortedCollection, new PinNumComparer());

			int counter = 0;
			int pinNum;
			foreach (CustomSettingsCollection collection in sortedCollection)
			{
				collection["PinNum"].GetValue(out pinNum);

				result[counter] = pinNum;
				counter++;
			}
			return result;
		}

		/// <summary>
		/// Captions come back through the out array, parallel to the returned image sets and sorted
		/// by pin in the same way.
		/// </summary>
		public ButtonsImageSets[] GetEnabledButtons(out string[] captions)
		{
			captions = new string[_current.Count];
			ButtonsImageSets[] result = new ButtonsImageSets[_current.Count];

			CustomSettingsCollection[] sortedCollection = new CustomSettingsCollection[_current.Count];
			_current.CopyTo(sortedCollection);
			Array.Sort<CustomSettingsCollection>(sortedCollection, new PinNumComparer());

			int counter = 0;
			string caption;
			int imageSetId;
			foreach (CustomSettingsCollection collection in sortedCollection)
			{
				collection["Caption"].GetValue(out caption);
				collection["ImageSetId"].GetValue(out imageSetId);

				captions[counter] = caption;
				result[counter] = (ButtonsImageSets)imageSetId;
				counter++;
			}

			return result;
		}

		#region BaseSettings

		private string GetTableStructure()
		{
			try
			{
				if (_current == null) _current = new List<CustomSettingsCollection>();
				if (_saved == null) _saved = new List<CustomSettingsCollection>();

				CustomSettingsCollection empty = GetEmptyCollection();

				return empty.GetTableStructure();
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.GetTableStructureException, GetType().Name), ex);
			}
		}

		/// <summary>
		/// Each column is given as property name, column name and SQL type. GetTableStructure
		/// derives the CREATE TABLE text from this, and ReadInternal fills a fresh copy per row, so
		/// both use the same columns.
		/// </summary>
		private CustomSettingsCollection GetEmptyCollection()
		{
			CustomSettingsCollection result = new CustomSettingsCollection();
			result.Add("Id", "ID", "INTEGER NOT NULL PRIMARY KEY");
			result.Add("IntercomId", "INTERCOMID", "INTEGER");
			result.Add("ImageSetId", "IMAGESETID", "INTEGER");
			result.Add("PinNum", "PINNUM", "INTEGER");
			result.Add("Caption", "CAPTION", "VARCHAR(30)");
			return result;
		}

		/// <summary>
		/// Matches each entry to an existing row of this intercom by PINNUM: a match is updated by
		/// ID, and an entry with no match is inserted with an ID from the generator. Rows whose ID
		/// was neither updated nor inserted are then deleted. E.g. rows for pin 1 (ID 10) and pin 2
		/// (ID 11), with entries for pins 2 and 4, update ID 11, insert pin 4 and delete ID 10.
		/// Always returns true, so Write commits unless something throws.
		/// </summary>
		protected override bool WriteInternal(DBManager.DBManager settingsManager)
		{
			DataSet extraFetch = (DataSet)settingsManager.QuerryExecuteSellect("select * from " + TableName + " where INTERCOMID = ?", new object[] { _intercomId });
			List<int> addedIds = new List<int>();

			foreach (CustomSettingsCollection cameraCollection in _current)
			{
				bool found = false;
				foreach (DataRow row in extraFetch.Tables[0].Rows)
				{
					int pinNum;
					cameraCollection["PinNum"].GetValue(out pinNum);

					if (row["PINNUM"].Equals(pinNum))
					{
						List<object> updateValues = new List<object>(cameraCollection.GetValues(true));
						updateValues.Add(row["ID"]);
						settingsManager.QuerryExecuteVoid("update " + TableName + cameraCollection.GetUpdateString(true) + " where ID = ?", updateValues.ToArray());
						addedIds.Add((int)row["ID"]);
						found = true;
						break;
					}
				}

				if (!found)
				{
					DataRow insertRow = extraFetch.Tables[0].NewRow();
					cameraCollection.FillDataRow(insertRow);
					insertRow = settingsManager.InsertWithGenReturn(TableName, insertRow, generatorName, "ID");

					addedIds.Add((int)insertRow["ID"]);
				}
			}

			foreach (DataRow row in extraFetch.Tables[0].Rows)
			{
				if (!addedIds.Contains((int)row["ID"]))
					settingsManager.QuerryExecuteVoid("delete from " + TableName + " where ID = ?", new object[] { row["ID"] });
			}

			// save copies of collections
			_saved.Clear();

			for (int i = 0; i < _current.Count; i++)
			{
				_saved.Add(new CustomSettingsCollection(_current[i]));
			}

			return true;
		}

		/// <summary>
		/// Each fetched row becomes an entry appended to _current, plus its own copy appended to
		/// _saved, so entries loaded here appear in both lists. With no rows, both lists stay
		/// unchanged.
		/// </summary>
		protected override void ReadInternal(DBManager.DBManager settingsManager)
		{
			DataSet extraFetch = (DataSet)settingsManager.QuerryExecuteSellect("select * from " + TableName + " where INTERCOMID = ?", new object[] { _intercomId });

			if (extraFetch.Tables[0].Rows.Count < 1)
				return;

			foreach (DataRow row in extraFetch.Tables[0].Rows)
			{
				CustomSettingsCollection collection = GetEmptyCollection();
				collection.SetValues(row);
				_current.Add(collection);
				_saved.Add(new CustomSettingsCollection(_current.Last()));
			}
		}

		/// <summary>
		/// Removes every row of this intercom; the in-memory lists are not touched.
		/// </summary>
		protected override void DeleteInternal(DBManager.DBManager settingsManager)
		{
			settingsManager.QuerryExecuteVoid("delete from " + TableName + " where INTERCOMID = ?", new object[] { _intercomId });
		}

		/// <summary>
		/// Compares by position, so the same buttons in a different order also count as a change.
		/// For example, removing a button and adding it again moves it to the end.
		/// </summary>
		public override bool IsWriteNeeded
		{
			get 
			{
				if (_current.Count != _saved.Count) return true;

				for (int i = 0; i < _current.Count; i++)
				{
					if (!_current[i].Equals(_saved[i]))
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Copies each saved entry so that later edits to _current do not reach the snapshot.
		/// </summary>
		public void Rollback()
		{
			if (_saved != null)
			{
				_current.Clear();
				foreach (CustomSettingsCollection coll in _saved)
				{
					_current.Add(new CustomSettingsCollection(coll));
				}
			}
		}
		#endregion

		#endregion
	}

	/// <summary>
	/// View over one entry. The getters return -1, ButtonsImageSets.Open or an empty string when
	/// the value cannot be read.
	/// </summary>
	public class ExtraButtonInfo
	{
		#region Fields

		CustomSettingsCollection _settings;

		#endregion

		#region Properties

		public int IntercomId
		{
			get
			{
				int result;
				if (_settings["IntercomId"].GetValue(out result))
				    return result;

				return -1;
			}
		}

		public ButtonsImageSets ImageSet
		{
			get
			{
				int result;

				if (_settings["ImageSetId"].GetValue(out result))
					return (ButtonsImageSets)result;

				return Components.ButtonsImageSets.Open;
			}
			set 
			{
				_settings["ImageSetId"].SetValue((int)value);
			}
		}

		public int PinNum
		{
			get 
			{
				int result;

				if (_settings["PinNum"].GetValue(out result))
					return result;

				return -1;
			}
		}

		public string Caption
		{
			get 
			{ 
				string result;

				if (_settings["Caption"].GetValue(out result))
				    return result;
				
				return "";
			
			}
			set { _settings["Caption"].SetValue(value); }
		}

		#endregion

		#region Methods

		public ExtraButtonInfo(CustomSettingsCollection settings)
		{
			_settings = settings;
		}

		#endregion
	}

	/// <summary>
	/// Orders entries by ascending pin number; equal pins compare as 0.
	/// </summary>
	public class PinNumComparer : IComparer<CustomSettingsCollection>
	{
		public int Compare(CustomSettingsCollection x, CustomSettingsCollection y)
		{
			int xPinNum;
			int yPinNum;

			x["PinNum"].GetValue(out xPinNum);
			y["PinNum"].GetValue(out yPinNum);

			if (xPinNum == yPinNum)
				return 0;

			if (xPinNum > yPinNum)
				return 1;

			return -1;
		}
	}
	#endregion
}
