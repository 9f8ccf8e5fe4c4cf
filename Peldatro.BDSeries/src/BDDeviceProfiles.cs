/*
 * Keeps the number of active video profiles between a minimum and a maximum while profiles are
 * toggled in the editing list. ValidateProfilesSwitching receives a profile whose IsEnable already
 * holds the requested state. It then enables, disables or reverts profiles, and throws with a
 * message when it refuses a change. When the minimum and maximum are both 2, auto-switch swaps
 * profiles instead of refusing.
 */
using System;
using System.Linq;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BDSeries {
[Serializable]
public class BDDeviceProfiles : DeviceProfiles {
	#region properties
	internal int MinActiveProfilesCount { get; set; }
	internal int MaxActiveProfilesCount { get; set; }
	public override ISettingsRangeUpdater SettingsRange {
		get => settingsRange;
		set {
			settingsRange = value;
			// In auto-switch mode the first profile cannot be turned on; the guards skip this
			// while the list is empty or its first entry is null.
			if (profiles.Count > 0 && profiles[0] != null)
				((BDProfileInfo)profiles[0]).CanBeTurnedOn = !CanDoAutoSwitch();
		}
	}
	#endregion
	public BDDeviceProfiles(VideoSource.ConString constr, int min, int max) : base(constr) {
		MinActiveProfilesCount = min;
		MaxActiveProfilesCount = max;
	}

	public override bool ValidateProfilesSwitching(VideoProfileInfo profile) {
		var p = profile as BDProfileInfo;
		if (p != null) {
			// Counts the enabled profiles, including p; each branch below adjusts this to exclude
			// p when enabling, or to the count before the change when disabling.
			int curCnt = EditingProfiles.Count(p1=>p1.IsEnable);
			if (p.IsEnable) {
				curCnt--;
				if (p.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.H264 && !EditingProfiles.Last().IsEnable) {
					p.IsEnable = false;
					return false;
				}
				if (curCnt >= MaxActiveProfilesCount) {
					if (CanDoAutoSwitch()) {
						// Turns off every profile after the first except p, so p replaces the
						// active one; profile 0 is left as it is.
						for (int i = 1; i < EditingProfiles.Count; i++) {
							if (p.Index != i) {
								EditingProfiles[i].IsEnable=false;
							}							
						}
						return true;
					}
					p.IsEnable = false;
					throw new InvalidOperationException(Messages.MaxProfileCount);
				}
				else if (p.Index >= 0) {
					if (curCnt<MaxActiveProfilesCount && p.VideoFormat != Peldatro.AudioVideoFormats.StreamFormat.H264) {
						if (p.Index < EditingProfiles.Count-1 || MaxActiveProfilesCount == EditingProfiles.Count)
							if (p.Index == 0 || !EditingProfiles[p.Index - 1].IsEnable) {
								// Enables the lower profiles first; once the count reaches the
								// maximum there is no room left, so p itself is turned back off.
								for (int i = 0; i < p.Index; i++) {
									if (!EditingProfiles[i].IsEnable) {
										EditingProfiles[i].IsEnable = true;
										curCnt++;
									}
									if (curCnt == MaxActiveProfilesCount) {
										if (i < p.Index)
											p.IsEnable=false;
										return true;
									}
								}
							}
					}
					if (curCnt >= MaxActiveProfilesCount) {
						p.IsEnable=false;
						return false;
					}
				}
			}
			else {
				curCnt++;
				if (curCnt > 1) {
					bool needConfigApply = false;
					// Turns off enabled profiles after p while the count stays above the minimum;
					// the last profile is skipped unless every profile may be active.
					for (int i = 0; i < EditingProfiles.Count; i++) {
						if (i > p.Index) {
							if (i < EditingProfiles.Count - 1 || MaxActiveProfilesCount==EditingProfiles.Count)
							if (EditingProfiles[i].IsEnable && curCnt>MinActiveProfilesCount) {
								EditingProfiles[i].IsEnable = false;
								curCnt--;
								needConfigApply = true;
							}
						}
					}
					if (p.Index == 0) {
						if (!EditingProfiles.Last().IsEnable || (MaxActiveProfilesCount==MinActiveProfilesCount && MaxActiveProfilesCount==2)) {
							p.IsEnable=true;
							throw new InvalidOperationException(Messages.ImpossibleDisableAllProfiles);
						}
					}
					if (p.VideoFormat== StreamFormat.MJPEG && p.Index > 0 && EditingProfiles[p.Index - 1].VideoFormat == StreamFormat.H264 && EditingProfiles[p.Index-1].IsEnable && curCnt>MinActiveProfilesCount) {
						EditingProfiles[p.Index - 1].IsEnable = false;
						p.IsEnable=true;
						return true;
					}
					needConfigApply = true;
					// With three profiles, a neighbour replaces p: for a maximum of 2, index 0
					// switches to 1, 1 to 2, and 2 to 1.
					if (CanDoAutoSwitch() && EditingProfiles.Count==3) {
						EditingProfiles[GetIndexForSwitch(p.Index)].IsEnable = true;
						return true;
					}
					return needConfigApply;
				}
				p.IsEnable = true;
				throw new InvalidOperationException(Messages.ImpossibleDisableAllProfiles);
			}
		}
		return true;
	}
	private bool CanDoAutoSwitch() => MaxActiveProfilesCount == MinActiveProfilesCount && MaxActiveProfilesCount==2;
	private int GetIndexForSwitch(int i) => i + 1<=MaxActiveProfilesCount ? i+1 : i-1;
	public override bool RegulateBitrateLimits() {
		// Returns false unless the range updater is the BD type and there are editing profiles to
		// check.
		if (settingsRange != null) {
			var sr = settingsRange as BDBaseSettingsRangeUpdater;
			if (sr != null && editingProfiles != null && editingProfiles.Count>0) {
				return sr.RegulateBitrateLimits(editingProfiles);
			}
		}
		return false;
	}
}
}
