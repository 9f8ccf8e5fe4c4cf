/*
 * Produces door-entry and RFID registration codes for an apartment number. Each call goes to a new
 * ApartmentCgiRequest built from the camera's connection string and network timeouts, and no state
 * is kept between calls.
 */
using VideoSource;
using Peldatro.Camera;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    public class ApartmentCodeGeneratorDks : BaseSettingsManager, IApartmentCodeGenerator
    {
        #region Constructor

        public ApartmentCodeGeneratorDks(BSeriesBaseCamera camera) : base(camera)
        {
        }

        #endregion

        #region IApartmentCodeGenerator implementation

        /// <summary>
        /// The code string is whatever the device request returns. No range check on
        /// apartmentNumber happens here.
        /// </summary>
        public string GenerateDoorCode(int apartmentNumber)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.GenerateDoorCode(apartmentNumber);
        }

        public string GenerateRfidRegistrationCode(int apartmentNumber)
        {
            ApartmentCgiRequest request = new ApartmentCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.GenerateRfidRegistrationCode(apartmentNumber);
        }

        #endregion
    }
}
