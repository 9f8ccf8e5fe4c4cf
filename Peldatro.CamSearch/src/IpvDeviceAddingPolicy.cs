using Peldatro.BSeries;
using Peldatro.NSeries;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Adding policy for IPV: the listed models and zenrorels are refused, but NVR models and
    /// IPV-series devices are not.
    /// </summary>
    public class IpvDeviceAddingPolicy : BaseDeviceAddingPolicy
    {
        public IpvDeviceAddingPolicy()
            : base(ipvProhibitedModels)
        { }

        public override bool CanAdd(string deviceModel)
        {
            // A device without a reported model is allowed, overriding the base rejection.
            if (string.IsNullOrEmpty(deviceModel))
            {
                return true;
            }

            // Unlike the BRC policy, NVR models pass here.
            return base.CanAdd(deviceModel)
                   && !BCamModels.IsDeviceZenroRel(deviceModel)
                   && !NSeries.Camera.ZenrorelGroup.Contains(deviceModel);
        }

        #region Static Members

        //Models that search from browsers will add neither in bravo, nor in infinity
        private static List<string> ipvProhibitedModels =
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
