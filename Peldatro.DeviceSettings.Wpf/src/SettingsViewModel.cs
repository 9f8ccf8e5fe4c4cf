/*
 * Backs the camera settings dialog. SettingsViewModel wraps a settings container, builds child
 * view models for the sections the container provides, and exposes video options for binding,
 * mostly as null-propagating pass-throughs, so an absent section yields null. OK and Cancel first
 * close the child view models and drop event subscriptions, then apply or reject the container's
 * changes and set the window's DialogResult. Reset resets one tab, chosen by a string parameter.
 * ProfilesViewModel keeps the profiles consistent: a change to codec, resolution, frame rate or
 * enabled state is written to the model and dependent limits are recomputed. Every profile is then
 * reloaded and redrawn on a background task, and a flag suppresses re-entrant handling meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.DeviceSettings.Wpf.Resources;
using WpfCommon;

namespace Peldatro.DeviceSettings.Wpf
{
	public class SettingsViewModel : ObservableObject
	{
		BaseSettingsContainer settings;
		UpdatedRangeStringOption exposure;
		UpdatedRangeStringOption functionIR;
		EnumOption<FisheyeCorrection> fLCorrection;

		SimpleCommand okCommand;
		SimpleCommand cancelCommand;
		SimpleCommand resetCommand;

		public SettingsViewModel() { }

		public SettingsViewModel(BaseSettingsContainer settings, WasherSettingsViewModel washerVM=null)
		{
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
			// Child view models are created only for sections that exist. AudioSettings and
			// DateTimeSettings stay null otherwise, and Close tolerates that.
			if (this.settings.VideoSettings?.Profiles != null)
				ProfilesVM = new ProfilesViewModel(this.settings.VideoSettings);
			if (this.settings.AudioSettings != null)
				AudioSettings = new AudioSettingsViewModel(this.settings.AudioSettings);
			if (this.settings.DateTimeSettings != null)
				DateTimeSettings = new DateTimeSettingsViewModel(this.settings.DateTimeSettings);
			WasherVM = washerVM;
		}

		public SettingsCategory? InitiallySelectedSettingsCategory => settings.InitiallySelectedSettingsCategory;

		public ProfilesViewModel ProfilesVM { get; private set; }
		public WasherSettingsViewModel WasherVM { get; private set; }
		public AudioSettingsViewModel AudioSettings { get; private set; }
		public BaseImageSettings ImageSettings => settings.ImageSettings;
		public DateTimeSettingsViewModel DateTimeSettings { get; private set; }

		public string Title => BDSettingsFRes.formCaption + " " + settings.CameraTitle;
		public bool IsDefaultParamsExist => settings.VideoSettings?.IsDefaultParamsExist == true;
		public bool IsVideoSettingsSupported => settings.VideoSettings != null;
		/// <summary>
		/// Audio counts as supported only when the codec option holds a value, not merely when the
		/// audio section exists.
		/// </summary>
		public bool IsAudioSettingsSupported => settings.AudioSettings?.AudioCodec?.Value != null;
		public bool IsImageSettingsSupported => settings.ImageSettings != null;
		public bool IsDateTimeSettingsSupported => settings.DateTimeSettings != null;

		public bool IsVideoAdvancedSettingsAvailable => settings.VideoSettings?.IsVideoAdvancedSettingsAvailable == true;

		public UpdatedRangeStringOption Rotation => settings.VideoSettings?.Rotation;

		public BooleanOption PortraitMode => settings.VideoSettings?.PortraitMode;

		public UpdatedRangeStringOption Exposure
		{
			get
			{
				// This is cached on the first read. That read subscribes to exposure changes and
				// raises change notices for ShutterGain and Shutter, whose bindings depend on
				// exposure. If the video section has no exposure, the field stays null and the
				// lookup repeats on every read.
				if (exposure == null && settings.VideoSettings?.Exposure != null)
				{
					exposure = settings.VideoSettings.Exposure;
					exposure.PropertyChanged += ExposureValueChanged;
					UpdateExposureBinding();
				}
				return exposure;
			}
		}

		public MappedStringOption ShutterGain => settings.VideoSettings?.ShutterGain;

		public MappedIntOption Shutter => settings.VideoSettings?.Shutter;

		public MappedIntOption ManualPresetIris => settings.VideoSettings?.ManualPresetIris;

		public StringOption WhiteBalance => settings.VideoSettings?.WhiteBalance;

		public IntOption WBRedGain => settings.VideoSettings?.WBRedGain;

		public IntOption WBBlueGain => settings.VideoSettings?.WBBlueGain;

		public bool IsEptzSupported => settings.VideoSettings?.IsEptzSupported == true;

		public BooleanOption EPTZ => settings.VideoSettings?.EPTZ;

		public EnumOption<FisheyeCorrection> FLCorrection
		{
			get
			{
				// Uses the same lazy caching as Exposure. The subscription lets a correction
				// change refresh dependent settings and the profiles.
				if (fLCorrection == null && settings.VideoSettings?.FLCorrection != null)
				{
					fLCorrection = settings.VideoSettings.FLCorrection;
					fLCorrection.PropertyChanged += FlCorrectionValueChanged;
				}
				return fLCorrection;
			}
		}

		public UpdatedRangeStringOption FunctionIR
		{
			get
			{
				// Cached on the first read, with a single range refresh at that point. Unlike the
				// audio Bitrate, later reads do not refresh it again.
				if (functionIR == null && settings.VideoSettings?.FunctionIR != null)
				{
					functionIR = settings.VideoSettings.FunctionIR;
					functionIR.Update();
				}
				return functionIR;
			}
		}

		public EnumOption<ICR> FunctionICR => settings.VideoSettings?.FunctionICR;

		public StringOption FunctionWDR => settings.VideoSettings?.FunctionWDR;

		public StringOption TwoDNR => settings.VideoSettings?.TwoDNR;

		public StringOption ThreeDNR => settings.VideoSettings?.ThreeDNR;

		public BooleanOption BLC => settings.VideoSettings?.BLC;

		void ExposureValueChanged(object sender, EventArgs e)
		{
			UpdateExposureBinding();
		}

		void FlCorrectionValueChanged(object sender, EventArgs e)
		{
			// UpdateDependentSettings is optional, so profiles are redrawn only when it exists and
			// returns true.
			if (fLCorrection.UpdateDependentSettings?.Invoke() == true)
				ProfilesVM?.Update();
		}

		void UpdateExposureBinding()
		{
			OnPropertyChanged(nameof(ShutterGain));
			OnPropertyChanged(nameof(Shutter));
		}

		/// <summary>
		/// Only exposure and fLCorrection hold subscriptions from this class. Each stays null if
		/// its getter was never read, and then there is nothing to detach.
		/// </summary>
		void Unsubscribe()
		{
			if (exposure != null)
				exposure.PropertyChanged -= ExposureValueChanged;
			if (fLCorrection != null)
				fLCorrection.PropertyChanged -= FlCorrectionValueChanged;
		}

		/// <summary>
		/// OK and Cancel share this method. It runs before apply or reject, so the date/time view
		/// model can write the PC time first.
		/// </summary>
		void Close()
		{
			AudioSettings?.Close();
			ProfilesVM?.Close();
			DateTimeSettings?.Close();
			Unsubscribe();
		}

		public ICommand OkCommand =>
			okCommand ?? (okCommand = new SimpleCommand(param => OkCommandExecute(param)));

		void OkCommandExecute(object param)
		{
			Close();
			settings.ApplySettings();
			// The parameter is expected to be the dialog window. Any other parameter, including
			// the null sent on window closing, leaves DialogResult unset.
			if (param is Window window)
				window.DialogResult = true;
		}

		public ICommand CancelCommand =>
			cancelCommand ?? (cancelCommand = new SimpleCommand(param => CancelCommandExecute(param)));

		void CancelCommandExecute(object param)
		{
			Close();
			settings.RejectChanges();
			if (param is Window window)
				window.DialogResult = false;
		}

		public ICommand ResetCommand =>
			resetCommand ?? (resetCommand = new SimpleCommand(param => ResetCommandExecute(param)));

		void ResetCommandExecute(object param)
		{
			// The parameter is the tab name. A non-string parameter throws InvalidCastException,
			// and an unknown name or null does nothing. ProfilesVM and WasherVM are not
			// null-checked here, so their tabs can be reset only when those view models exist.
			switch ((string)param)
			{
				case "ProfilesTab":
					ProfilesVM.ToDefault();
					break;
				case "AudioTab":
					settings.ResetToDefault(SettingsCategory.AudioOptions);
					break;
				case "ImageTab":
					settings.ResetToDefault(SettingsCategory.ImageOptions);
					break;
				// The advanced tab resets the whole VideoOptions category through the container.
				case "AdvancedTab":
					settings.ResetToDefault(SettingsCategory.VideoOptions);
					break;
				case "DateTimeTab":
					settings.ResetToDefault(SettingsCategory.DateTimeOptions);
					break;
				case "WasherTab":
					WasherVM.ResetToDefault();
					break;
			}
		}
	}

	public partial class ProfilesViewModel : WpfCommon.ObservableObject
	{
		DeviceProfiles model;
		public List<ProfileViewModel> VmList { get; private set; } = new List<ProfileViewModel>();

		BaseVideoSettings settings;
		/// <summary>
		/// True while a profile change is being propagated or a background redraw is pending.
		/// ProfilePropertyChanged ignores all events while it is set.
		/// </summary>
		bool updatingDependableProfiles = false;
		readonly object refreshLock = new object();
		/// <summary>
		/// Counts UpdateAllPropDisplayAsync tasks that have not finished yet, guarded by
		/// refreshLock.
		/// </summary>
		int pendingRefreshes;
		event Action updateDependableOptions;

		ProfilesViewModel() { }

		void ProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!updatingDependableProfiles)
			{
				// Only changes that can alter other profiles' valid ranges trigger the full
				// recompute. The changed profile is written back, and switching is validated when
				// it is enabled or disabled. Resolutions and maximum frame rates are then
				// recalculated, and every profile reloads from the model.
				if (e.PropertyName.In("VideoCodec", "Resolution", "FrameRate", "IsEnabled"))
				{
					// Set before writing, so the reloads below are not handled as new changes.
					// Only the background redraw clears it, so this path relies on
					// UpdateAllPropDisplayAsync being called afterwards.
					updatingDependableProfiles = true;
					var profileVM = (ProfileViewModel)sender;
					profileVM.WriteDataToModel();
					if (e.PropertyName == "IsEnabled")
						model.ValidateProfilesSwitching(profileVM.Model);
					model.UpdateAvailableResolutions(true);
					model.UpdateMaxFrameRates(true);
					foreach (ProfileViewModel vm in VmList)
						vm.LoadDataFromModel();
					UpdateAllPropDisplayAsync();
					updateDependableOptions?.Invoke();
				}
				// Checked in the same call after the block above, so an IsEnabled change also
				// regulates bitrate limits. A redraw follows only if RegulateBitrateLimits reports
				// a change.
				if (e.PropertyName.In("Bitrate", "IsEnabled"))
					if (model.RegulateBitrateLimits())
						UpdateAllPropDisplayAsync();
			}
		}

		void UpdateAllPropDisplayAsync()
		{
			// suppress ProfilePropertyChanged while values are refreshed in UpdateValuesDisplay,
			// otherwise the profiles would keep updating each other through the chain
			// of event handlers.
			lock (refreshLock)
			{
				pendingRefreshes++;
				updatingDependableProfiles = true;
			}
			// UpdateValuesDisplay runs on a thread-pool thread. With two changes in quick
			// succession the count goes 1, 2, then 1 after the first task and 0 after the second,
			// and only then are profile events handled again.
			Task.Run(() =>
			{
				VmList.ForEach(p => p.UpdateValuesDisplay());
				
				lock (refreshLock)
				{
					if (--pendingRefreshes == 0)
						updatingDependableProfiles = false;
				}
			});
		}

		internal void Update()
		{
			UpdateAllPropDisplayAsync();
		}

		public void ToDefault()
		{
			// Resets the model and then redraws. Unlike ProfilePropertyChanged, this does not call
			// LoadDataFromModel on the profile view models.
			model.ResetToDefault();
			UpdateAllPropDisplayAsync();
		}
	}
}
