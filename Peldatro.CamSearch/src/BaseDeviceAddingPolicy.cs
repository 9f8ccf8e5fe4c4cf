/*
 * Decides by model whether a device may be added. A null DeviceInfo and a null or empty model are
 * refused. Any other model is accepted unless its uppercased form is in the prohibited list.
 */
using Peldatro.NetworkDeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.CamSearch
{
    /// <inheritdoc />
    public class BaseDeviceAddingPolicy : IDeviceAddingPolicy
    {
        protected List<string> prohibitedModels;

        public BaseDeviceAddingPolicy(List<string> prohibitedModels = null)
        {
            if (prohibitedModels != null)
            {
                // Entries are stored uppercased because CanAdd uppercases the queried model, so
                // the lookup ignores case.
                this.prohibitedModels = prohibitedModels.Select(m => m.ToUpper()).ToList();
            }
        }

        /// <inheritdoc />
        public virtual bool CanAdd(DeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                return false;
            }
            return CanAdd(deviceInfo.Model);
        }

        /// <inheritdoc />
        public virtual bool CanAdd(string deviceModel)
        {
            if (string.IsNullOrEmpty(deviceModel))
            {
                return false;
            }
            // For example, with list ["SM700"], model "sm700" becomes "SM700", is found, and the
            // result is false.
            return (prohibitedModels == null || (prohibitedModels.Count == 0) || !prohibitedModels.Contains(deviceModel.ToUpper()));
        }
    }
}
