/*
 * Pushes image setting changes from sliders to a BaseImageSettings view model, with at most one
 * apply running at a time. Value changes are ignored until Loaded and while a slider is dragged.
 * The end of a drag, or a change made without dragging, calls ApplySettings, but a change made
 * while an apply is running only sets a flag. When the view model reports completion through
 * SettingsSavingFinished, a flagged change triggers one more apply; otherwise the busy state
 * clears. ImageControlDesignerData returns constant slider values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.DeviceSettings.Wpf
{
    /// <summary>
    /// Логика взаимодействия для ImageSettingsControl.xaml
    /// </summary>
    public partial class ImageSettingsControl : UserControl
    {
        /// <summary>
        /// Stays true until UserControl_Loaded runs, so value changes raised while the XAML sets
        /// its initial values do not trigger an apply.
        /// </summary>
        private bool isInitializing = true;
        private bool isDragging;
        private bool isApplying;
        private bool hasUnSavedChanges;

        private BaseImageSettings viewModel;

        public ImageSettingsControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isInitializing = false;

            // If the DataContext is not a BaseImageSettings, viewModel stays null and
            // ApplySettings makes no ApplyChanges call.
            if (DataContext is BaseImageSettings vm)
                viewModel = vm;
        }

        private void OnValueChange(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isDragging || isInitializing)
                return;

            if (isApplying)
                hasUnSavedChanges = true;
            else
                ApplySettings();
        }

        private void SlBrightness_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            isDragging = false;

            if (isApplying)
                hasUnSavedChanges = true;
            else
                ApplySettings();
        }

        private void ApplySettings()
        {
            isApplying = true;
            viewModel?.ApplyChanges(SettingsSavingFinished);
        }

        /// <summary>
        /// Several changes during one apply collapse into a single follow-up. For example, three
        /// slider moves while saving set the flag once, and completion then starts exactly one more
        /// ApplyChanges.
        /// </summary>
        private void SettingsSavingFinished()
        {
            if (hasUnSavedChanges)
            {
                hasUnSavedChanges = false;
                ApplySettings();
            }
            else
                isApplying = false;
        }
    }

    public class ImageControlDesignerData
    {
        public int Minimum => 1;

        public int Maximum => 100;

        /// <summary>
        /// The setter discards assignments, so Value always reads 50.
        /// </summary>
        public int Value { get => 50; set { } }

        public string ValueRepresentation => "50";

        public bool Visible => true;
    }
}
