/*
 * Keeps a device's list of video profiles together with an optional working copy for editing, and
 * picks the profile in use. The accepted list backs enumeration, indexing and the lookup helpers.
 * EditingProfiles hands out clones, which AcceptChanges swaps in and RejectChanges drops. Current
 * is resolved lazily on first read, trying the search parameters, then the connection's profile
 * key, then the first enabled profile, and it writes the chosen key back into ConString. Range
 * updates and resets are delegated to the ISettingsRangeUpdater, and the search, bitrate and
 * switching methods are virtual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Класс управления профилями
    /// </summary>
    [Serializable]
    public class DeviceProfiles : IEnumerable<VideoProfileInfo>, ICloneable
    {
        protected ConString conString;
        protected List<VideoProfileInfo> profiles;
        /// <summary>
        /// Null until EditingProfiles is first read and again after AcceptChanges; RejectChanges
        /// and Clear empty it but keep the list object.
        /// </summary>
        protected List<VideoProfileInfo> editingProfiles;
        protected ISettingsRangeUpdater settingsRange;
        /// <summary>
        /// Null means the working profile is not yet resolved; the Current getter fills it lazily.
        /// </summary>
        protected VideoProfileInfo current;
        /// <summary>
        /// Optional; when set, it is tried first whenever Current is resolved.
        /// </summary>
        protected ProfileInfoSearchParams profileSearchParams;

        public ConString ConString
        {
            get { return conString; }
            set
            {
                // Replacing the connection drops the cached Current, so the next read of Current
                // resolves again against the new connection's ProfileKey.
                conString = value;
                current = default(VideoProfileInfo);
            }
        }

        /// <summary>
        /// The backing delegate is excluded from serialization, so a deserialized instance starts
        /// with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event Action CurrentProfileChanged;

        public virtual ISettingsRangeUpdater SettingsRange
        {
            get { return settingsRange; }
            set { settingsRange = value; }
        }

        /// <summary>
        /// Текущий рабочий профиль 
        /// </summary>
        public VideoProfileInfo Current
        {
            get
            {
                // Resolution runs only while nothing is cached; afterwards the same instance is
                // returned, and lazy resolution never raises CurrentProfileChanged.
                if (default == current)
                {
                    if (default != profileSearchParams)
                    {
                        current = FindProfileByParameters(profileSearchParams);
                    }

                    // A search match that is disabled is discarded here. GetProfileByKey falls
                    // back to the first profile when the key is missing, and that profile may
                    // itself be disabled, hence the next check.
                    if(null == current || !current.IsEnable)
                    {
                        current = !string.IsNullOrWhiteSpace(ConString?.ProfileKey)
                            ? GetProfileByKey(ConString.ProfileKey)
                            : GetProfileByKey(ProfileInfo.DefaultProfileKey);
                    }

                    // Last resort is the first enabled profile; if none is enabled, current
                    // becomes null and resolution is retried on the next read.
                    if (null == current || !current.IsEnable)
                    {
                        current = profiles.FirstOrDefault(p => p.IsEnable);
                    }

                    if (null != current)
                    {
                        if (ConString != null)
                        {
                            // The resolved key is written back so the connection records which
                            // profile is in use.
                            ConString.ProfileKey = current.ProfileKey;
                        }
                        if( log.IsDebugEnabled )
                        {
                            log.DebugFormat( LogMessages.Log_ProfileIsUsed, ConString?.Host, current.GetDetailedInformation() );
                        }
                    }

                    return current;
                }

                return current;
            }
            set
            {
                // Assigning the same instance does nothing, so the event fires only on a real
                // change, including a change to null.
                if (ReferenceEquals(current, value))
                {
                    return;
                }

                current = value;

                if( null != current )
                {
                    if( log.IsDebugEnabled )
                    {
                        log.DebugFormat(LogMessages.Log_ProfileIsUsed, ConString?.Host, current.GetDetailedInformation());
                    }
                    if (ConString != null)
                    {
                        ConString.ProfileKey = current.ProfileKey;
                    }
                }

                CurrentProfileChanged?.Invoke();
            }
        }

        /// <summary>
        /// Список локальных профилей для редактирования 
        /// </summary>
        public List<VideoProfileInfo> EditingProfiles
        {
            get
            {
                if (null == editingProfiles)
                {
                    // Если null - стуктура не инициализирована и обращение к настройкам ещё не выполнялось
                    editingProfiles = new List<VideoProfileInfo>();
                }

                // An empty list is refilled with clones of the accepted profiles, so after
                // RejectChanges the next read starts again from the accepted state. Edits go to
                // these clones and leave profiles untouched until AcceptChanges.
                if (editingProfiles.Count == 0)
                {
                    foreach (var profile in profiles)
                    {
                        editingProfiles.Add((VideoProfileInfo)profile.Clone());
                    }
                }

                return editingProfiles;
            }
            set
            {
                // Null or empty values are ignored. A different non-empty list replaces the
                // current one, and the old list object is emptied first, which is visible to
                // anyone still holding it.
                if (null != value && value.Count > 0)
                {
                    if (null != editingProfiles && editingProfiles.Count > 0 && !ReferenceEquals(editingProfiles, value))
                    {
                        editingProfiles.Clear();
                    }

                    editingProfiles = value;
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceProfiles()
        {
            profiles = new List<VideoProfileInfo>();
        }

        public DeviceProfiles( ConString conStr, ProfileInfoSearchParams searchParams = null )
            : this()
        {
            ConString = conStr;
            profileSearchParams = searchParams;
        }

        /// <summary>
        /// Поиск профиля по ключу
        /// </summary>
        /// <param name="pKey">Ключ профиля</param>
        /// <returns>Найденный профиль или первый если не найдено соответствий</returns>
        public VideoProfileInfo GetProfileByKey(string pKey)
        {
            for (int i = 0; i < profiles.Count; i++)
            {
                if (profiles[i].ProfileKey == pKey)
                {
                    return profiles[i];
                }
            }
            // When no key matches, the first profile is returned, and an empty list yields null,
            // so a non-null result does not prove the key exists.
            return profiles.FirstOrDefault();
        }

        /// <summary>
        /// Обновление списка профилей с учётом каждого локального профиля из списка временных профилей
        /// </summary>
        /// <remarks>
        /// Если количество профилей в списке профилей по умолчанию равно количеству временных профилей,
        /// то списком для редактирования становится список локальных профилей
        /// </remarks>
        public void AcceptChanges()
        {
            // Edits are applied only when the working copy has as many profiles as the accepted
            // list, for example 3 and 3; with 3 against 2 the edits are discarded. The old list
            // object is emptied before the working list takes its place.
            if (null != editingProfiles && editingProfiles.Count == profiles.Count)
            {
                profiles.Clear();
                profiles = editingProfiles;
            }
            // In both cases the working copy is dropped, so the next EditingProfiles read clones
            // the new accepted list.
            editingProfiles = null;
        }

        public void RejectChanges()
        {
            // The list object is kept but emptied, which makes the EditingProfiles getter copy
            // again from profiles.
            editingProfiles?.Clear();
        }

        /// <summary>
        /// Обновление максимальной частоты кадров для всех профилей
        /// </summary>
        public bool UpdateMaxFrameRates(bool updateCopy = false)
        {
            if (null != settingsRange)
            {
                // The field is read rather than the property, so the working copy is used only if
                // it already exists and has items; otherwise the accepted profiles are updated.
                // Without a range updater the method returns false.
                if (updateCopy && null != editingProfiles && editingProfiles.Count > 0)
                {
                    return settingsRange.UpdateMaxFrameRate(editingProfiles);
                }
                return settingsRange.UpdateMaxFrameRate(profiles);
            }
            return false;
        }

        public bool UpdateAvailableResolutions(bool updateCopy = false)
        {
            if (null != settingsRange)
            {
                // Same choice of target list as UpdateMaxFrameRates.
                if (updateCopy && null != editingProfiles && editingProfiles.Count > 0)
                {
                    return settingsRange.UpdateAvailableResolutions(editingProfiles);
                }
                else
                {
                    return settingsRange.UpdateAvailableResolutions(profiles);
                }
            }
            return false;
        }

        /// <summary>
        /// Согласовать ограничения провала битрейа со значениями в камере для всех профилей
        /// </summary>
        /// <remarks>
        /// Метод не вызывает проверку и запись профилей в камеру.
        /// </remarks>
        public virtual bool RegulateBitrateLimits()
        {
            // Virtual hook; this base version changes nothing and returns false.
            return false;
        }

        /// <summary>
        /// Сброс настроек в профилях
        /// </summary>
        public void ResetToDefault()
        {
            // Only the working copy is reset; nothing happens when it is null or empty, or when no
            // range updater is set.
            if (null != editingProfiles && editingProfiles.Count > 0)
            {
                settingsRange?.ResetToDefault(editingProfiles);
            }
        }

        public virtual VideoProfileInfo FindProfileByParameters(ProfileInfoSearchParams parameters, bool matchAllParameters = false)
        {
            if (null == parameters)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Profiles arrive ordered by their matched priority sum, highest first; the ordering
            // is stable, so on a tie the earlier profile in the list wins.
            var firstProfile = GetAvailableProfilesDsc(parameters).FirstOrDefault();

            if( null != firstProfile )
            {
                uint matchedSumPriority = firstProfile.GetSumPriorityFieldsByParameters(parameters);
                // A sum of 0 means no parameter matched, so no profile is returned. With
                // matchAllParameters the best match must cover every parameter: if the parameters
                // sum to 7 and the best profile matches 5, the result is null, while without the
                // flag that profile is returned.
                if( 0 != matchedSumPriority )
                {
                    if( matchAllParameters )
                    {
                        uint sumAllPriority = parameters.GetSumPriorityFields();
                        if (matchedSumPriority != sumAllPriority)
                        {
                            firstProfile = null;
                        }
                    }
                }
                else
                {
                    firstProfile = null;
                }
            }

            if (log.IsDebugEnabled)
            {
                if(null == firstProfile)
                {
                    log.DebugFormat(LogMessages.Log_ProfileNotFound, ConString?.HttpHost);
                }
                else
                {
                    log.DebugFormat(LogMessages.Log_ProfileFound, ConString?.HttpHost, firstProfile.GetDetailedInformation());
                }
            }

            return firstProfile;
        }

        /// <summary>
        /// FindProfileByParameters takes the first element of this sequence, so an override decides
        /// both the candidates and their order.
        /// </summary>
        protected virtual IOrderedEnumerable<VideoProfileInfo> GetAvailableProfilesDsc(ProfileInfoSearchParams parameters)
        {
            return profiles.OrderByDescending(itemProfile => itemProfile.GetSumPriorityFieldsByParameters(parameters));
        }

        /// <summary>
        /// Virtual hook; this base version always returns false.
        /// </summary>
        public virtual bool ValidateProfilesSwitching(VideoProfileInfo profile)
        {
            return false;
        }

        #region Реализация интерфейса IEnumerable<VideoProfileInfo>
        /// <summary>
        /// Получить итератор
        /// </summary>
        /// <returns>Итератор</returns>
        public IEnumerator<VideoProfileInfo> GetEnumerator()
        {
            return profiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return profiles.GetEnumerator();
        }
        #endregion

        #region Методы для упрощения управления набором профилей
        /// <summary>
        /// Кол-во профилей
        /// </summary>
        public int Count
        {
            get
            {
                if (null == profiles)
                {
                    return 0;
                }
                return profiles.Count;
            }
        }

        /// <summary>
        /// Добавление профиля в структуру
        /// </summary>
        /// <param name="item">Добавляемый профиль</param>
        public void Add(VideoProfileInfo item)
        {
            profiles.Add(item);
        }

        /// <summary>
        /// Вставка профиля в структуру
        /// </summary>
        /// <param name="index">Индекс для вставки</param>
        /// <param name="item">Вставляемый профиль</param>
        public void Insert(int index, VideoProfileInfo item)
        {
            profiles.Insert(index, item);
        }

        /// <summary>
        /// Очистка структуры
        /// </summary>
        public void Clear()
        {
            // Resetting current makes the next read of Current resolve again against whatever
            // profiles are added later.
            profiles.Clear();
            editingProfiles?.Clear();
            current = default(VideoProfileInfo);
        }

        /// <summary>
        /// Получение профиля по индексу
        /// </summary>
        /// <param name="index">индекс</param>
        /// <returns>профиль</returns>
        public VideoProfileInfo this[int index]
        {
            get { return profiles[index]; }
            set { profiles[index] = value; }
        }

        /// <summary>
        /// Поиск в списке профилей с использованием предиката
        /// </summary>
        /// <param name="match">предикат</param>
        /// <returns>профиль, удовлетворяющий предикату</returns>
        public VideoProfileInfo Find(Predicate<VideoProfileInfo> match)
        {
            return profiles.Find(match);
        }

        /// <summary>
        /// Получение кол-ва вохождений в список профилей с использованием предиката
        /// </summary>
        /// <param name="predicate">предикат</param>
        /// <returns>кол-во вхождений</returns>
        public int GetNumber(Func<VideoProfileInfo, bool> predicate)
        {
            return profiles.Count(predicate);
        }

        public bool Any(Func<VideoProfileInfo, bool> predicate)
        {
            return profiles.Any(predicate);
        }

        public IEnumerable<VideoProfileInfo> Where(Func<VideoProfileInfo, bool> predicate)
        {
            return profiles.Where(predicate);
        }

        public VideoProfileInfo FirstOrDefault(Func<VideoProfileInfo, bool> predicate)
        {
            return profiles.FirstOrDefault(predicate);
        }

        public VideoProfileInfo First(Func<VideoProfileInfo, bool> predicate)
        {
            return profiles.First(predicate);
        }
        #endregion

        public object Clone()
        {
            // The clone gets the same ConString object and range updater, so setting Current on
            // the clone also writes ProfileKey into the connection the original uses.
            var cloned = new DeviceProfiles(ConString, this.profileSearchParams);
            cloned.SettingsRange = this.settingsRange;
            if (null != profiles)
            {
                cloned.profiles = profiles.DeepClone();
                if (null != current)
                {
                    // Current is located again by ProfileKey among the cloned profiles, so it
                    // points into the clone's own list; if the key is not found it stays null and
                    // is resolved on first read. The working copy is not carried over.
                    cloned.current = cloned.profiles.Find((clonedCurent) => clonedCurent.ProfileKey == current.ProfileKey);
                }
            }
            return cloned;
        }

        /// <summary>
        /// Shared by all instances; debug output is guarded by IsDebugEnabled, so detailed profile
        /// text is built only when it will be logged.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
