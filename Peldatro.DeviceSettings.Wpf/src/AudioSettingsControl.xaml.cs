/*
 * Code-behind for an audio settings view: typed text is forwarded to the shared InputValidating
 * check, and once the control has loaded, the paste check from the same class is attached to the
 * input and output gain boxes. AudioControlDesignerData holds a fixed set of option objects under
 * audio property names, each given a sample value in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peldatro.Camera.Settings;

namespace Peldatro.DeviceSettings.Wpf
{
    /// <summary>
    /// Логика взаимодействия для AudioSettingsControl.xaml
    /// </summary>
    public partial class AudioSettingsControl : UserControl
    {
        public AudioSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards every text-composition event unchanged to InputValidating.ValidateTextBoxInput,
        /// which receives the originating text box as the sender.
        /// </summary>
        private void ValidateInput(object sender, TextCompositionEventArgs e)
        {
            InputValidating.ValidateTextBoxInput(sender, e);
        }

        /// <summary>
        /// Pasting does not raise text-composition events, so the two gain boxes get paste
        /// validation registered separately here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataObject.AddPastingHandler(tbInGain, InputValidating.OnPasteValidation);
            DataObject.AddPastingHandler(tbOutGain, InputValidating.OnPasteValidation);
        }
    }

    public class AudioControlDesignerData
    {
        public BooleanOption AudioOn { get; } = new BooleanOption();
        public StringOption AudioMode { get; } = new StringOption(null, null);
        public StringOption AudioCodec { get; } = new StringOption(null, null);
        public StringOption Bitrate { get; } = new StringOption(null, null);
        public StringOption SampleRate { get; } = new StringOption(null, null);
        public IntOption AudioInputGain { get; } = new IntOption(10, 1, null);
        public IntOption AudioOutputGain { get; } = new IntOption(10, 1, null);

        /// <summary>
        /// Assigns sample values after construction, so every option exposes a set Value: empty
        /// strings for the text options and 7 and 5 for the two gains.
        /// </summary>
        public AudioControlDesignerData()
        {
            AudioOn.Value = true;
            AudioMode.Value = string.Empty;
            AudioCodec.Value = string.Empty;
            Bitrate.Value = string.Empty;
            SampleRate.Value = string.Empty;
            AudioInputGain.Value = 7;
            AudioOutputGain.Value = 5;
        }
    }
}
