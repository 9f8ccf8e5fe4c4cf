/*
 * Exposes one video profile to WPF bindings, mostly by passing reads and writes straight through
 * to the wrapped VideoProfileInfo and raising a change notification only when a value really
 * changes. Resolution is the exception: it is held locally, filled by LoadDataFromModel and copied
 * back by WriteDataToModel. Frame-rate, bitrate and quality choices are turned into double
 * collections on first read and cached. When the model signals that its maximum frame rate is
 * about to change, the old maximum is remembered. A later UpdateValuesDisplay call then trims or
 * extends the shown frame-rate list and refreshes every binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Peldatro.Camera;
using VideoSource;
using WpfCommon;
using Peldatro.AudioVideoFormats;

namespace Peldatro.DeviceSettings.Wpf
{
    public class ProfileViewModel : ObservableObject
    {
        VideoProfileInfo model;
        /// <summary>
        /// Maximum frame rate captured from the model's MaxFpsGoingToChange event; stays 0 until
        /// that event fires.
        /// </summary>
        int previousMaxFps;
        VideoResolution resolution;
        WpfObservableRangeCollection<double> fpsList;
        DoubleCollection
            availableFps,
            availableBitrate,
            availableQFactorValues;

        public int Index
        {
            get; private set;
        }

        internal VideoProfileInfo Model { get { return model; } }

        public bool IsEnabled
        {
            get { return model.IsEnable; }
            set
            {
                if (model.IsEnable != value)
                {
                    model.IsEnable = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public bool CanBeTurnedOn { get { return model.CanBeTurnedOn; } }
        public String Name { get { return model.Name; } }

        /// <summary>
        /// Reading this adds the current format to the model's own list when that list is empty, so
        /// the selected codec always has a matching entry.
        /// </summary>
        public List<Peldatro.AudioVideoFormats.StreamFormat> AvailableVideoCodecs
        {
            get
            {
                if (model.AvailableStreamFormats.Count == 0)
                    model.AvailableStreamFormats.Add(model.VideoFormat);

                return model.AvailableStreamFormats;
            }
        }

        public Peldatro.AudioVideoFormats.StreamFormat VideoCodec
        {
            get { return model.VideoFormat; }
            set
            {
                if (model.VideoFormat != value)
                {
                    model.VideoFormat = value;
                    OnPropertyChanged("VideoCodec");
                    // IsMJPEG is derived from VideoCodec, so its binding is told to refresh too.
                    OnPropertyChanged("IsMJPEG");
                }
            }
        }

        public bool IsMJPEG { get { return VideoCodec == Peldatro.AudioVideoFormats.StreamFormat.MJPEG; } }

        public List<VideoResolution> AvailableResolutions { get; private set; }
        public VideoResolution Resolution
        {
            get { return resolution; }
            set
            {
                if (resolution != value)
                {
                    resolution = value;
                    OnPropertyChanged("Resolution");
                }
            }
        }

        public List<VideoSource.RateControl> AvailableRateControl { get { return model.AvailableRateControl; } }
        public VideoSource.RateControl RateControl
        {
            get { return model.RateControl; }
            set
            {
                if (model.RateControl != value)
                {
                    model.RateControl = value;
                    OnPropertyChanged("RateControl");
                }
            }
        }

        public int MinFrameRate { get { return model.MinFramerate; } }
        public int MaxFrameRate { get { return model.MaxFramerate; } }
        /// <summary>
        /// Built once from the model's rates, keeping only those at or below MaxFrameRate. For
        /// example, rates {5, 10, 15, 25, 30} with a maximum of 25 give {5, 10, 15, 25}. After that
        /// it is changed only by UpdateFpsList.
        /// </summary>
        public WpfObservableRangeCollection<double> FpsList
        {
            get
            {
                if (fpsList == null && model.AvailableFps != null)
                    fpsList = new WpfObservableRangeCollection<double>(model.AvailableFps.Where(fps => fps <= MaxFrameRate));

                return fpsList;
            }
        }

        /// <summary>
        /// Unlike FpsList, this keeps every rate the model offers, whatever the current maximum.
        /// </summary>
        public DoubleCollection AvailableFps
        {
            get
            {
                if (availableFps == null && model.AvailableFps != null)
                    availableFps = new DoubleCollection(model.AvailableFps);

                return availableFps;
            }
        }

        public bool IsFrameRateDiscret { get { return AvailableFps != null; } }
        public bool IsFrameRateParamsEnabled { get { return (model.MinFramerate != model.MaxFramerate); } }

        public float FrameRate
        {
            get { return model.FrameRate; }
            set
            {
                if (model.FrameRate != value)
                {
                    model.FrameRate = value;
                    OnPropertyChanged("FrameRate");
                }
            }
        }

        public int MinBitrate { get { return model.MinBitrate; } }
        public int MaxBitrate { get { return model.MaxBitrate; } }

        public bool IsBitrateDiscret { get { return AvailableBitrate != null; } }
        public DoubleCollection AvailableBitrate
        {
            get
            {
                // Non-positive entries are dropped. For example, {0, 512, 1024} becomes {512,
                // 1024}.
                if (availableBitrate == null && model.AvailableBitrate != null)
                    availableBitrate = new DoubleCollection(model.AvailableBitrate.Select(i => (double)i).Where(i => i > 0D));

                return availableBitrate;
            }
        }

        public int Bitrate
        {
            get
            {
                // With a discrete list, the value nearest to the model's bitrate is shown. For
                // example, with {512, 1024, 2048} and a model value of 1500, the distances are
                // 988, 476 and 548, so 1024 is returned. OrderBy is stable, so on a tie the
                // earlier list entry wins.
                if (IsBitrateDiscret)
                    return (int)AvailableBitrate.OrderBy(i => Math.Abs(i - model.Bitrate)).First();
                else
                    return model.Bitrate;
            }
            set
            {
                if (model.Bitrate != value)
                {
                    model.Bitrate = value;
                    OnPropertyChanged("Bitrate");
                }
            }
        }

        public int FrameIntervalMin { get { return model.FrameIntervalMin; } }
        public int FrameIntervalMax { get { return model.FrameIntervalMax; } }

        public int VideoKeyFrameInterval
        {
            get { return model.VideoKeyFrameInterval; }
            set
            {
                if (model.VideoKeyFrameInterval != value)
                {
                    model.VideoKeyFrameInterval = value;
                    OnPropertyChanged("VideoKeyFrameInterval");
                }
            }
        }

        public byte MaxMjpegQFactor
        {
            get
            {
                // With a discrete list, both bounds come from that list. Otherwise the upper bound
                // is the model's value and the lower bound is fixed at 1.
                if (AvailableQFactorValues != null)
                    return (byte)AvailableQFactorValues.Max();
                else
                    return model.MaxMjpegQFactor;
            }
        }

        public byte MinMjpegQFactor
        {
            get
            {
                if (AvailableQFactorValues != null)
                    return (byte)AvailableQFactorValues.Min();
                else
                    return 1;
            }
        }

        public byte MjpegQFactor
        {
            get { return model.MjpegQFactor; }
            set
            {
                if (model.MjpegQFactor != value)
                {
                    model.MjpegQFactor = value;
                    OnPropertyChanged("MjpegQFactor");
                }
            }
        }

        public DoubleCollection AvailableQFactorValues
        {
            get
            {
                if (availableQFactorValues == null && model.AvailableQFactorValues != null)
                    availableQFactorValues = new DoubleCollection(model.AvailableQFactorValues.Select(val => (double)val));

                return availableQFactorValues;
            }
        }

        ProfileViewModel() { }
        /// <summary>
        /// The handler is attached only when the model offers discrete frame rates, because only
        /// then does an FpsList exist to adjust.
        /// </summary>
        public ProfileViewModel(VideoProfileInfo profile, int index) : this()
        {
            Index = index;
            this.model = profile;

            if (model.AvailableFps != null)
                model.MaxFpsGoingToChange += () => previousMaxFps = MaxFrameRate;

            LoadDataFromModel();
        }

        public void LoadDataFromModel()
        {
            if (model != null)
            {
                // Clearing first makes the following assignment count as a change whenever the
                // model's resolution is non-null, so a "Resolution" notification fires after
                // AvailableResolutions has been swapped.
                Resolution = null;
                this.AvailableResolutions = model.AvailableResolutions;
                this.Resolution = model.Resolution;
            }
        }

        /// <summary>
        /// Only resolution data is copied back here; every other setter has already written to the
        /// model directly.
        /// </summary>
        public void WriteDataToModel()
        {
            this.model.Resolution = this.Resolution;
            this.model.AvailableResolutions = this.AvailableResolutions;
        }

        /// <summary>
        /// When FpsList exists it is adjusted first. The empty property name then asks WPF to
        /// re-read every binding on this object.
        /// </summary>
        public void UpdateValuesDisplay()
        {
            if (FpsList != null)
                UpdateFpsList();

            OnPropertyChanged(string.Empty);
        }

        void UpdateFpsList()
        {
            // The difference between the current maximum and the one remembered by the event
            // decides the direction. For example, 30 to 15 gives -15, and 15 to 30 gives +15. If
            // the event never fired, previousMaxFps is 0, so any positive maximum counts as a
            // rise.
            int maxFpsChange = MaxFrameRate - previousMaxFps;
            if (maxFpsChange != 0)
            {
                Action fpsAction = null;
                if (maxFpsChange < 0)
                {
                    fpsAction = () =>
                    {
                        // On a fall, every listed rate above the new maximum is removed.
                        fpsList.RemoveAll(fps => fps > MaxFrameRate);
                    };
                }
                else if (maxFpsChange > 0)
                {
                    fpsAction = () =>
                    {
                        // On a rise, the missing rates up to the new maximum are appended in the
                        // order AvailableFps holds them. For example, going from 15 to 30 with
                        // rates {5, 10, 15, 25, 30} appends 25 and 30.
                        var addFps = availableFps.Where(fps => !fpsList.Contains(fps) && fps <= MaxFrameRate);
                        if (addFps != null)
                        {
                            int fpsCnt = addFps.Count();
                            if (fpsCnt > 1)
                                fpsList.AddRange(addFps);
                            else if (fpsCnt == 1)
                                fpsList.Add(addFps.First());
                        }
                    };
                }

                // The change runs synchronously on the UI thread of the most recently opened
                // Windows Forms form, so at least one such form must be open.
                System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1].Invoke(fpsAction);
            }
        }
    }
}
