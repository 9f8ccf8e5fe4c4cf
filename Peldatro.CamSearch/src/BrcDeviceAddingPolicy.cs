using Peldatro.BSeries;
using Peldatro.NetworkDeviceInfo;
using Peldatro.NSeries;
using Peldatro.NVR;
using System.Collections.Generic;
using System.Linq;
using VideoSource;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Adding policy for BRC: rejects IPV-series devices, the listed models, zenrorels and NVR
    /// models.
    /// </summary>
    public class BrcDeviceAddingPolicy : BaseDeviceAddingPolicy
    {
        public BrcDeviceAddingPolicy()
            : base(brcProhibitedModels)
        { }

        public override bool CanAdd(DeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                return false;
            }

            // IPV devices are refused before the model is checked.
            if (deviceInfo.Series == CamType.ATSeries)
            {
                return false;
            }

            return CanAdd(deviceInfo.Model);
        }

        /// <summary>
        /// An empty or null model is allowed here, unlike the base class, which rejects it.
        /// </summary>
        public override bool CanAdd(string deviceModel)
        {
            if (string.IsNullOrEmpty(deviceModel))
            {
                return true;
            }

            // Every check must pass; the base list lookup ignores case, the zenrorel and NVR
            // checks are done by their own helpers.
            return base.CanAdd(deviceModel)
                   && !BCamModels.IsDeviceZenroRel(deviceModel)
                   && !NSeries.Camera.ZenrorelGroup.Contains(deviceModel)
                   && !NVRProvider.IsNVRModel(deviceModel);
        }

        #region Static Members

        //Models that search from browsers will add neither in bravo, nor in infinity
        private static List<string> brcProhibitedModels =
            new List<string>
            {
                //series D
                "DC11EP", "NK54140R2", "SM400W", "SM700", "SM700W",
                //2MP NVR
                "BD9184640DS", "BVAS3561-R36HPHB", "BV2720RZKE", "NK55127D2",
                //zenrorels ipv1
                "DKS1510x_rev2.2", "DKS1510x_rev2.2.1", "DKS1510x_rev3.2.1",
                "DKS1512x_rev2.2", "DKS1512x_rev2.2.1", "DKS1512x_rev3.2.1",
                //vd275
                "DKS20210_rev5.4.1",
                //zenrorels ipv2
                "DKS85012x_rev1.1", "DKS85010x_rev1.2", "DKS85010x_rev2.2", "DKS85010x_rev2.2.1",
                "DKS85012x_rev2.2", "DKS85012x_rev2.2.1", "DKS850130_rev3.2.1", "DKS850330_rev4.2.0",
                "DKS910990_rev5.3.2", "DKS961981_rev5.3.7.0.2", "DKS978968_rev5.2.8.2.1"
            };

        #endregion
    }
}
