/*
 * Chooses, for older camera models, the resolution combinations each video profile may use, and
 * narrows each profile's options so they fit the profiles set before it. The constructor maps the
 * model string to a camera group. GetAvailableResolution then picks a hard-coded list of
 * combination strings by TV standard, stream mode and that group, and GetResolutionsForStreamType
 * and MultyStreamDescriptionsPortrate wrap each string in a MultyStreamDescriptionItem.
 * UpdateAvailableResolutions first hands the profiles' stream mode to the base class. It then
 * walks the enabled profiles in order, calling GetAvailableResolutions with the descriptions
 * already chosen, so each later profile is limited to combinations that match the earlier ones.
 */
namespace Peldatro.BDSeries
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Peldatro.AudioVideoFormats;
	using Peldatro.Camera;
	using VideoSource;

	/// <summary>
	/// Класс, отвечающий за расчет разрешений профилей для BD20xx, BD40xx
	/// </summary>
	[Serializable]
    public class ResolutionCombinationsForOldCam : AbstractResolutionCombinations
    {
        /// <summary>
        /// Устройства, к которым применимы правила расчета разрешений одного профиля
        /// </summary>
        public static readonly string[] BD2070Group = new[] { "BD2070DV", "BD2070DVH" };

        /// <summary>
        /// Устройства, к которым применимы правила расчета разрешений двух профилей
        /// </summary>
        public static readonly string[] BD75_5Group = new[] { "BD75-1", "BD75-5", "BD65-1", "BD65-5" };

        /// <summary>
        /// Устройства, к которым применимы правила расчета разрешений четырех профилей
        /// </summary>
        public static readonly string[] BD4070Group = new[] { "BD4070", "BD4070DV", "BD4070R", "BD4070D" };

        /// <summary>
        /// Устройства, к которым применимы правила расчета разрешений четырех профилей
        /// </summary>
        public static readonly string[] BD4070Group2 = new[] { "BD4070DH", "BD4070H" };

        /// <summary>
        /// Camera group, set once in the constructor from the model string; every lookup in
        /// GetAvailableResolution branches on it. If the model is in none of the lists, it keeps
        /// the enum's default value.
        /// </summary>
        private GroupCamera groupCamera;

		/// <summary>
		/// Получает возможные комбинации разрешения для текущего режима
		/// </summary>
		public override List<MultyStreamDescriptionItem> MultyStreamDescriptionsPortrate
		{
			get
			{
				// A new list is built on every read, so each caller gets its own items. The
				// content follows the current streamType and tvSystem, so it changes after
				// GetResolutionsForStreamType has stored another mode.
				List<MultyStreamDescriptionItem> multyStreamDescriptionsPortrait = new List<MultyStreamDescriptionItem>();
				string[] formats = this.GetAvailableResolution();
				for (int i = 0; i < formats.Count(); i++)
				{
					// Each combination string becomes one item built with the same TV standard; an
					// empty format array gives an empty list, never null.
					multyStreamDescriptionsPortrait.Add(new MultyStreamDescriptionItem(formats[i], this.tvSystem));
				}

				return multyStreamDescriptionsPortrait;
			}
		}

		/// <summary>
		/// Maps the TV standard to the branch GetAvailableResolution takes: NTSC gives 1 and any
		/// other value gives 0, so every non-NTSC standard shares the lists whose entries end in 25
		/// or 12.
		/// </summary>
		public int TvSystemIndex
		{
			get
			{
				return this.tvSystem == TVSystem.NTSC ? 1 : 0;
			}
		}

		/// <summary>
		/// Конструктор ResolutionCombinationsForOldCam
		/// </summary>
		/// <param name="deviceConString">Строка подключения к камере</param>
		/// <param name="fwVersion">Версия прошивки</param>
		/// <param name="tvSystem">Система напряжения</param>
		/// <param name="requestTimeout">Таймаут запросов</param>
		/// <param name="type">Тип режима комбинации потоков</param>
		/// <param name="model">Тип камеры</param>
		public ResolutionCombinationsForOldCam(ConString deviceConString, FirmwareVersion fwVersion, TVSystem tvSystem, IRequestTimeout requestTimeout, StreamType type, string model)
			: base(requestTimeout, fwVersion,type, tvSystem, string.Empty, model)
        {
            // Group membership uses LINQ Contains, which is an exact, case-sensitive string match,
            // and the first list that holds the model wins. A model string with a different case
            // or suffix matches nothing and leaves groupCamera at its default.
            if (ResolutionCombinationsForOldCam.BD2070Group.Contains(model))
            {
                this.groupCamera = GroupCamera.BD2070Group;
            }
            else if (ResolutionCombinationsForOldCam.BD75_5Group.Contains(model))
            {
                this.groupCamera = GroupCamera.BD75_5Group;
            }
            else if (ResolutionCombinationsForOldCam.BD4070Group.Contains(model))
            {
                this.groupCamera = GroupCamera.BD4070Group;
            }
            else if (ResolutionCombinationsForOldCam.BD4070Group2.Contains(model))
            {
                // Models in the second four-profile list map to BD4070GroupHighFps, whose
                // single-stream lists offer 1080p30 where BD4070Group offers 1080p15.
                this.groupCamera = GroupCamera.BD4070GroupHighFps;
            }
            else if (ResolutionCombinationsForOldCam.BD4070Group2.Contains(model))
            {
                this.groupCamera = GroupCamera.BD4070GroupHighFps;
            }
            else if ("BD3070" == model)
            {
                // This single model is compared directly rather than through a list. It gets the
                // longest combination lists below, including the only DualSecondMpeg4 list.
                this.groupCamera = GroupCamera.BD3070;
            }
        }

		/// <summary>
		/// Получить доступные разрешения
		/// </summary>
		/// <param name="selectedResolutions">Уже выбранные разрешения</param>
		/// <returns>Разрешения</returns>
		public override List<BDSeriesVideoResolutionFps> GetAvailableResolutions(List<string> selectedResolutions)
		{
			// Returns the options for the profile at position selectedResolutions.Count, given the
			// descriptions already picked for the positions before it. Example: with combinations
			// "720p30,d130" and "720p30,vga30", an empty selection takes position 0 of both. A
			// selection of "720p30" matches both and yields their second descriptions, d130 and
			// vga30.
			int equalsResolutionCount = 0;
			var availableResolutions = new List<BDSeriesVideoResolutionFps>();
			foreach (MultyStreamDescriptionItem msd in this.MultyStreamDescriptions)
			{
				// Reset for each combination; a combination qualifies only if every
				// already-selected position matches.
				equalsResolutionCount = 0;
				// Precondition: each combination must hold more descriptions than
				// selectedResolutions has entries, because positions 0 through Count are indexed.
				// An empty selection skips this loop, so every combination qualifies.
				for (int i = 0; i < selectedResolutions.Count; i++)
				{
					// This is a substring test, not equality: the description name only has to
					// contain the selected text.
					if (msd.ResolutionDescriptions[i].Name.Contains(selectedResolutions[i]))
					{
						equalsResolutionCount++;
					}
				}

				if (equalsResolutionCount == selectedResolutions.Count)
				{
					// Takes the description at the next free position, the one for the profile now
					// being filled.
					var availableResolution = msd.ResolutionDescriptions[selectedResolutions.Count];
					// Keeps first-seen order and drops repeats, as judged by the element type's
					// Equals, so the two 720p30 descriptions in the example above collapse to one
					// only if Equals treats them as equal.
					if (!availableResolutions.Contains(availableResolution))
					{
						availableResolutions.Add(availableResolution);
					}
				}
			}

			// Empty when no combination matches the selection or when MultyStreamDescriptions
			// holds nothing.
			return availableResolutions;
		}

		/// <summary>
		/// Обновляет списки доступных разрешений профилей
		/// </summary>
		/// <param name="profilesToUpdate">Список профилей для обновления</param>
		/// <returns>Удалось ли обновить разрешения</returns>
		public override bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profilesToUpdate)
		{
			// Set only when some enabled profile's resolution had to be replaced; the result stays
			// false when every chosen resolution was still allowed.
			bool isUpdated = false;
			// Descriptions chosen by enabled profiles so far, in profile order; its length is the
			// position the next enabled profile is matched at.
			List<string> resolutions = new List<string>();
			// Cast throws InvalidCastException if any profile is not a BDProfileInfo. ToList lets
			// the same list serve both the stream-mode query and the loop.
			var bdProfiles = profilesToUpdate.Cast<BDProfileInfo>().ToList();
			// Runs before the loop, so the base class gets the stream mode implied by all profiles
			// before GetAvailableResolutions reads MultyStreamDescriptions.
			UpdateMultyStreamDescriptionsByStreamType(BDProfileInfo.GetAvailableStreamType(bdProfiles));

			foreach (var profile in bdProfiles)
			{
				// Disabled profiles are skipped entirely: they get no new options and take no
				// position, so the next enabled profile is matched at the position they would have
				// used.
				if (profile.IsEnable)
				{
					var availableResolutions = GetAvailableResolutions(resolutions);
					// The profile's option list is replaced, not merged, and Cast<VideoResolution>
					// requires every item to be a VideoResolution.
					profile.AvailableResolutions = availableResolutions.Cast<VideoResolution>().ToList();
					var availableDescriptions = availableResolutions.Select(r => r.Name).ToList();
					// With no matching combination, the profile keeps its current resolution and
					// nothing is appended, so the next enabled profile is matched at the same
					// position.
					if (availableDescriptions.Count > 0)
					{
						// Exact membership test on the names, unlike the substring test inside
						// GetAvailableResolutions.
						if (!availableDescriptions.Contains(profile.ResolutionDescription))
						{
							// Falls back to the first option in combination order, at that
							// option's maximum frame rate.
							profile.Resolution = profile.AvailableResolutions.First();
							profile.FrameRate = ((BDSeriesVideoResolutionFps)profile.Resolution).MaxFrameRate;
							isUpdated = true;
						}

						// Appended after the possible reset, so later enabled profiles are
						// constrained by this profile's final choice.
						resolutions.Add(profile.ResolutionDescription);
					}

					// Runs for every enabled profile, even one with no options. Minimum and
					// maximum frame rate are both pinned to the selected resolution's
					// MaxFrameRate. The cast throws if Resolution is not a
					// BDSeriesVideoResolutionFps.
					profile.MaxFramerate = profile.MinFramerate = ((BDSeriesVideoResolutionFps)profile.Resolution).MaxFrameRate;
				}
			}

			return isUpdated;
		}

		/// <summary>
		/// Опрашивает камеру на возможные режимы работы профилей
		/// </summary>
		/// <returns>Возможные режимы работы профилей</returns>
		private string[] GetAvailableResolution()
        {
            // Stays an empty array, never null, when no branch matches, for example
            // DualSecondMpeg4 for any group other than BD3070, or a group value none of the
            // branches names.
            string[] availableVideoformats = new string[] { };
            // This is the NTSC branch, whose entries end in 30 or 15. An entry is one format for a
            // single stream or two formats joined by a comma for a pair.
            if (this.TvSystemIndex == 1)
            {
                switch (this.streamType)
                {
                    case StreamType.SingleMjpeg:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "1080p15", "sxga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                // BD75_5Group gets the same two comma-joined pairs in every stream
                                // mode and under both TV branches.
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                // Within this group, the two listed models get a third entry; the
                                // rest of the group gets only the first two.
                                if (this.deviceModel.In(new[] { "BD4070", "BD4070DH" }))
                                {
                                    availableVideoformats = new[] { "1080p15", "sxga30", "720p30" };
                                }
                                else
                                {
                                    availableVideoformats = new[] { "1080p15", "sxga30" };
                                }
                            }
                            else if (this.groupCamera == GroupCamera.BD4070GroupHighFps)
                            {
                                availableVideoformats = new[] { "1080p30", "sxga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga15", "720p30", "d130", "vga30", "qvga30", "cif30", "qcif30" };
                            }

                            break;
                        }

                    // For each group, the single-stream H.264 lists are identical to the MJPEG
                    // lists above.
                    case StreamType.SingleH264:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "1080p15", "sxga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                if (this.deviceModel.In(new[] { "BD4070", "BD4070DH" }))
                                {
                                    availableVideoformats = new[] { "1080p15", "sxga30", "720p30" };
                                }
                                else
                                {
                                    availableVideoformats = new[] { "1080p15", "sxga30" };
                                }
                            }
                            else if (this.groupCamera == GroupCamera.BD4070GroupHighFps)
                            {
                                availableVideoformats = new[] { "1080p30", "sxga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga15", "720p30", "d130", "vga30", "qvga30", "cif30", "qcif30" };
                            }

                            break;
                        }

                    // Dual lists pair a first-stream format with a second-stream format; the two
                    // four-profile groups share one list.
                    case StreamType.Dual:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "720p30,d130", "720p30,vga30", "720p30,cif30", "720p30,qvga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera.In(new[] { GroupCamera.BD4070Group, GroupCamera.BD4070GroupHighFps }))
                            {
                                availableVideoformats = new[] { "720p30,d130", "720p30,cif30", "720p30,vga30", "720p30,qvga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga15,d115", "quadvga15,vga15", "quadvga15,qvga15", "quadvga15,cif15", "quadvga15,qcif15", "720p15,720p15", "720p15,d130", "720p15,vga30", "720p15,qvga30", "720p15,cif30", "720p15,qcif30", "d130,d130", "d130,vga30", "d130,qvga30", "d130,cif30", "d130,qcif30", "vga30,d130", "vga30,vga30", "vga30,qvga30", "vga30,cif30", "vga30,qcif30", "qvga30,d130", "qvga30,vga30", "qvga30,qvga30", "qvga30,cif30", "qvga30,qcif30", "cif30,d130", "cif30,vga30", "cif30,qvga30", "cif30,cif30", "cif30,qcif30", "qcif30,d130", "qcif30,vga30", "qcif30,qvga30", "qcif30,cif30", "qcif30,qcif30" };
                            }

                            break;
                        }

                    // Only BD3070 has combinations for this mode; other groups keep the empty
                    // array.
                    case StreamType.DualSecondMpeg4:
                        {
                            if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga15,quadvga15", "720p30,720p30", "720p30,d130", "720p30,vga30", "720p30,qvga30", "720p30,cif30", "720p30,qcif30", "d130,720p30", "d130,d130", "d130,vga30", "d130,qvga30", "d130,cif30", "d130,qcif30", "vga30,720p30", "vga30,d130", "vga30,vga30", "vga30,qvga30", "vga30,cif30", "vga30,qcif30", "qvga30,720p30", "qvga30,d130", "qvga30,vga30", "qvga30,qvga30", "qvga30,cif30", "qvga30,qcif30", "cif30,720p30", "cif30,d130", "cif30,vga30", "cif30,qvga30", "cif30,cif30", "cif30,qcif30", "qcif30,720p30", "qcif30,d130", "qcif30,vga30", "qcif30,qvga30", "qcif30,cif30", "qcif30,qcif30" };
                            }

                            break;
                        }

                    // For BD2070Group and the four-profile groups, this is the Dual list with a
                    // leading equal-format pair, such as "720p30,720p30", added.
                    case StreamType.DualSecondMjpeg:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "720p30,720p30", "720p30,d130", "720p30,vga30", "720p30,cif30", "720p30,qvga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera.In(new[] { GroupCamera.BD4070Group, GroupCamera.BD4070GroupHighFps }))
                            {
                                availableVideoformats = new[] { "720p30,720p30", "720p30,d130", "720p30,cif30", "720p30,vga30", "720p30,qvga30" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga15,quadvga15", "720p30,720p30", "720p30,d130", "720p30,vga30", "720p30,qvga30", "720p30,cif30", "720p30,qcif30", "d130,720p30", "d130,d130", "d130,vga30", "d130,qvga30", "d130,cif30", "d130,qcif30", "vga30,720p30", "vga30,d130", "vga30,vga30", "vga30,qvga30", "vga30,cif30", "vga30,qcif30", "qvga30,720p30", "qvga30,d130", "qvga30,vga30", "qvga30,qvga30", "qvga30,cif30", "qvga30,qcif30", "cif30,720p30", "cif30,d130", "cif30,vga30", "cif30,qvga30", "cif30,cif30", "cif30,qcif30", "qcif30,720p30", "qcif30,d130", "qcif30,vga30", "qcif30,qvga30", "qcif30,cif30", "qcif30,qcif30" };
                            }

                            break;
                        }
                }
            }
            else
            {
                // Branch for every standard other than NTSC. Its lists mostly follow the NTSC
                // ones, with 25 in place of 30 and 12 in place of 15.
                switch (this.streamType)
                {
                    case StreamType.SingleMjpeg:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "1080p12", "sxga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                // Under this branch, every BD4070Group model gets all three
                                // entries, with no per-model check.
                                availableVideoformats = new[] { "1080p12", "sxga25", "720p25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                if (this.deviceModel.In(new[] { "BD4070", "BD4070DH" }))
                                {
                                    availableVideoformats = new[] { "1080p12", "sxga25", "720p25" };
                                }
                                else
                                {
                                    availableVideoformats = new[] { "1080p12", "sxga25" };
                                }
                            }
                            else if (this.groupCamera == GroupCamera.BD4070GroupHighFps)
                            {
                                availableVideoformats = new[] { "1080p25", "sxga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga12", "720p25", "d125", "vga25", "qvga25", "cif25", "qcif25" };
                            }

                            break;
                        }

                    case StreamType.SingleH264:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "1080p12", "sxga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                // As for MJPEG in this branch, every BD4070Group model gets all
                                // three entries.
                                availableVideoformats = new[] { "1080p12", "sxga25", "720p25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD4070Group)
                            {
                                if (this.deviceModel.In(new[] { "BD4070", "BD4070DH" }))
                                {
                                    availableVideoformats = new[] { "1080p12", "sxga25", "720p25" };
                                }
                                else
                                {
                                    availableVideoformats = new[] { "1080p12", "sxga25" };
                                }
                            }
                            else if (this.groupCamera == GroupCamera.BD4070GroupHighFps)
                            {
                                availableVideoformats = new[] { "1080p25", "sxga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga12", "720p25", "d125", "vga25", "qvga25", "cif25", "qcif25" };
                            }

                            break;
                        }

                    case StreamType.Dual:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "720p25,d125", "720p25,vga25", "720p25,cif25", "720p25,qvga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera.In(new[] { GroupCamera.BD4070Group, GroupCamera.BD4070GroupHighFps }))
                            {
                                availableVideoformats = new[] { "720p25,d125", "720p25,cif25", "720p25,vga25", "720p25,qvga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga12,d112", "quadvga12,vga12", "quadvga12,qvga12", "quadvga12,cif12", "quadvga12,qcif12", "720p12,720p12", "720p12,d125", "720p12,vga25", "720p12,qvga25", "720p12,cif25", "720p12,qcif25", "d125,d125", "d125,vga25", "d125,qvga25", "d125,cif25", "d125,qcif25", "vga25,d125", "vga25,vga25", "vga25,qvga25", "vga25,cif25", "vga25,qcif25", "qvga25,d125", "qvga25,vga25", "qvga25,qvga25", "qvga25,cif25", "qvga25,qcif25", "cif25,d125", "cif25,vga25", "cif25,qvga25", "cif25,cif25", "cif25,qcif25", "qcif25,d125", "qcif25,vga25", "qcif25,qvga25", "qcif25,cif25", "qcif25,qcif25" };
                            }

                            break;
                        }

                    case StreamType.DualSecondMpeg4:
                        {
                            if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga12,quadvga12", "720p25,720p25", "720p25,d125", "720p25,vga25", "720p25,qvga25", "720p25,cif25", "720p25,qcif25", "d125,720p25", "d125,d125", "d125,vga25", "d125,qvga25", "d125,cif25", "d125,qcif25", "vga25,720p25", "vga25,d125", "vga25,vga25", "vga25,qvga25", "vga25,cif25", "vga25,qcif25", "qvga25,720p25", "qvga25,d125", "qvga25,vga25", "qvga25,qvga25", "qvga25,cif25", "qvga25,qcif25", "cif25,720p25", "cif25,d125", "cif25,vga25", "cif25,qvga25", "cif25,cif25", "cif25,qcif25", "qcif25,720p25", "qcif25,d125", "qcif25,vga25", "qcif25,qvga25", "qcif25,cif25", "qcif25,qcif25" };
                            }

                            break;
                        }

                    case StreamType.DualSecondMjpeg:
                        {
                            if (this.groupCamera == GroupCamera.BD2070Group)
                            {
                                availableVideoformats = new[] { "720p25,720p25", "720p25,d125", "720p25,vga25", "720p25,cif25", "720p25,qvga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD75_5Group)
                            {
                                availableVideoformats = new[] { "d125,d125", "d125,cif25" };
                            }
                            else if (this.groupCamera.In(new[] { GroupCamera.BD4070Group, GroupCamera.BD4070GroupHighFps }))
                            {
                                availableVideoformats = new[] { "720p25,720p25", "720p25,d125", "720p25,cif25", "720p25,vga25", "720p25,qvga25" };
                            }
                            else if (this.groupCamera == GroupCamera.BD3070)
                            {
                                availableVideoformats = new[] { "quadvga12,quadvga12", "720p25,720p25", "720p25,d125", "720p25,vga25", "720p25,qvga25", "720p25,cif25", "720p25,qcif25", "d125,720p25", "d125,d125", "d125,vga25", "d125,qvga25", "d125,cif25", "d125,qcif25", "vga25,720p25", "vga25,d125", "vga25,vga25", "vga25,qvga25", "vga25,cif25", "vga25,qcif25", "qvga25,720p25", "qvga25,d125", "qvga25,vga25", "qvga25,qvga25", "qvga25,cif25", "qvga25,qcif25", "cif25,720p25", "cif25,d125", "cif25,vga25", "cif25,qvga25", "cif25,cif25", "cif25,qcif25", "qcif25,720p25", "qcif25,d125", "qcif25,vga25", "qcif25,qvga25", "qcif25,cif25", "qcif25,qcif25" };
                            }

                            break;
                        }
                }
            }

            // Each call evaluates a fresh array initializer, so the caller owns the returned
            // array.
            return availableVideoformats;
        }

		/// <summary>
		/// Получает возможные комбинации разрешения для выбранного тип режима работы видеопотоков
		/// </summary>
		/// <returns>Возможные комбинации разрешения</returns>
		protected override List<MultyStreamDescriptionItem> GetResolutionsForStreamType(StreamType type)
		{
			// Stores the mode first because GetAvailableResolution reads the field, not a
			// parameter. The new mode stays in effect, so later reads of
			// MultyStreamDescriptionsPortrate return lists for it.
			this.streamType = type;
			var multyStreamDescriptionsPortrait = new List<MultyStreamDescriptionItem>();
			string[] formats = this.GetAvailableResolution();
			// Same wrapping as MultyStreamDescriptionsPortrate: one item per combination string,
			// built with the current TV standard.
			for (int i = 0; i < formats.Count(); i++)
			{
				multyStreamDescriptionsPortrait.Add(new MultyStreamDescriptionItem(formats[i], this.tvSystem));
			}

			return multyStreamDescriptionsPortrait;
		}
	}
}
