/*
 * A user control that lists a device's video profiles in a grid and lets the user enable (Add),
 * disable (Del) or edit them within MaxActiveProfileCount and MinActiveProfileCount.
 * DrawProfileSettings must be called first. It stores the DeviceProfiles and fills one row per
 * EditingProfiles entry, so grid row i always maps to EditingProfiles[i], and only then does it
 * subscribe to selection changes. Selecting an enabled row makes it NewCurrentProfile, and every
 * selection refreshes the button states. After each add, delete or edit, the control recalculates
 * resolutions and frame rates and raises AvailableProfileChanged with the operation and whether
 * anything changed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

using OEMResources;

namespace Peldatro.Camera
{
	public partial class ProfileSettings : UserControl
	{
		/// <summary>
		/// Starts as a clone of the profile passed to DrawProfileSettings. Selecting an enabled row
		/// later replaces it with that EditingProfiles entry itself.
		/// </summary>
		public VideoProfileInfo NewCurrentProfile { get; set; }

		public DeviceProfiles deviceProfiles;

		public int MaxActiveProfileCount { get; set; }
		public int MinActiveProfileCount { get; set; }

		public bool NonStandartProfileCombination { get; set; }
		public bool NeedPriviosProfileActivate { get; set; }
		/// <summary>
		/// Changing this property does not touch btAdd directly; the new value takes effect the
		/// next time SetButtonState runs.
		/// </summary>
		public bool IsAddButtonEnable
		{
			get
			{ return isAddButtonEnable; }
			set
			{ isAddButtonEnable = value; }
		}
		public bool IsDelButtonEnable
		{
			get
			{ return isDelButtonEnable; }
			set
			{ isDelButtonEnable = value; }
		}
		public bool IsEditEnable
		{
			get
			{ return isEditEnable; }
			set
			{ isEditEnable = value;}
		}

		/// <summary>
		/// The empty default handler means the event always has at least one subscriber.
		/// </summary>
		public event AvailableProfileChanged AvailableProfileChanged
			= ((AvailableProfileOperation a, bool changed) => { });

		private bool isAddButtonEnable = true;
		private bool isDelButtonEnable = true;
		private bool isEditEnable = true;

		public ProfileSettings()
		{
			InitializeComponent();
			btAdd.Enabled = isAddButtonEnable;
			btDel.Enabled = isDelButtonEnable;
		}

		public void DrawProfileSettings(DeviceProfiles availableProfiles, VideoProfileInfo currentProfile)
		{
			NewCurrentProfile = (VideoProfileInfo)currentProfile.Clone();

			deviceProfiles = availableProfiles;

			// Adds all rows at once so the loop below can address cells by index.
			dgProfiles.Rows.Add(deviceProfiles.Count);

			for (int i = 0; i < deviceProfiles.Count; i++)
			{
				var profile = deviceProfiles.EditingProfiles[i];
				dgProfiles[0, i].Value = profile.Name;
				dgProfiles[1, i].Value = profile.VideoFormat.ToString();

				// Matches by ProfileKey because NewCurrentProfile is a clone, not the same object
				// as the list entry.
				if (profile.ProfileKey == NewCurrentProfile.ProfileKey)
				{
					dgProfiles[2, i].Value = true;
					dgProfiles.Rows[i].Selected = true;
				}
				else
				{
					dgProfiles[2, i].Value = false;
					dgProfiles.Rows[i].Selected = false;
				}

				// This call overwrites column 2 with IsEnable, so the checkbox ends up showing
				// whether the profile is enabled, not whether it is current.
				UpdateDataRowStyle(dgProfiles.Rows[i], profile);
			}

			SetButtonState(NewCurrentProfile);

			dgProfiles.SelectionChanged += DgProfiles_SelectionChanged;
		}

		/// <summary>
		/// Assumes the grid still has exactly one row per EditingProfiles entry.
		/// </summary>
		public void UpdateAllRows()
		{
			for (int i = 0; i < dgProfiles.RowCount; i++)
				UpdateDataRowStyle(dgProfiles.Rows[i], deviceProfiles.EditingProfiles[i]);
		}

		private void UpdateDataRowStyle(DataGridViewRow row, VideoProfileInfo profile)
		{
			row.Cells[1].Value = profile.VideoFormat.ToString();

			if (profile.IsEnable)
			{
				row.DefaultCellStyle.ForeColor = Color.Black;
				row.Cells[2].Value = true;
			}
			else
			{
				row.DefaultCellStyle.ForeColor = Color.Gray;
				row.Cells[2].Value = false;
			}
		}

		private void DgProfiles_SelectionChanged(object sender, EventArgs e)
		{
			SetCurrentProfile();
		}

		/// <summary>
		/// Only an enabled selected row becomes NewCurrentProfile. Selecting a disabled row keeps
		/// the previous current profile but still updates the buttons.
		/// </summary>
		private void SetCurrentProfile()
		{
			foreach (DataGridViewRow row in dgProfiles.Rows)
			{
				if (dgProfiles.SelectedRows.Count > 0 && deviceProfiles.EditingProfiles[dgProfiles.SelectedRows[0].Index].IsEnable && row.Index == dgProfiles.SelectedRows[0].Index)
					NewCurrentProfile = deviceProfiles.EditingProfiles[row.Index];
			}
			if (dgProfiles.SelectedRows.Count > 0)
				SetButtonState(deviceProfiles.EditingProfiles[dgProfiles.SelectedRows[0].Index]);
		}

		/// <summary>
		/// Add is available only for a disabled profile, and Del and Edit only for an enabled one.
		/// Each is also gated by its own switch.
		/// </summary>
		private void SetButtonState(VideoProfileInfo profile)
		{
			btAdd.Enabled = !profile.IsEnable && isAddButtonEnable;
			btDel.Enabled = profile.IsEnable && isDelButtonEnable;
			btEdit.Enabled = profile.IsEnable && isEditEnable;
		}

		private void BtEdit_Click(object sender, EventArgs e)
		{
			// Assumes a row is selected.
			int id = dgProfiles.SelectedRows[0].Index;

			if (deviceProfiles.EditingProfiles[id].IsEnable)
			{
				var frm = new ProfileSettingForm(deviceProfiles, id, isEditEnable);

				if (frm.ShowDialog() == DialogResult.OK)
					dgProfiles[1, id].Value = deviceProfiles.EditingProfiles[id].VideoFormat.ToString();

				// The event is raised even when the dialog was cancelled, carrying whatever
				// ProfileChanged the dialog collected.
				AvailableProfileChanged?.Invoke(AvailableProfileOperation.ResolutionChanged, frm.ProfileChanged);
				frm.Dispose();
			}

		}

		/// <summary>
		/// Auto-switching applies only when exactly two profiles must be active.
		/// </summary>
		private bool CanDoAutoSwitch()
		{
			return this.MaxActiveProfileCount == this.MinActiveProfileCount && this.MinActiveProfileCount == 2;
		}

		/// <summary>
		/// Picks the next index while it stays within MaxActiveProfileCount, otherwise the previous
		/// one. For example, with a maximum of 2: 0 gives 1, 1 gives 2, and 2 gives 1.
		/// </summary>
		private int GetIndexForSwitch(int i)
		{
			if (i + 1 <= MaxActiveProfileCount)
				return i + 1;
			else return i - 1;
		}

		private void BtAdd_Click(object sender, EventArgs e)
		{
			int enabled_profile_count = deviceProfiles.EditingProfiles.Count(p => p.IsEnable);

			if (enabled_profile_count >= MaxActiveProfileCount)
			{
				// Worked case: with Max = Min = 2, profiles 0 and 1 enabled, and row 2 selected,
				// the loop disables 1 and the count drops to 1. Row 2 is then enabled below,
				// leaving 0 and 2 active.
				if (CanDoAutoSwitch())
				{
					// Starts at 1, so profile 0 is never switched off here.
					for (int i = 1; i < deviceProfiles.Count; i++)
					{
						if (dgProfiles.SelectedRows[0].Index != i && deviceProfiles.EditingProfiles[i].IsEnable)
						{
							deviceProfiles.EditingProfiles[i].IsEnable = false;
							enabled_profile_count--;
							UpdateDataRowStyle(dgProfiles.Rows[i], deviceProfiles.EditingProfiles[i]);
						}
					}
				}
				else
				{
					MessageBox.Show(this, Messages.MaxProfileCount, Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			int selected_ind = dgProfiles.SelectedRows[0].Index;

			if (NeedPriviosProfileActivate)
			{
				if (!(selected_ind - 1 < 0))
				{
					// The prompt applies only when the selected row is not the first row, and
					// either is not the last row or every profile may be active.
					if ((selected_ind < deviceProfiles.Count - 1) || MaxActiveProfileCount == deviceProfiles.Count)
					{
						if (!deviceProfiles.EditingProfiles[selected_ind - 1].IsEnable && !NonStandartProfileCombination && enabled_profile_count < MaxActiveProfileCount)
						{
							if (MessageBox.Show(this, Messages.PreviousProfileActivationQuestion, Messages.QuestionTitle,
								MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
							{
								// Enables profiles from index 0 upward and stops at the limit. For
								// example, with Count 4, Max 3, only profile 0 enabled, and row 2
								// selected: profile 1 is enabled (count 2), then row 2 is enabled
								// below (count 3).
								for (int i = 0; i < selected_ind; i++)
								{
									if (!deviceProfiles.EditingProfiles[i].IsEnable)
									{
										deviceProfiles.EditingProfiles[i].IsEnable = true;
										UpdateDataRowStyle(dgProfiles.Rows[i], deviceProfiles.EditingProfiles[i]);
										enabled_profile_count++;
									}
									if (enabled_profile_count == MaxActiveProfileCount)
										break;
								}
							}
							else
							{
								// Answering No cancels the whole add.
								return;
							}
						}
					}
				}
			}

			// If the earlier loop already reached the limit, the selected profile stays disabled,
			// but recalculation and the event still happen.
			if (enabled_profile_count < MaxActiveProfileCount)
			{
				deviceProfiles.EditingProfiles[selected_ind].IsEnable = true;

				// Runs after IsEnable is set, so the newly enabled selected row becomes
				// NewCurrentProfile.
				SetCurrentProfile();
				UpdateDataRowStyle(dgProfiles.SelectedRows[0], deviceProfiles.EditingProfiles[selected_ind]);
			}

			var changed = deviceProfiles.UpdateAvailableResolutions(true);
			// The call is placed before the || so that it is never short-circuited.
			changed = deviceProfiles.UpdateMaxFrameRates(true) || changed;
			AvailableProfileChanged?.Invoke(AvailableProfileOperation.ProfileAdded, changed);
		}

		private void BtDel_Click(object sender, EventArgs e)
		{
			int enabled_profile_count = deviceProfiles.EditingProfiles.Count(p => p.IsEnable);
			// At least one profile must stay enabled.
			if (enabled_profile_count > 1)
			{
				bool selChanged = false;
				bool groupChanged = false;
				bool canDisable = true;

				int ind = dgProfiles.SelectedRows[0].Index;

				// When earlier profiles must stay active, disabling row 0 is refused if the last
				// profile is disabled or if every profile may be active.
				if (NeedPriviosProfileActivate && ind == 0 && !NonStandartProfileCombination)
				{
					if (!deviceProfiles.EditingProfiles[deviceProfiles.Count -1].IsEnable || MaxActiveProfileCount == deviceProfiles.Count)
					{
						MessageBox.Show(this, Messages.ImpossibleDisableAllProfiles, Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						canDisable = false;
					}
				}

				if (canDisable)
				{
					deviceProfiles.EditingProfiles[ind].IsEnable = false;
					enabled_profile_count--;
					dgProfiles.Rows[ind].Selected = false;
					groupChanged = true;

					// On a three-profile device that needs exactly two active, this enables a
					// neighbour so two stay on. For example, with 0 and 1 enabled, deleting 1
					// enables 2.
					if (CanDoAutoSwitch() && this.deviceProfiles.Count == 3)
					{
						var ind_switch = GetIndexForSwitch(ind);
						if (!deviceProfiles.EditingProfiles[ind_switch].IsEnable)
							enabled_profile_count++;
						deviceProfiles.EditingProfiles[ind_switch].IsEnable = true;
					}
				}

				for (int i = 0; i < deviceProfiles.Count; i++)
				{
					// Also disables the profiles after the deleted one while the count exceeds
					// MinActiveProfileCount. The last profile is skipped unless every profile may
					// be active.
					if (NeedPriviosProfileActivate && i > ind)
					{
						if (i < deviceProfiles.Count - 1 || MaxActiveProfileCount == deviceProfiles.Count)
						{
							if (deviceProfiles.EditingProfiles[i].IsEnable && enabled_profile_count > MinActiveProfileCount)
							{
								deviceProfiles.EditingProfiles[i].IsEnable = false;
								enabled_profile_count--;
								groupChanged = true;
							}
						}
					}

					// Selects the first enabled row. The resulting selection event updates
					// NewCurrentProfile and the buttons.
					if (deviceProfiles.EditingProfiles[i].IsEnable && !selChanged)
					{
						dgProfiles.Rows[i].Selected = true;
						selChanged = true;
					}

					UpdateDataRowStyle(dgProfiles.Rows[i], deviceProfiles.EditingProfiles[i]);
				}

				var changed = deviceProfiles.UpdateAvailableResolutions(true);
				changed = deviceProfiles.UpdateMaxFrameRates(true) || changed;
				// The event is raised only if some profile was actually disabled.
				if (groupChanged)
					AvailableProfileChanged?.Invoke(AvailableProfileOperation.ProfileDeleted, changed);
			}
			else
			{
				MessageBox.Show(this, Messages.ImpossibleDisableAllProfiles, Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
