/*
 * Resolves the camera model name for a machine type from the stored connection string and channel,
 * never letting a lookup failure escape.
 */
using System.Runtime.Serialization;
using Peldatro.Camera;

namespace Peldatro.BSeries
{
    public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
    {
        #region Helper Functions

        protected virtual string CalculateCamModel(SDK.Definitions.DVS_MACHINE_TYPE dvsType)
        {
            try
            {
                return CalculateCamModel(dvsType, _conString, channelNum);
            }
            catch
            {

            }

            // Reached only after the overload throws.
            return "unknown";
        }
        #endregion
    }
}
