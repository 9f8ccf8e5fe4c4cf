/*
 * Declares PTZ control over presets, tours and a washer. Every method except the washer save,
 * delete and action-ID methods names its target camera as an argument, so one controller can drive
 * several cameras. Washer settings travel as WasherConfiguration objects.
 */
using System.Collections.Generic;
using System.Data;

namespace Peldatro.Camera
{
	/// <summary>
	/// Управление PTZ: пресеты, обходы и омыватель
	/// </summary>
	public interface IPTZController
	{
		/// <summary>
		/// Имя таблицы настроек омывателя
		/// </summary>
		string WasherTableName { get; }

		void AutorunTour(IAMCamera cam);
		WasherConfiguration CreateNewWasherOptions(IAMCamera cam);
		/// <summary>
		/// Unlike the one-argument overload, this one takes NumP and every washer and brush timing
		/// value from the caller.
		/// </summary>
		WasherConfiguration CreateNewWasherOptions(IAMCamera cam, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration);
		string CreateWasherActionID(WasherConfiguration washerOptions);
		void DellWasherOptions(WasherConfiguration opt);
		List<int> GetAvalibleButtonForCamera(IAMCamera cam);
		void GetData(DataSet inDS, IAMCamera cam);
		List<PresetDescription> GetPresetNameList(IAMCamera cam);
		List<TourDescription> GetTourNameList(IAMCamera cam);
		WasherConfiguration GetWasherConfiguration(IAMCamera cam);
		WasherConfigurationOptions GetWasherConfigurationOptions(IAMCamera cam);
		void GoToDefaultPreset(IAMCamera cam);
		void GoToPreset(IAMCamera cam, int PresetNum);
		/// <summary>
		/// Selects by button number rather than preset number; GetAvalibleButtonForCamera lists the
		/// button numbers a camera offers.
		/// </summary>
		void GoToPresetFromButton(IAMCamera cam, int ButtonNum);
		void SaveWasherOptions(WasherConfiguration opt);
		void SetData(DataSet info, IAMCamera cam);
		void StartDefaultTour(IAMCamera cam);
		void StartTour(IAMCamera cam, int tourNum);
		void StopTour(IAMCamera cam);
		bool TourIsAvaliable(IAMCamera cam, int NumT);
	}
}
