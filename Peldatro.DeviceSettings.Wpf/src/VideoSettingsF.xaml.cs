/*
 * A dialog window for camera settings, bound to a SettingsViewModel. The size the user chooses is
 * kept in static fields and reused by later instances in the same process. Until the user resizes,
 * the height is raised to fit the enabled profiles. On load it selects the tab for the requested
 * category if that tab is visible, otherwise the first visible tab. Closing the window without a
 * DialogResult runs the Cancel command. InputValidating limits typed and pasted text in numeric
 * boxes to digits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Peldatro.Camera;
using WpfCommon;

namespace Peldatro.DeviceSettings.Wpf
{
	/// <summary>
	/// Логика взаимодействия для VideoSettingsF.xaml
	/// </summary>
	public partial class VideoSettingsF : Window
	{
		/// <summary>
		/// Static, so a size set in one window carries over to every later window. A zero in either
		/// field means the user has not resized yet.
		/// </summary>
		static double manualHeight;
		static double manualWidth;
		bool programSizeChange = false;

		SettingsCategory? initiallySelectedSettingsCategory;

		VideoSettingsF() =>
			InitializeComponent();

		public VideoSettingsF(SettingsViewModel opt) : this()
		{
			DataContext = opt;
			initiallySelectedSettingsCategory = opt.InitiallySelectedSettingsCategory;
			if (manualWidth != 0 && manualHeight != 0)
			{
				Width = manualWidth;
				Height = manualHeight;
			}
			else
			{
				int visibleProfilesCount = opt.ProfilesVM?.VmList.Count(p => p.IsEnabled) ?? 0;
				// Allows 216 units per enabled profile plus 28, so three enabled profiles give
				// 676. The height is only raised above the XAML default, never lowered.
				double desiredHeight = 216 * visibleProfilesCount + 28;
				// Marks the next SizeChanged event as programmatic, so it is not stored as the
				// user's chosen size.
				programSizeChange = true;
				if (desiredHeight > Height)
					Height = desiredHeight;
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing from the title bar leaves DialogResult unset, so the Cancel button's command
			// runs to reject changes and unsubscribe. OK and Cancel set DialogResult first, so
			// they do not run a second time here.
			if (!DialogResult.HasValue)
				btCancel.Command.Execute(null);
		}

		private void ValidateInput(object sender, TextCompositionEventArgs e) =>
			InputValidating.ValidateTextBoxInput(sender, e);

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			VisualComponents.WPF.WindowExtensions.HideMinimizeAndMaximizeButtons(this);

			switch (initiallySelectedSettingsCategory)
			{
				case SettingsCategory.ImageOptions:
					if (ImageTab.Visibility == Visibility.Visible)
						tabControl.SelectedItem = ImageTab;
					break;
				case SettingsCategory.VideoOptions:
					if (ProfilesTab.Visibility == Visibility.Visible)
						tabControl.SelectedItem = ProfilesTab;
					break;
				case SettingsCategory.AudioOptions:
					if (AudioTab.Visibility == Visibility.Visible)
						tabControl.SelectedItem = AudioTab;
					break;
				case SettingsCategory.DateTimeOptions:
					if (DateTimeTab.Visibility == Visibility.Visible)
						tabControl.SelectedItem = DateTimeTab;
					break;
			}
			// Falls back to the first visible tab when nothing is selected or the selected tab is
			// hidden.
			if (!(tabControl.SelectedItem is TabItem selectedTab) || selectedTab.Visibility != Visibility.Visible)
				foreach (TabItem item in tabControl.Items)
				{
					if (item.Visibility == Visibility.Visible)
					{
						tabControl.SelectedItem = item;
						break;
					}
				}
			// Typing is filtered through ValidateInput, while pasting into the two gain boxes
			// needs these separate handlers.
			DataObject.AddPastingHandler(tbRedGain, InputValidating.OnPasteValidation);
			DataObject.AddPastingHandler(tbBlueGain, InputValidating.OnPasteValidation);
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (programSizeChange)
			{
				programSizeChange = false;
				e.Handled = true;
			}
			else
			{
				if (e.WidthChanged || e.HeightChanged)
				{
					// Only user-driven resizes reach this point, and they are stored for later
					// windows.
					manualWidth = e.NewSize.Width;
					manualHeight = e.NewSize.Height;
				}
			}
		}
	}

	public static class InputValidating
	{
		public static readonly System.Text.RegularExpressions.Regex numericOnly = new System.Text.RegularExpressions.Regex("[0-9]");

		public static void ValidateTextBoxInput(object sender, TextCompositionEventArgs e)
		{
			// IsMatch finds a digit anywhere in the typed chunk, and the chunk is rejected only
			// when it contains none.
			e.Handled = !numericOnly.IsMatch(e.Text);
		}

		public static void OnPasteValidation(object sender, DataObjectPastingEventArgs e)
		{
			// Empty and non-text pastes pass through, while a paste with any non-digit, such as
			// "12a", is cancelled.
			if (e.DataObject.GetData(typeof(string)) is string text && !string.IsNullOrEmpty(text))
				if (!text.All(ch => char.IsDigit(ch)))
					e.CancelCommand();
		}
	}
}
