/*
 * Backs a WPF dialog that edits a camera's stream settings. Each getter builds its option on first
 * access from the device's current state. OkExecute writes back only the options marked as
 * changed. Profile or protocol changes then start a background task: it switches the profile
 * through the view manager or reconnects the stream, and in both cases updates the camera's row in
 * the settings database. Because OkExecute reads every option property, an option the view never
 * touched is built and checked there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.ViewManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using WpfCommon;

namespace RenveBex
{
    public class DeviceStreamSettingsViewModel
    {
        /// <summary>
        /// Camera read when the constructor and getters build options, and written by OkExecute and
        /// its background task.
        /// </summary>
        private IAMCamera device;
        /// <summary>
        /// Profile choices shared by the single- and multi-channel options, so both lists offer the
        /// same entries.
        /// </summary>
        private List<OptionRangeItem<VideoProfileInfo>> range;
        private GenericOption<VideoProfileInfo> singleChanelProfile;
        private GenericOption<VideoProfileInfo> multiChanelProfile;
        private EnumOption<NET_PROTOCOL_TYPE> protocol;
        private EnumOption<VideoStreamDisplayState> videoDisplayMode;
        private EnumOption<ImageCrop> imageCropMode;

        public DeviceStreamSettingsViewModel(IAMCamera device, string title)
        {
            this.device = device;
            OwnerTitle = title;
            // Only profiles with IsEnable set become choices, each labelled by its ToString; if
            // none are enabled the list is empty and the getters fall back to Profiles.Current.
            range = new List<OptionRangeItem<VideoProfileInfo>>(device.Profiles.Where(p => p.IsEnable).Select(p => new OptionRangeItem<VideoProfileInfo>(p, p.ToString())));
        }

        public string OwnerTitle { get; private set; }

        public GenericOption<VideoProfileInfo> SingleChanelProfile
        {
            get
            {
                if (singleChanelProfile == null)
                {
                    singleChanelProfile = new GenericOption<VideoProfileInfo>(range);
                    // Finds the saved full-screen key among the enabled profiles; if that key
                    // matches none of them, falls back to the device's current profile.
                    singleChanelProfile.Value = range.FirstOrDefault(p => p.Option.ProfileKey == device.DisplayOnFullScreenProfileKey)?.Option ?? device.Profiles.Current;
                    // Counts the fallback as a change, so OK writes it back even if the user never
                    // touches the option. Example: the saved key names a disabled profile, Value
                    // becomes Current, IsValueChanged is true, and OK stores Current's key.
                    singleChanelProfile.IsValueChanged = singleChanelProfile.Value.ProfileKey != device.DisplayOnFullScreenProfileKey;
                }
                return singleChanelProfile;
            }
        }

        public GenericOption<VideoProfileInfo> MultiChanelProfile
        {
            get
            {
                if (multiChanelProfile == null)
                {
                    multiChanelProfile = new GenericOption<VideoProfileInfo>(range);
                    // Same lookup and fallback as the full-screen profile, keyed on the
                    // multi-screen profile key.
                    multiChanelProfile.Value = range.FirstOrDefault(p => p.Option.ProfileKey == device.DisplayOnMultyScreenProfileKey)?.Option ?? device.Profiles.Current;
                    multiChanelProfile.IsValueChanged = multiChanelProfile.Value.ProfileKey != device.DisplayOnMultyScreenProfileKey;
                }
                return multiChanelProfile;
            }
        }

        public EnumOption<NET_PROTOCOL_TYPE> Protocol
        {
            get
            {
                if (protocol == null)
                {
                    List<OptionRangeItem<NET_PROTOCOL_TYPE>> protocolList = new List<OptionRangeItem<NET_PROTOCOL_TYPE>>();

                    // Offers only the protocols the device reports as supported, in the order
                    // auto, TCP, UDP, multicast.
                    if (device.Capabilities.MediaReceivingProtocols.RtspAutoSupported)
                    {
                        protocolList.Add(new OptionRangeItem<NET_PROTOCOL_TYPE>(NET_PROTOCOL_TYPE.RTSP_AUTO, NET_PROTOCOL_TYPE.RTSP_AUTO.GetName()));
                    }
                    if (device.Capabilities.MediaReceivingProtocols.RtspTcpSupported)
                    {
                        protocolList.Add(new OptionRangeItem<NET_PROTOCOL_TYPE>(NET_PROTOCOL_TYPE.TCP, NET_PROTOCOL_TYPE.TCP.GetName()));
                    }
                    if (device.Capabilities.MediaReceivingProtocols.RtspUdpSupported)
                    {
                        protocolList.Add(new OptionRangeItem<NET_PROTOCOL_TYPE>(NET_PROTOCOL_TYPE.UDP, NET_PROTOCOL_TYPE.UDP.GetName()));
                    }
                    if (device.Capabilities.MediaReceivingProtocols.RtspMulticastSupported)
                    {
                        protocolList.Add(new OptionRangeItem<NET_PROTOCOL_TYPE>(NET_PROTOCOL_TYPE.MULTICAST, NET_PROTOCOL_TYPE.MULTICAST.GetName()));
                    }
                    protocol = new EnumOption<NET_PROTOCOL_TYPE>(protocolList, NET_PROTOCOL_TYPE.RTSP_AUTO);
                    protocol.Value = device.Protocol;
                    // Subscribed after the initial Value is set, so loading device.Protocol does
                    // not count as an edit. Any later PropertyChanged marks the protocol changed,
                    // even if the user picks the original value again.
                    protocol.PropertyChanged += (sender, e) =>
                    {
                        protocol.IsValueChanged = true;
                    };
                }

                return protocol;
            }
        }

        public EnumOption<VideoStreamDisplayState> VideoDisplayMode
        {			
            get 
            { 
                if (videoDisplayMode == null)
                {
                    // The lambda reads the device's Enable flag each time it is called, not once
                    // at construction.
                    videoDisplayMode = new EnumOption<VideoStreamDisplayState>
                    (
                        new List<OptionRangeItem<VideoStreamDisplayState>>()
                        {
                            new OptionRangeItem<VideoStreamDisplayState>(VideoStreamDisplayState.Stretch, VideoStreamDisplayState.Stretch.GetName()),
                            new OptionRangeItem<VideoStreamDisplayState>(VideoStreamDisplayState.Resize, VideoStreamDisplayState.Resize.GetName())
                        }
                        ,
                        () => device.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Enable)
                    );
                    // If Stretch is set, Stretch is chosen; in every other case Resize is chosen,
                    // even when neither flag is set.
                    if (device.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Stretch))
                    {
                        videoDisplayMode.Value = VideoStreamDisplayState.Stretch;
                    }
                    else
                    {
                        videoDisplayMode.Value = VideoStreamDisplayState.Resize;
                    }
                }

                return videoDisplayMode; 
            }
        }

        public EnumOption<ImageCrop> ImageCropMode
        {
            get
            {
                if (imageCropMode == null)
                {
                    imageCropMode = new EnumOption<ImageCrop>
                    (
                        new List<OptionRangeItem<ImageCrop>>()
                        {
                            new OptionRangeItem<ImageCrop>(ImageCrop.Field, ImageCrop.Field.GetName()),
                            new OptionRangeItem<ImageCrop>(ImageCrop.Crop, ImageCrop.Crop.GetName()),
                        }
                        ,
                        () => device.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.ImageCropSupported)
                    );
                    // If Crop is set, Crop is chosen; otherwise Field is chosen, whether or not
                    // Field is set on the device.
                    if (device.SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.Crop))
                    {
                        imageCropMode.Value = ImageCrop.Crop;
                    }
                    else
                    {
                        imageCropMode.Value = ImageCrop.Field;
                    }
                }

                return imageCropMode;
            }
        }

        private SimpleCommand okExecute;

        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (okExecute == null)
                {
                    okExecute = new SimpleCommand(param =>
                    {
                        OkExecute(param);
                    });
                }
                return okExecute;
            }
        }

        /// <summary>
        /// Applies edits in a fixed order: profile keys, protocol, display mode, crop. After that
        /// it may start background work, then closes the window.
        /// </summary>
        private void OkExecute(object sender)
        {
            if (SingleChanelProfile.IsValueChanged)
            {
                device.DisplayOnFullScreenProfileKey = SingleChanelProfile.Value.ProfileKey;
            }
            if (MultiChanelProfile.IsValueChanged)
            {
                device.DisplayOnMultyScreenProfileKey = MultiChanelProfile.Value.ProfileKey;
            }
            if (Protocol.IsValueChanged)
            {
                device.Protocol = Protocol.Value;
            }
            if (VideoDisplayMode.Visible && VideoDisplayMode.IsValueChanged)
            {
                // Swaps one flag and keeps the others. Example: the state is Enable|Stretch and
                // the user picks Resize. Clearing PreviousValue Stretch leaves Enable, and OR-ing
                // Resize gives Enable|Resize.
                device.SpecialParams.StreamDisplayState &= ~VideoDisplayMode.PreviousValue;
                device.SpecialParams.StreamDisplayState |= VideoDisplayMode.Value;
            }
            // Like the display mode, the crop flags are changed only while the option is visible,
            // so a hidden option leaves the device value alone.
            if (ImageCropMode.Visible && ImageCropMode.IsValueChanged)
            {
                device.SpecialParams.IsImageCropEnabled &= ~ImageCropMode.PreviousValue;
                device.SpecialParams.IsImageCropEnabled |= ImageCropMode.Value;
            }
            
            // Display mode and crop were written directly above. Only profile or protocol edits
            // need stream-level work.
            if (SingleChanelProfile.IsValueChanged || MultiChanelProfile.IsValueChanged || Protocol.IsValueChanged )
            {				
				// Runs off the UI thread. The window is closed below without waiting for this
				// task.
				System.Threading.Tasks.Task.Run(() =>
					{   
                        bool handled = false;
                        if(SingleChanelProfile.IsValueChanged || MultiChanelProfile.IsValueChanged)
                        {
                            // A true result means the profile change already restarted the stream,
                            // and the reconnect below is then skipped.
                            handled = ViewManager.instance.ChangeCurrentProfile(device);
                        }
                        
                        // Если изменили протокол, а смена профиля не перезапустила поток,
                        // переподключаем видеопоток
                        if (Protocol.IsValueChanged && !handled)
                        {
                            try
                            {
                                // Waits up to 30 seconds. A failure is published through
                                // ExceptionManager and not rethrown, so the database update below
                                // still runs.
                                device.ReconnectVideoStream(new TimeSpan(0, 0, 30));
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(ex);
                            }
                        }                       
						
						// Runs whichever branch ran above, saving the device's current state to
						// the settings database.
						Peldatro.CamManager.CamConnectionPool.instance.UpdateCameraRowFromConnection(device, ConstantApp.SettingsDB);
					}				
				);
            }

            // The command parameter is expected to be the dialog's Window. Any other parameter
            // leaves the dialog open after the changes are applied.
            Window window = sender as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        private SimpleCommand cancelCommand;

        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new SimpleCommand(param =>
                    {
                        CancelExecute(param);
                    });
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// Closes without touching the device. Edits stay only in the option objects, which only
        /// OkExecute applies.
        /// </summary>
        private void CancelExecute(object sender)
        {
            Window window = sender as Window;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
