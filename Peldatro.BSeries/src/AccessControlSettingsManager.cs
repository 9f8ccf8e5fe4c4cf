/*
 * Manages the people stored on an access-control camera: adding, editing, looking up, listing and
 * deleting person records by sending TFR requests to the device. The constructor chooses a
 * PersonSettingsRequirements from the camera model and firmware, and every request object that
 * takes one receives it. Each write first checks the person's AccessSettings against the
 * requirements' maximum valid date before anything is sent. Large inputs are split client-side:
 * additions go out in batches of 64, and listings are read in pages of 2000, or 100 when pictures
 * are included, until the device's reported total is covered. Each public call builds a fresh
 * request object from the camera's connection string and network timeouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.BSeries.Support;
using Peldatro.BSeries.TFR;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries
{
    public class AccessControlSettingsManager : BaseSettingsManager, IAccessControlSettingsManager
    {
        /// <summary>
        /// Upper bound on how many persons a single range call may pass, and the highest allowed
        /// starting index when listing.
        /// </summary>
        public int MaxPersonsOnDeviceCount { get; } = 24000;

        /// <summary>
        /// Batch size for bulk additions. Ranges longer than this are sent as several
        /// AddPersonsAsync calls instead of one.
        /// </summary>
        public int MaxAddPersonsPerRequestBase64 { get; } = 64;

        /// <summary>
        /// Chosen once in the constructor and then shared by every request this manager builds.
        /// </summary>
        private PersonSettingsRequirements psRequirements { get; }

        public AccessControlSettingsManager(IAMCamera camera)
            : base(camera)
        {
            // Uses the camera's cached firmware version when it has one, and otherwise parses
            // SysVer from a live GetSysConfig call. A cached version of any type other than
            // TFRFirmwareVersion throws NotSupportedException carrying that type's name, so
            // construction fails for non-TFR firmware.
            TFRFirmwareVersion tfrFW = camera.FirmwareVersion == null
                ? new TFRFirmwareVersion(camera.GetSysConfig().SysVer)
                : (camera.FirmwareVersion as TFRFirmwareVersion) ?? throw new NotSupportedException(camera.FirmwareVersion.GetType().Name);

            psRequirements = PersonSettingsRequirements.Distribute(camera.CamModel, tfrFW);
        }


        #region IAccessControlSettingsManager

        public async Task AddPersonSettingsAsync(PersonSettings person, bool сheckPortraitUnique = true, CancellationToken cancelToken = default)
        {
            if (person == null)
            {
                throw new ArgumentNullException(nameof(person));
            }
            if (person.AccessSettings == null)
            {
                throw new ArgumentNullException(nameof(person.AccessSettings));
            }

            var request = new AddPersonTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);

            // Validation runs before the request is sent, so an invalid date range fails without
            // any device traffic.
            person.AccessSettings.CheckValid(psRequirements.MaxValidDateTime);
            await request.AddPersonAsync(person, сheckPortraitUnique, cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The sequence is enumerated several times (Count, the validation loop, and Skip/Take per
        /// batch), so it must yield the same items in the same order on each pass.
        /// </summary>
        public async Task AddPersonSettingsAsync(IEnumerable<PersonSettings> personRange, bool сheckPortraitUnique = true, CancellationToken cancelToken = default)
        {
            if (personRange == null)
            {
                throw new ArgumentNullException(nameof(personRange));
            }
            // An empty range returns without contacting the device, whereas a range over 24000
            // throws.
            if (personRange.Count() == 0)
            {
                return;
            }
            if (personRange.Count() > MaxPersonsOnDeviceCount)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(personRange), personRange.Count(), 0, MaxPersonsOnDeviceCount);
            }

            // Every person is validated up front, so one bad record rejects the whole range before
            // any batch has been sent.
            foreach (PersonSettings person in personRange)
            {
                if (person.AccessSettings == null)
                {
                    throw new ArgumentNullException(nameof(person.AccessSettings));
                }
                person.AccessSettings.CheckValid(psRequirements.MaxValidDateTime);
            }

            AggregateException exception = null;
            var request = new AddPersonsTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);
            int persCount = personRange.Count();
            // Example: with 150 persons the loop runs at i = 0, 64 and 128, taking 64, 64 and then
            // 150 - 128 = 22 persons. A range of exactly 64 or fewer takes the single-call branch
            // below.
            if (persCount > MaxAddPersonsPerRequestBase64)
            {
                for (int i = 0; i < persCount; i += MaxAddPersonsPerRequestBase64)
                {
                    IEnumerable<PersonSettings> curRange = null;
                    if (persCount - i < MaxAddPersonsPerRequestBase64)
                    {
                        curRange = personRange.Skip(i).Take(persCount - i);
                    }
                    else
                    {
                        curRange = personRange.Skip(i).Take(MaxAddPersonsPerRequestBase64);
                    }

                    try
                    {
                        await request.AddPersonsAsync(curRange, сheckPortraitUnique, cancelToken).ConfigureAwait(false);
                    }
                    catch (CameraParamsSetException ex) when (ex.CheckInnerException(e => e is AggregateException))
                    {
                        var innerAggregateException = ex.InnerException as AggregateException;
                        if (exception == null)
                        {
                            exception = new AggregateException(innerAggregateException.InnerExceptions);
                            continue;
                        }
                        // Builds a flat AggregateException that merges the inner errors of every
                        // failed batch, so the caller receives all per-person failures in one
                        // exception once the loop ends.
                        exception = new AggregateException(exception.InnerExceptions.Concat(innerAggregateException.InnerExceptions));
                    }
                }
                if (exception != null)
                {
                    throw exception;
                }
            }
            else
            {
                await request.AddPersonsAsync(personRange, сheckPortraitUnique, cancelToken).ConfigureAwait(false);
            }
        }

        public async Task UpdatePersonSettingsAsync(PersonSettings person, bool updatePicture = false, bool сheckPortraitUnique = true, CancellationToken cancelToken = default)
        {
            if (person == null)
            {
                throw new ArgumentNullException(nameof(person));
            }
            if (person.AccessSettings == null)
            {
                throw new ArgumentNullException(nameof(person.AccessSettings));
            }

            var request = new EditPersonTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);
            person.AccessSettings.CheckValid(psRequirements.MaxValidDateTime);
            await request.EditPersonAsync(person, сheckPortraitUnique, updatePicture, cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The person's ID decides which path is taken: an existing record is edited and a missing
        /// one is added.
        /// </summary>
        public async Task AddOrUpdatePersonSettingsAsync(PersonSettings person, bool updatePicture = false, bool сheckPortraitUnique = true, CancellationToken cancelToken = default)
        {
            if (person == null)
            {
                throw new ArgumentNullException(nameof(person));
            }
            if (person.AccessSettings == null)
            {
                throw new ArgumentNullException(nameof(person.AccessSettings));
            }

            person.AccessSettings.CheckValid(psRequirements.MaxValidDateTime);
            // The existing picture is fetched only when updatePicture is set. Only whether the
            // result is null is used.
            var oldPerson = await GetPersonSettingsAsync(person.ID, updatePicture, cancelToken).ConfigureAwait(false);
            if (oldPerson != null)
            {
                await UpdatePersonSettingsAsync(person, updatePicture, сheckPortraitUnique, cancelToken).ConfigureAwait(false);
            }
            else
            {
                await AddPersonSettingsAsync(person, сheckPortraitUnique, cancelToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The result is whatever SearchPersonAsync yields. AddOrUpdatePersonSettingsAsync treats
        /// null as meaning no person with that ID.
        /// </summary>
        public async Task<PersonSettings> GetPersonSettingsAsync(int id, bool getPicture = false, CancellationToken cancelToken = default)
        {
            var request = new SearchPersonTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);
            return await request.SearchPersonAsync(id, getPicture, cancelToken).ConfigureAwait(false);
        }

        public async Task RemovePersonSettingsAsync(PersonSettings person, CancellationToken cancelToken = default)
        {
            if (person == null)
            {
                throw new ArgumentNullException(nameof(person));
            }
            if (person.AccessSettings == null)
            {
                throw new ArgumentNullException(nameof(person.AccessSettings));
            }

            // A single person is removed through the range overload, so it follows the same size
            // checks and the same DeletePersonAsync call.
            await RemovePersonSettingsAsync(new PersonSettings[] { person }, cancelToken).ConfigureAwait(false);
        }

        public async Task RemovePersonSettingsAsync(IEnumerable<PersonSettings> personRange, CancellationToken cancelToken = default)
        {
            if (personRange == null)
            {
                throw new ArgumentNullException(nameof(personRange));
            }
            if (personRange.Count() == 0)
            {
                return;
            }
            if (personRange.Count() > MaxPersonsOnDeviceCount)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(personRange), personRange.Count(), 0, MaxPersonsOnDeviceCount);
            }

            var request = new DeletePersonTFRRequest(camera.conString, camera.NetworkTimeouts);
            await request.DeletePersonAsync(personRange, cancelToken).ConfigureAwait(false);
        }

        public async Task RemovePersonSettingsAsync(PersonIdentifierPair targetId, CancellationToken cancelToken = default)
        {
            // A target is rejected only when both IDs are zero or negative, so at least one of
            // InternalID and CustomID must be positive.
            if (targetId.InternalID <= 0 && targetId.CustomID <= 0)
            {
                throw new ArgumentInvalidException(nameof(targetId));
            }

            await RemovePersonSettingsAsync(new List<PersonIdentifierPair>(1) { targetId }, cancelToken).ConfigureAwait(false);
        }

        public async Task RemovePersonSettingsAsync(IEnumerable<PersonIdentifierPair> targetsId, CancellationToken cancelToken = default)
        {
            // Any single invalid pair rejects the whole set before a delete request is sent.
            if (targetsId.Any(t => t.InternalID <= 0 && t.CustomID <= 0))
            {
                throw new ArgumentInvalidException(nameof(targetsId));
            }
            var request = new DeletePersonTFRRequest(camera.conString, camera.NetworkTimeouts);
            await request.DeletePersonByCustomizeIDAsync(targetsId, cancelToken).ConfigureAwait(false);
        }

        public async Task ClearPersonSettingsAsync(CancellationToken cancelToken = default)
        {
            // Lists with the default arguments: full date range, starting at index 0, with count
            // int.MaxValue, meaning every page. The resulting person records are then deleted as
            // one range.
            var personList = await ListPersonSettingsAsync(cancelToken: cancelToken).ConfigureAwait(false);
            if (personList != null && personList.Count() > 0)
            {
                await RemovePersonSettingsAsync(personList, cancelToken).ConfigureAwait(false);
            }
        }


        public async Task<IEnumerable<PersonSettings>> ListPersonSettingsAsync(
            DateTime beginDateTime = default,
            DateTime endDateTime = default,
            int beginIndex = 0,
            int count = int.MaxValue,
            bool getPicture = false,
            CancellationToken cancelToken = default)
        {
            if (beginIndex < 0 || beginIndex > MaxPersonsOnDeviceCount)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(beginIndex), beginIndex, 0, MaxPersonsOnDeviceCount);
            }
            // Because && binds tighter than ||, a count above the page limit is accepted only when
            // it equals int.MaxValue, which stands for reading all pages.
            if (count <= 0 || count > GetMaxPaginationCount(getPicture) && count != int.MaxValue)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(count), count, 1, GetMaxPaginationCount(getPicture));
            }

            // Default dates widen to the full DateTime range. An explicit begin that is not
            // earlier than end throws.
            if (beginDateTime == default)
            {
                beginDateTime = DateTime.MinValue;
            }
            if (endDateTime == default)
            {
                endDateTime = DateTime.MaxValue;
            }
            if (beginDateTime >= endDateTime)
            {
                throw new ArgumentInvalidException(nameof(endDateTime), endDateTime);
            }

            var helper = new SearchPersonListTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);
            if (count == int.MaxValue)
            {
                int maxCountPersonByRequest = GetMaxPaginationCount(getPicture);
                SearchPersonListResult firstSearchResult = new SearchPersonListResult();
                // The first page is requested at beginIndex with the full page size. Its
                // TotalCountPersonsOnDevice decides whether more pages are needed.
                firstSearchResult = await helper.SearchPersonListAsync(beginDateTime, endDateTime, beginIndex, maxCountPersonByRequest, getPicture, cancelToken).ConfigureAwait(false);

                List<PersonSettings> result = new List<PersonSettings>(firstSearchResult.PersonSettings);
                if (firstSearchResult.TotalCountPersonsOnDevice > maxCountPersonByRequest)
                {
                    // Example without pictures, where the page size is 2000: with beginIndex 0 and
                    // a total of 4500, the first call returns 2000, and the loop then requests i =
                    // 2000 and i = 4000 and stops at 6000.
                    for (int i = result.Count + beginIndex; i < firstSearchResult.TotalCountPersonsOnDevice; i += maxCountPersonByRequest)
                    {
                        // Cancellation between pages returns the persons gathered so far instead
                        // of throwing.
                        if (cancelToken.IsCancellationRequested)
                        {
                            return result;
                        }
                        result.AddRange((await helper.SearchPersonListAsync(beginDateTime, endDateTime, i, maxCountPersonByRequest, getPicture, cancelToken).ConfigureAwait(false)).PersonSettings);
                    }
                    return result;
                }
                return result;
            }

            return (await helper.SearchPersonListAsync(beginDateTime, endDateTime, beginIndex, count, getPicture, cancelToken).ConfigureAwait(false)).PersonSettings;
        }

        /// <summary>
        /// Pages through all person IDs with the same scheme as ListPersonSettingsAsync: 2000 per
        /// request starting at 0, continuing until TotalCountPersonsOnDevice is reached. On
        /// cancellation it returns the partial list.
        /// </summary>
        public async Task<IEnumerable<PersonIdentifierPair>> ListPersonIdsAsync(CancellationToken cancelToken = default)
        {
            var helper = new SearchPersonListTFRRequest(camera.conString, camera.NetworkTimeouts, psRequirements);

            DateTime beginDateTime = DateTime.MinValue;
            DateTime endDateTime = DateTime.MaxValue;
            int maxCountPersonByRequest = GetMaxPaginationCount(getPicture: false);
            SearhPersonIDListResult firstResult = await helper.SearhPersonIDListAsync(beginDateTime, endDateTime, 0, maxCountPersonByRequest, cancelToken).ConfigureAwait(false);

            var result = new List<PersonIdentifierPair>(firstResult.PersonIDs);
            if (firstResult.TotalCountPersonsOnDevice > maxCountPersonByRequest)
            {
                for (int i = result.Count; i < firstResult.TotalCountPersonsOnDevice; i += maxCountPersonByRequest)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return result;
                    }
                    result.AddRange((await helper.SearhPersonIDListAsync(beginDateTime, endDateTime, i, maxCountPersonByRequest, cancelToken).ConfigureAwait(false)).PersonIDs);
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Page size for listing requests: 2000 records without pictures, 100 with pictures.
        /// </summary>
        public int GetMaxPaginationCount(bool getPicture)
        {
            return !getPicture ? 2000 : 100;
        }
        #endregion
    }
}
