/*
 * Decides which device models this adding policy accepts: the constructor hands a fixed list of
 * prohibited models to the base policy, and CanAdd admits only models on a separate allow list.
 */
using System;
using System.Collections.Generic;
using Peldatro.CamManager;
using System.Linq;

namespace ElbeTo
{
    public class IPSearcherDeviceAddingPolicy : Peldatro.CamSearch.BaseDeviceAddingPolicy
    {
        public IPSearcherDeviceAddingPolicy() : base(ipSearcherProhibitedModels) { }

        /// <summary>
        /// Matching uses List.Contains, so it is exact and case-sensitive; a null or empty model
        /// returns false before any lookup.
        /// </summary>
        public override bool CanAdd(string deviceModel)
        {
            // разрешаем только те устройства, которые указаны в списке
            return !string.IsNullOrEmpty(deviceModel) && allowedModels.Contains(deviceModel);
        }

        private static List<string> ipSearcherProhibitedModels = new List<string>() {"DC11EP", "NK54140R2"};

        private static List<string> allowedModels = new List<string>() { "CALLEVEL-5CNM20-F28-RU", "CALLEVEL-5CND20-M2812-RU", "CALLEVEL-5CNB50-M2812-RU", "CALLEVEL-5CNSD20-Z20-RU", "CALLEVEL-5CNSD20-Z33-RU", "CALLEVEL-5CNS50-RU", "CALLEVEL-5CNS20-RU", "CALLEVEL-5CNM50-F28-RU", "CALLEVEL-5CND50-M2812-RU", "CALLEVEL-5CNB20-F28-RU", "CALLEVEL-5CNB50-M2813-H-RU", "CALLEVEL-5CNB20-M2812-F-RU", "CALLEVEL-5CNB20-M0550-RU", "CALLEVEL-5CNB50-M0722-RU" };
   }
}
