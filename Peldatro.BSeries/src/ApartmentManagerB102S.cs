/*
 * Manages apartment records on a device whose valid apartment numbers are derived from commutation
 * matrices rather than fixed limits. Most methods first compute the valid range from the common
 * options and the matrices, then check arguments against it before sending an
 * ApartmentsCgiRequest. Each call builds new request objects, so nothing is cached and the range
 * is read from the device again whenever it is needed. When a single-apartment or clear request
 * fails with HTTP 400, the private helpers read the range again; if the number lies outside it,
 * they replace the error with a range exception that carries the limits.
 */
using System;
using System.Collections.Generic;
using VideoSource;
using Peldatro.Camera;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    public class ApartmentManagerB102S : BaseSettingsManager, IApartmentManager
    {
        #region Constructor

        public ApartmentManagerB102S(BSeriesBaseCamera camera) : base(camera)
        {
        }

        #endregion

        #region IApartmentManager implementation

        /// <summary>
        /// Scans every cell of the first AdaptersCount matrices, or fewer if the device returns
        /// fewer, and keeps the smallest and largest values. Example: two adapters with matrices
        /// {{1,2},{3,4}} and {{5,6}} give min 1 and max 6. With no adapters both outputs are 0,
        /// which ListApartmentOptions treats as having no apartments. If adapters exist but no cell
        /// is scanned, min stays int.MaxValue and max stays int.MinValue.
        /// </summary>
        public void GetAvailableApartmentNumbersRange(out int min, out int max)
        {
            CmnCgiRequest cmnRequest = new CmnCgiRequest(camera.conString, camera.NetworkTimeouts);
            CmnOptions opts = cmnRequest.GetCmnOptions(0);

            CmnaptCgiRequest cmnaptCgiRequest = new CmnaptCgiRequest(camera.conString, camera.NetworkTimeouts);
            List<int[,]> commMatrices = cmnaptCgiRequest.ListCommutationMatrices();

            if (opts.AdaptersCount > 0)
            {
                min = int.MaxValue;
                max = int.MinValue;

                for (int i = 0; i < opts.AdaptersCount && i < commMatrices.Count; i++)
                {
                    for (int j = 0; j < commMatrices[i].GetLength(0); j++)
                    {
                        for (int k = 0; k < commMatrices[i].GetLength(1); k++)
                        {
                            if (max < commMatrices[i][j, k])
                            {
                                max = commMatrices[i][j, k];
                            }
                            if (min > commMatrices[i][j, k])
                            {
                                min = commMatrices[i][j, k];
                            }
                        }
                    }
                }
            }
            else
            {
                min = 0;
                max = 0;
            }
        }

        /// <summary>
        /// Costs at least three device requests: two to compute the available range and one for the
        /// lookup, which receives that range as its bounds.
        /// </summary>
        public void GetExistingApartmentNumbersRange(out int first, out int last)
        {
            int min, max;
            GetAvailableApartmentNumbersRange(out min, out max);

            ApartmentsCgiRequest request = new ApartmentsCgiRequest(camera.conString, camera.NetworkTimeouts);
            request.GetExistingApartmentNumbersRange(min, max, out first, out last);
        }

        public ApartmentOptions GetApartmentOptions(int apartmentNumber)
        {
            try
            {
                ApartmentsCgiRequest request = new ApartmentsCgiRequest(camera.conString, camera.NetworkTimeouts);
                return request.GetApartmentOptions(apartmentNumber);
            }
            catch (Exception ex)
            {
                // Only an HTTP 400 outside the range is turned into a range error; any other
                // failure is thrown on as it was.
                throw ChangeExceptionIfInvalidApartmentNumber(ex, apartmentNumber);
            }
        }

        /// <summary>
        /// A negative argument means open-ended and is replaced by min or max, while a non-negative
        /// value outside the range throws with the limits attached. Example: with range 1..40, the
        /// call (-1, 10) lists 1..10 and the call (50) throws for firstNumber.
        /// </summary>
        public List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1)
        {
            // Checked before any device request, so a reversed pair such as (10, 5) fails at once.
            // A lastNumber of -1 is exempt because it stands for the maximum.
            if (lastNumber < firstNumber && lastNumber >= 0)
            {
                throw new ArgumentInvalidException("lastNumber");
            }

            int min, max;
            GetAvailableApartmentNumbersRange(out min, out max);

            if (firstNumber > max || firstNumber < min)
            {
                if (firstNumber >= 0)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange("firstNumber", firstNumber, min, max);
                }
                else
                {
                    firstNumber = min;
                }
            }
            if (lastNumber > max || lastNumber < min)
            {
                if (lastNumber >= 0)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange("lastNumber", lastNumber, min, max);
                }
                else
                {
                    lastNumber = max;
                }
            }

            // Runs after the range checks. With no adapters, a non-negative first number still
            // throws with limits 0..0, while default arguments reach this point and return an
            // empty list without a device request.
            if (min == 0 && max == 0)
            {
                return new List<ApartmentOptions>();
            }

            ApartmentsCgiRequest request = new ApartmentsCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.ListApartmentOptions(firstNumber, lastNumber);
        }

        public void SetApartmentOptions(ApartmentOptions options)
        {
            try
            {
                ApartmentsCgiRequest request = new ApartmentsCgiRequest(camera.conString, camera.NetworkTimeouts);
                request.SetApartmentOptions(options);
            }
            catch (Exception ex)
            {
                throw ChangeExceptionIfInvalidApartmentNumber(ex, options.Number);
            }
        }

        public void ClearApartmentOptions(int firstNumber, int lastNumber = -1)
        {
            if (lastNumber < firstNumber && lastNumber >= 0)
            {
                throw new ArgumentInvalidException("lastNumber");
            }

            try
            {
                ApartmentsCgiRequest request = new ApartmentsCgiRequest(camera.conString, camera.NetworkTimeouts);
                request.ClearApartmentOptions(firstNumber, lastNumber);
            }
            catch (Exception ex)
            {
                // Uses the two-number helper, so a lastNumber of -1 is not reported as below the
                // minimum.
                throw ChangeExceptionIfInvalidApartmentNumbers(ex, firstNumber, lastNumber);
            }
        }
        #endregion

        #region Private

        private Exception ChangeExceptionIfInvalidApartmentNumber(Exception ex, int apartmentNumber)
        {
            if (ex.CheckInnerException((item) => item is System.Net.WebException &&
                   (((System.Net.WebException)item).Response as System.Net.HttpWebResponse)?.StatusCode == System.Net.HttpStatusCode.BadRequest))
            {
                int min, max;
                GetAvailableApartmentNumbersRange(out min, out max);

                if (apartmentNumber > max || apartmentNumber < min)
                {
                    return new ArgumentOutOfRangeExceptionWithRange("apartmentNumber", apartmentNumber, min, max);
                }
            }

            return ex;
        }

        /// <summary>
        /// Unlike the single-number helper, this one reports values below min only when they are
        /// non-negative, since -1 stands for an open end. firstNumber is checked before lastNumber,
        /// so only the first offending argument is named.
        /// </summary>
        private Exception ChangeExceptionIfInvalidApartmentNumbers(Exception ex, int firstNumber, int lastNumber)
        {
            if (ex.CheckInnerException((item) => item is System.Net.WebException &&
                (((System.Net.WebException)item).Response as System.Net.HttpWebResponse)?.StatusCode == System.Net.HttpStatusCode.BadRequest))
            {
                int min, max;
                GetAvailableApartmentNumbersRange(out min, out max);

                if (firstNumber > max || (firstNumber < min && firstNumber >= 0))
                {
                    return new ArgumentOutOfRangeExceptionWithRange("firstNumber", firstNumber, min, max);
                }
                if (lastNumber > max || (lastNumber < min && lastNumber >= 0))
                {
                    return new ArgumentOutOfRangeExceptionWithRange("lastNumber", lastNumber, min, max);
                }
            }

            return ex;
        }

        #endregion
    }
}
