/*
 * Implements the apartment manager for devices with a fixed number range of 1 to 9999. Every read,
 * write and clear goes straight to a new ApartmentCgiRequest, with no local validation or error
 * translation. The existing range is computed locally from the full apartment list rather than
 * asked of the device.
 */
using System.Collections.Generic;
using System.Linq;
using VideoSource;
using Peldatro.Camera;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    public class ApartmentManagerDks : BaseSettingsManager, IApartmentManager
    {
        #region Constructor

        public ApartmentManagerDks(BSeriesBaseCamera camera) : base(camera)
        {
        }

        #endregion

        #region IApartmentManager implementation

        /// <summary>
        /// These are constant limits and no device request is made, so callers get 1..9999 even
        /// when the device is unreachable.
        /// </summary>
        public void GetAvailableApartmentNumbersRange(out int min, out int max)
        {
            min = 1;
            max = 9999;
        }

        /// <summary>
        /// Lists every apartment with -1 for both bounds, sorts them by Number and takes the two
        /// ends; an empty list yields 0 for both. Example: numbers 12, 3 and 40 give first 3 and
        /// last 40.
        /// </summary>
        public void GetExistingApartmentNumbersRange(out int first, out int last)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);

            var apartments = request.ListApartmentOptions(-1, -1).OrderBy(o => o.Number);

            if (apartments.Count() > 0)
            {
                first = apartments.First().Number;
                last = apartments.Last().Number;
            }
            else
            {
                first = last = 0;
            }
        }

        public ApartmentOptions GetApartmentOptions(int apartmentNumber)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.GetApartmentOptions(apartmentNumber);
        }

        public List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.ListApartmentOptions(firstNumber, lastNumber);
        }

        public void SetApartmentOptions(ApartmentOptions options)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            request.SetApartmentOptions(options);
        }

        public void ClearApartmentOptions(int firstNumber, int lastNumber = -1)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            request.ClearApartmentOptions(firstNumber, lastNumber);
        }

        #endregion
    }
}
