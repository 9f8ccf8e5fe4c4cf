/*
 * Implements IPTZController so that nothing happens and nothing is found. Every action method is
 * empty. List queries return new empty lists, and washer lookups, action IDs and the table name
 * return null. Tour availability is always false. Washer options come back with every flag false
 * and every number zero.
 */
using System.Collections.Generic;
using System.Data;

namespace Peldatro.Camera
{
	public class PTZControllerDummy : IPTZController
	{
		#region IPTZController Members

		public void AutorunTour(IAMCamera cam) {}

		public WasherConfiguration CreateNewWasherOptions(IAMCamera cam)
		{
			// Returns null rather than an empty configuration, so callers must check for null
			// before using the result.
			return null;
		}

		public WasherConfiguration CreateNewWasherOptions(IAMCamera cam, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration)
		{
			return null;
		}

		public string CreateWasherActionID(WasherConfiguration washerOptions)
		{
			return null;
		}

		public void DellWasherOptions(WasherConfiguration opt) { }

		public List<int> GetAvalibleButtonForCamera(IAMCamera cam)
		{
			return new List<int>();
		}

		public void GetData(DataSet inDS, IAMCamera cam) { }

		public List<PresetDescription> GetPresetNameList(IAMCamera cam)
		{
			return new List<PresetDescription>();
		}

		public List<TourDescription> GetTourNameList(IAMCamera cam)
		{
			return new List<TourDescription>();
		}

		public WasherConfiguration GetWasherConfiguration(IAMCamera cam)
		{
			return null;
		}

		public string WasherTableName
		{
			get { return null; }
		}

		public void GoToDefaultPreset(IAMCamera cam) { }

		public void GoToPreset(IAMCamera cam, int PresetNum) { }

		public void GoToPresetFromButton(IAMCamera cam, int ButtonNum) { }

		public void SaveWasherOptions(WasherConfiguration opt) { }

		public void SetData(DataSet info, IAMCamera cam) { }

		public void StartDefaultTour(IAMCamera cam) { }

		public void StartTour(IAMCamera cam, int tourNum) { }

		public void StopTour(IAMCamera cam) { }

		/// <summary>
		/// Reports every tour number as unavailable, whatever NumT is.
		/// </summary>
		public bool TourIsAvaliable(IAMCamera cam, int NumT)
		{
			return false;
		}

		public WasherConfigurationOptions GetWasherConfigurationOptions(IAMCamera cam)
		{
			// The 35 arguments form seven repeated groups, each a false followed by four zeros.
			return new WasherConfigurationOptions(false, 0, 0, 0, 0, false, 0, 0, 0, 0, false, 0, 0, 0, 0, false, 0, 0, 0, 0, false, 0, 0, 0, 0, false, 0, 0, 0, 0, false, 0, 0, 0, 0);
		}

		#endregion
	}
}
