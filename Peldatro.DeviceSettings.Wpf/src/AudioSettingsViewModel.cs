/*
 * Wraps an audio settings model for binding and passes most options straight through. The first
 * read of AudioCodec subscribes to the codec's change event, so that a codec change refreshes the
 * Bitrate and SampleRate ranges. Close removes that subscription. Bitrate and SampleRate also
 * refresh their ranges on every read.
 */
using System;
using Peldatro.Camera.Settings;

namespace Peldatro.DeviceSettings.Wpf
{
	public class AudioSettingsViewModel
	{
		BaseAudioSettings model;
		/// <summary>
		/// Set by the first AudioCodec read and cleared by Close, so the handler is attached at
		/// most once at a time.
		/// </summary>
		bool codecSubscription = false;

		public AudioSettingsViewModel(BaseAudioSettings model)
		{
			this.model = model;
		}

		public bool HasChanges => model.HasChanges;

		public BooleanOption AudioOn => model.AudioOn;
		public Peldatro.Camera.Settings.EnumOption<Peldatro.Camera.AudioModes> AudioMode => model.AudioMode;

		public StringOption AudioCodec
		{
			get
			{
				if (!codecSubscription)
				{
					model.AudioCodec.PropertyChanged += UpdateRangesOnCodecChange;
					codecSubscription = true;
				}
				return model.AudioCodec;
			}
		}

		public UpdatedRangeStringOption Bitrate
		{
			get
			{
				model.Bitrate.Update();
				return model.Bitrate;
			}
		}

		public UpdatedRangeStringOption SampleRate
		{
			get
			{
				model.SampleRate.Update();
				return model.SampleRate;
			}
		}

		public IntOption AudioInputGain => model.AudioInputGain;

		public IntOption AudioOutputGain => model.AudioOutputGain;

		void UpdateRangesOnCodecChange(object sender, EventArgs e)
		{
			if (codecSubscription)
			{
				model.SampleRate?.Update();
				model.Bitrate?.Update();
			}
		}

		public void Close()
		{
			if (codecSubscription)
			{
				model.AudioCodec.PropertyChanged -= UpdateRangesOnCodecChange;
				codecSubscription = false;
			}
		}
	}
}
