/*
 * Code-behind for a video profiles view that forwards typed text to InputValidating and, on load,
 * attaches paste validation to each TextBox found by FindChildren. ProfilesControlDesignerData
 * builds a list of four ProfileViewModel objects around sample VideoProfileInfo settings the first
 * time it is read, and returns that same list afterward. The four profiles share the same
 * resolution, stream format and rate control choices. They differ in the selected resolution and
 * format, the frame rate limits, the bitrate range and a few extra fields.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using VideoSource;
using WpfCommon;

namespace Peldatro.DeviceSettings.Wpf
{
    /// <summary>
    /// Логика взаимодействия для ProfilesControl.xaml
    /// </summary>
    public partial class ProfilesControl : UserControl
    {
        public ProfilesControl()
        {
            InitializeComponent();
        }

        private void ValidateInput(object sender, TextCompositionEventArgs e)
        {
            InputValidating.ValidateTextBoxInput(sender, e);
        }

        /// <summary>
        /// The text boxes are not named one by one as in the audio and date-time controls. Every
        /// TextBox returned by the FindChildren extension gets the paste handler, so boxes added to
        /// the XAML are covered without changes here, provided FindChildren returns them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (TextBox tb in this.FindChildren<TextBox>())
            {
                DataObject.AddPastingHandler(tb, InputValidating.OnPasteValidation);
            }
        }
    }

    public class ProfilesControlDesignerData
    {
        /// <summary>
        /// Cache behind VmList; it is null until the getter first runs.
        /// </summary>
        private List<ProfileViewModel> data;

        public List<ProfileViewModel> VmList
        {
            get
            {
                // The list is built only while data is null, so repeated reads return the same
                // list instance and the same ProfileViewModel objects rather than new ones.
                if (data == null)
                {
                    data = new List<ProfileViewModel>();
                    // The string id given to VideoProfileInfo and the index given to
                    // ProfileViewModel follow the same order, "0" with 0 through "3" with 3,
                    // matching each profile's position in data.
                    VideoProfileInfo p1 = new VideoProfileInfo("0");
                    p1.Name = "Profile 1";
                    p1.IsEnable = true;
                    // Every profile lists the same six resolutions, given here as text strings,
                    // while the selected Resolution is built from width and height numbers.
                    p1.AvailableResolutions = new List<VideoResolution> { new VideoResolution("2048x1536"), new VideoResolution("1920x1080"), new VideoResolution("1280x1024"),
new VideoResolution("1280x720"), new VideoResolution("1024x768"), new VideoResolution("800x600") };
                    p1.Resolution = new VideoResolution(1920, 1080);
                    p1.AvailableStreamFormats = new List<StreamFormat> { StreamFormat.H264, StreamFormat.H265, StreamFormat.MJPEG };
                    p1.VideoFormat = StreamFormat.H264;
                    p1.FrameRate = 60;
                    p1.MaxFramerate = 60;
                    // Bitrate lies between MinBitrate and MaxBitrate: 12024 within 100 to 25000
                    // for this profile, and 1024 within 100 to 2500 for the other three.
                    p1.Bitrate = 12024;
                    p1.MinBitrate = 100;
                    p1.MaxBitrate = 25000;
                    p1.AvailableRateControl = new List<RateControl> { RateControl.CBR, RateControl.VBR };
                    p1.RateControl = RateControl.CBR;
                    p1.VideoKeyFrameInterval = 60;
                    data.Add(new ProfileViewModel(p1, 0));

                    VideoProfileInfo p2 = new VideoProfileInfo("1");
                    p2.Name = "Profile 2";
                    p2.IsEnable = true;
                    p2.AvailableResolutions = new List<VideoResolution> { new VideoResolution("2048x1536"), new VideoResolution("1920x1080"), new VideoResolution("1280x1024"),
new VideoResolution("1280x720"), new VideoResolution("1024x768"), new VideoResolution("800x600") };
                    p2.Resolution = new VideoResolution(800, 600);
                    p2.AvailableStreamFormats = new List<StreamFormat> { StreamFormat.H264, StreamFormat.H265, StreamFormat.MJPEG };
                    p2.VideoFormat = StreamFormat.MJPEG;
                    p2.FrameRate = 60;
                    // This profile's MaxFramerate of 30 is the only maximum below 60 among the
                    // four.
                    p2.MaxFramerate = 30;
                    p2.Bitrate = 1024;
                    p2.MinBitrate = 100;
                    p2.MaxBitrate = 2500;
                    p2.AvailableRateControl = new List<RateControl> { RateControl.CBR, RateControl.VBR };
                    p2.RateControl = RateControl.CBR;
                    p2.VideoKeyFrameInterval = 60;
                    data.Add(new ProfileViewModel(p2, 1));

                    VideoProfileInfo p3 = new VideoProfileInfo("2");
                    p3.Name = "Profile 3";
                    p3.IsEnable = true;
                    p3.AvailableResolutions = new List<VideoResolution> { new VideoResolution("2048x1536"), new VideoResolution("1920x1080"), new VideoResolution("1280x1024"),
new VideoResolution("1280x720"), new VideoResolution("1024x768"), new VideoResolution("800x600") };
                    p3.Resolution = new VideoResolution(1024, 768);
                    p3.AvailableStreamFormats = new List<StreamFormat> { StreamFormat.H264, StreamFormat.H265, StreamFormat.MJPEG };
                    p3.VideoFormat = StreamFormat.H264;
                    p3.FrameRate = 60;
                    p3.MaxFramerate = 60;
                    // Only the third profile sets AvailableFps, listing five discrete rates from 5
                    // to 60; the others leave it unset.
                    p3.AvailableFps = new List<double> { 5, 10, 25, 30, 60 };
                    p3.Bitrate = 1024;
                    p3.MinBitrate = 100;
                    p3.MaxBitrate = 2500;
                    p3.AvailableRateControl = new List<RateControl> { RateControl.CBR, RateControl.VBR };
                    p3.RateControl = RateControl.CBR;
                    p3.VideoKeyFrameInterval = 60;
                    data.Add(new ProfileViewModel(p3, 2));

                    VideoProfileInfo p4 = new VideoProfileInfo("3");
                    p4.Name = "Profile 4";
                    p4.IsEnable = true;
                    p4.AvailableResolutions = new List<VideoResolution> { new VideoResolution("2048x1536"), new VideoResolution("1920x1080"), new VideoResolution("1280x1024"),
new VideoResolution("1280x720"), new VideoResolution("1024x768"), new VideoResolution("800x600") };
                    p4.Resolution = new VideoResolution(1920, 1080);
                    p4.AvailableStreamFormats = new List<StreamFormat> { StreamFormat.H264, StreamFormat.H265, StreamFormat.MJPEG };
                    p4.VideoFormat = StreamFormat.MJPEG;
                    p4.FrameRate = 60;
                    p4.MaxFramerate = 60;
                    p4.Bitrate = 1024;
                    p4.MinBitrate = 100;
                    p4.MaxBitrate = 2500;
                    p4.AvailableRateControl = new List<RateControl> { RateControl.CBR, RateControl.VBR };
                    p4.RateControl = RateControl.CBR;
                    // Only the fourth profile sets MjpegQFactor, and it is one of the two profiles
                    // whose VideoFormat is MJPEG.
                    p4.MjpegQFactor = 124;
                    p4.VideoKeyFrameInterval = 60;
                    data.Add(new ProfileViewModel(p4, 3));
                }

                // The cached data field itself is returned, so changes a caller makes to the list
                // persist across later reads.
                return data;
            }
        }
    }
}
