/*
 * Manages a camera's license plate list through CGI requests, building a new request from the
 * camera's connection string and network timeouts for each call. The batch add, edit and delete
 * methods check their input and then handle the items one at a time in order, awaiting each before
 * the next. A failure or cancellation therefore stops partway, and earlier items are already
 * applied. Clear and list act on the whole list in a single request. The allowed characters and
 * length bounds are exposed for callers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    public class LicensePlatesManager : BaseSettingsManager, ILicensePlatesManager
    {
        /// <summary>
        /// Each read allocates a new array holding the digits 0 to 9 and then the capital letters A
        /// to Z, 36 characters, so a caller that changes it affects no one else.
        /// </summary>
        public char[] NumberValidCharacters => new char[]
                                {
                            '0', '1', '2',
                            '3', '4', '5',
                            '6', '7', '8',
                            '9', 'A', 'B',
                            'C', 'D', 'E',
                            'F', 'G', 'H',
                            'I', 'J', 'K',
                            'L', 'M', 'N',
                            'O', 'P', 'Q',
                            'R', 'S', 'T',
                            'U', 'V', 'W',
                            'X', 'Y', 'Z'
                                };

        /// <summary>
        /// Bounds on plate number length are 4 and 10 characters.
        /// </summary>
        public int NumberMinimalCountCharacters => 4;
        public int NumberMaximumCountCharacters => 10;

        public LicensePlatesManager(BSeriesBaseCamera camera)
            : base(camera)
        { }


        public async Task AddLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            var lnprCgiRequest = new LnprCgiRequest(camera.conString, camera.NetworkTimeouts);
            await lnprCgiRequest.AddLicensePlateSettingsAsync(set, token).ConfigureAwait(false);
        }

        public async Task AddLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default(CancellationToken))
        {
            if (sets == null)
            {
                throw new ArgumentNullException(nameof(sets));
            }
            // An empty sequence is rejected as invalid rather than treated as a no-op. The
            // sequence is enumerated here and again by the loop, so a lazily built sequence runs
            // twice.
            if (!sets.Any())
            {
                throw new ArgumentInvalidException(nameof(sets));
            }

            foreach (var item in sets)
            {
                // Cancellation is checked before each item. With three items, a cancellation
                // requested after the first finishes leaves that plate added and sends neither of
                // the others.
                token.ThrowIfCancellationRequested();

                await AddLicensePlateSettingsAsync(item, token).ConfigureAwait(false);
            }
        }

        public async Task EditLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            var lnprCgiRequest = new LnprCgiRequest(camera.conString, camera.NetworkTimeouts);
            await lnprCgiRequest.EditLicensePlateSettingsAsync(set, token).ConfigureAwait(false);
        }

        public async Task EditLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default(CancellationToken))
        {
            if (sets == null)
            {
                throw new ArgumentNullException(nameof(sets));
            }
            // Same null and empty checks as the add batch, with the same item-by-item order.
            if (!sets.Any())
            {
                throw new ArgumentInvalidException(nameof(sets));
            }

            foreach (var item in sets)
            {
                token.ThrowIfCancellationRequested();

                await EditLicensePlateSettingsAsync(item, token).ConfigureAwait(false);
            }
        }

        public async Task DeleteLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            var lnprCgiRequest = new LnprCgiRequest(camera.conString, camera.NetworkTimeouts);
            await lnprCgiRequest.DeleteLicensePlateSettingsAsync(set, token).ConfigureAwait(false);
        }

        public async Task DeleteLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default(CancellationToken))
        {
            if (sets == null)
            {
                throw new ArgumentNullException(nameof(sets));
            }
            // Same checks again, so deleting an empty sequence throws rather than doing nothing.
            if (!sets.Any())
            {
                throw new ArgumentInvalidException(nameof(sets));
            }

            foreach (var item in sets)
            {
                token.ThrowIfCancellationRequested();

                await DeleteLicensePlateSettingsAsync(item, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes all entries in one request instead of deleting them one by one.
        /// </summary>
        public async Task ClearLicensePlatesSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            var lnprCgiRequest = new LnprCgiRequest(camera.conString, camera.NetworkTimeouts);
            await lnprCgiRequest.ClearLicensePlateSettingsAsync(token).ConfigureAwait(false);
        }

        public async Task<IEnumerable<LicensePlateSettings>> ListLicensePlatesSettingsAsync(CancellationToken token = default(CancellationToken))
        {   
            var lnprCgiRequest = new LnprCgiRequest(camera.conString, camera.NetworkTimeouts);
            return await lnprCgiRequest.ListLicensePlateSettingsAsync(token).ConfigureAwait(false);
        }
    }
}
