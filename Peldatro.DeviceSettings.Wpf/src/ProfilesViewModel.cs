using Peldatro.Camera.Settings;

namespace Peldatro.DeviceSettings.Wpf
{
	/// <summary>
	/// Building and releasing of the profile list: one view model per editable copy of the
	/// device's profiles, numbered in their order.
	/// </summary>
	public partial class ProfilesViewModel
	{
		public ProfilesViewModel(BaseVideoSettings settings) : this()
		{
			this.settings = settings;
			model = settings.Profiles;
			for (int i = 0; i < model.EditingProfiles.Count; i++)
			{
				var vm = new ProfileViewModel(model.EditingProfiles[i], i);
				vm.PropertyChanged += ProfilePropertyChanged;
				VmList.Add(vm);
			}
		}

		/// <summary>
		/// Stops listening to the profiles before the settings are applied or rejected.
		/// </summary>
		public void Close()
		{
			foreach (ProfileViewModel vm in VmList)
				vm.PropertyChanged -= ProfilePropertyChanged;
		}
	}
}
