using RenveBex.Options;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.CamManager;
using Peldatro.ApplicationEnviroment;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;
using VideoSource;

namespace RenveBex.WPF
{
	/// <summary>
	/// Interaction logic for MediaStreamReceptionControl.xaml
	/// </summary>
	public partial class MediaStreamReceptionControl : UserControl
	{
		/// <summary> список "локальных" настроек устройств </summary>
		private Dictionary<IAMCamera, DeviceLocalOptions> deviceSettings;

		/// <summary>
		/// Опция управляет, как будет отображаться поток видеокамеры, в коллаже или полностью на весь экран окна
		/// </summary>
		EnumOption<VideoStreamDisplayState> videoDisplayMode;

		/// <summary>		
		/// Опция управляет, установлен ли режим изменения размеров картинки с сохранения пропорций 
		/// (выбитые состояния/обрезка краев x линейное растяжение)
		/// </summary>
		EnumOption<ImageCrop> imageCropMode;

		/// <summary> обработка события изменения значения режима отображения потока видеокамеры </summary>
		Action<CameraSpecialParams> updateVideoMode;

		/// <summary> обработка события изменения режима растягивания изображения </summary>
		Action<CameraSpecialParams> updateImageMode;

		public MediaStreamReceptionControl()
		{
			this.InitializeComponent();

			videoDisplayMode = new EnumOption<VideoStreamDisplayState>(new List<OptionRangeItem<VideoStreamDisplayState>> {
				new OptionRangeItem<VideoStreamDisplayState> (VideoStreamDisplayState.Stretch, x => x.Option.GetName()),
				new OptionRangeItem<VideoStreamDisplayState>(VideoStreamDisplayState.Resize, x => x.Option.GetName()),
				new OptionRangeItem<VideoStreamDisplayState>(VideoStreamDisplayState.Enable, x => x.Option.GetName()),
			});

			updateVideoMode = (param) =>
			{
				if (videoDisplayMode.Value == VideoStreamDisplayState.Enable)
				{
					// Collage is OR-ed into the current state, so flags already set are kept;
					// every other mode replaces the whole value.
					param.StreamDisplayState |= videoDisplayMode.Value;
				}
				else
				{
					param.StreamDisplayState = videoDisplayMode.Value;
				}
			};

			imageCropMode = new EnumOption<ImageCrop>(new List<OptionRangeItem<ImageCrop>> {
				new OptionRangeItem<ImageCrop>(ImageCrop.Field, x => x.Option.GetName()),
				new OptionRangeItem<ImageCrop>(ImageCrop.Crop, x => x.Option.GetName()),
				new OptionRangeItem<ImageCrop>(ImageCrop.ImageCropSupported, x => x.Option.GetName())
			});

			updateImageMode = (param) =>
			{
				if (imageCropMode.Value == ImageCrop.ImageCropSupported)
				{
					// NoResize is OR-ed into the current value; the other crop modes overwrite it.
					param.IsImageCropEnabled |= imageCropMode.Value;
				}
				else
				{
					param.IsImageCropEnabled = imageCropMode.Value;
				}
			};

			// The XAML binds to VideoDisplayMode and ImageCropMode, so the control must be its own
			// data context.
			this.DataContext = this;

			PropertyChangedEventManager.AddHandler(WpfCommon.TranslationSource.Instance, LocalizationChanged, string.Empty);
		}

		private void LocalizationChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reading LocalizedName makes each item rebuild its label for the new culture before
			// the combo boxes redraw.
			foreach (var item in videoDisplayMode.Range)
			{
				var _ = item.LocalizedName;
			}

			foreach (var item in ImageCropMode.Range)
			{
				var _ = item.LocalizedName;
			}
		}

		public void Init(Settings settings, Dictionary<IAMCamera, DeviceLocalOptions> deviceSettings)
		{
			// The value is set before the handler is attached, so loading saved settings does not
			// push changes to the cameras.
			videoDisplayMode.Value = settings.StreamDisplayState;
			videoDisplayMode.PropertyChanged += (s, e) => UpdateDeviceSettings(updateVideoMode);

			imageCropMode.Value = settings.IsImageCropEnabled;
			imageCropMode.PropertyChanged += (s, e) => UpdateDeviceSettings(updateImageMode);

			this.deviceSettings = deviceSettings;
		}

		/// <summary> Обновляет параметры всех подключенных видеокамер </summary>
		private void UpdateDeviceSettings(Action<CameraSpecialParams> action)
		{
			// Every connected camera gets the change, including ones not yet in the dictionary.
			foreach (var camera in CamConnectionPool.instance.GetCameraList())
			{
				if (camera != null)
					UpdateDeviceSettings(camera, action);
			}
		}

		/// <summary>
		/// Обновляет параметры камеры, если действие пустое, сначала применяется настройка выводимого изображения, потом настройка направления растягивания
		/// </summary>
		/// <param name="device">камера у которой нужно обновить параметры</param>
		/// <param name="action">действие в виде лямбда функции которое нужно выполнить</param>
		public void UpdateDeviceSettings(IAMCamera device, Action<CameraSpecialParams> action = null)
		{
			var deviceParams = GetDeviceParameters(device);

			if (deviceParams != null)
			{
				if (action != null)
					action(deviceParams);
				else
				{
					// With no action given, the display mode is applied first and the crop mode
					// second.
					updateVideoMode(deviceParams);
					updateImageMode(deviceParams);
				}
			}
		}

		/// <summary> Получает настройки отображения потока с камеры </summary>
		private CameraSpecialParams GetDeviceParameters(IAMCamera device)
		{
			// The first request for a camera clones its parameters and caches them. Later requests
			// return the cached copy, so edits build up on it.
			if (deviceSettings.ContainsKey(device))
			{
				return deviceSettings[device].SpecialParams;
			}
			else
			{
				DeviceLocalOptions opt = new DeviceLocalOptions();

				if (device.ActionOnPTZEvent != null)
					opt.PTZActionOptions = (PTZAction)device.ActionOnPTZEvent.Clone();

				if (device.SpecialParams != null)
					opt.SpecialParams = (CameraSpecialParams)device.SpecialParams.Clone();

				deviceSettings.Add(device, opt);

				// This is null when the device has no special parameters, and the caller then
				// skips the update.
				return opt.SpecialParams;
			}
		}

		public EnumOption<VideoStreamDisplayState> VideoDisplayMode
		{
			get { return videoDisplayMode; }
		}

		public EnumOption<ImageCrop> ImageCropMode
		{
			get { return imageCropMode; }
		}

		private bool enabled = true;
		private System.Windows.Media.Brush disabledBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#9e9e9c");

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// This guard avoids restyling the controls when the value has not changed.
				if (enabled != value)
				{
					enabled = value;

					// Hidden rather than Collapsed keeps the image's column width, so the layout
					// does not shift.
					imgScale.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

					cbTransmission.Foreground = cbImageScale.Foreground = value ? System.Windows.Media.Brushes.Black : disabledBrush;
					cbTransmission.IsEnabled = cbImageScale.IsEnabled = value;
				}
			}
		}
	}
}
