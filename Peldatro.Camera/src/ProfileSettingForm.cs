/*
 * A modal dialog that edits one profile of a DeviceProfiles set in a PropertyGrid. The grid
 * changes the live EditingProfiles entry in place, so a clone of every profile is taken before
 * editing begins. If the dialog closes with any result other than OK, the clones replace
 * EditingProfiles. Each property edit recalculates resolutions and frame rates and collects their
 * results in ProfileChanged.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using OEMResources;

namespace Peldatro.Camera
{
	public partial class ProfileSettingForm : Form
	{
		public bool ProfileChanged { get; private set; }

		private List<VideoProfileInfo> clonedProfiles = new List<VideoProfileInfo>();

		private DeviceProfiles profiles;

		private int index;

		public ProfileSettingForm(DeviceProfiles profiles, int index, bool isEditEnable = true)
		{
			InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
			this.profiles = profiles;
			this.index = index;
			ProfileProperty.SelectedObject = profiles.EditingProfiles[index];

			foreach (var profile in profiles.EditingProfiles)
				clonedProfiles.Add((VideoProfileInfo)profile.Clone());

			ProfileProperty.PropertyValueChanged += ProfileProperty_PropertyValueChanged;
			ProfileProperty.Enabled = isEditEnable;
		}

		private void ProfileProperty_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			ProfileProperty.Refresh();
			// The |= operator does not short-circuit, so both updates run on every edit. Once
			// ProfileChanged becomes true, it stays true.
			ProfileChanged |= profiles.UpdateAvailableResolutions(true);
			ProfileChanged |= profiles.UpdateMaxFrameRates(true);
		}

		private void ProfileSettingForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				profiles.EditingProfiles = clonedProfiles;
		}
	}//partial class ProfileSettingForm : Form
}//namespace Peldatro.Camera
