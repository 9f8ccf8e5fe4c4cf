/*
 * Holds washer settings and reads them from a flat key-value table of device settings. Parse
 * builds each key as the washer root, then ".", then a setting name. It succeeds only when all
 * four values are present and parse.
 */
using System;
using System.Collections;

namespace Peldatro.BDSeries
{
    class B89X3218WasherOptions
    {
        public B89X3218WasherEnabled Enabled { get; set; }
        public int WasherOnDelay { get; set; }
        public int WiperOnDelay { get; set; }
        public int WashingDuration { get; set; }

        public B89X3218WasherOptions(B89X3218WasherEnabled enabled, int washerOnDelay, int wiperOnDelay, int washingDuration)
        {
            Enabled = enabled;
            WasherOnDelay = washerOnDelay;
            WiperOnDelay = wiperOnDelay;
            WashingDuration = washingDuration;
        }

        /// <summary>
        /// Returns null at the first missing key or unparsable value, so a partial set of settings
        /// never produces an object. The enabled state is matched against the enum names ignoring
        /// case.
        /// </summary>
        public static B89X3218WasherOptions Parse(Hashtable table)
        {
            B89X3218WasherEnabled enabled;
            int washerOnDelay, wiperOnDelay, washingDuration;

            // The first two setting names are lowercased before lookup, while the last two are
            // used as they stand, so the table keys must match that casing.
            var key = BDSeriesConstant.WasherRoot + "." + BDSeriesConstant.SettingWasherEnabled.ToLower();
            if (!(table.ContainsKey(key) && Enum.TryParse(table[key].ToString(), true, out enabled)))
                return null;

            key = BDSeriesConstant.WasherRoot + "." + BDSeriesConstant.SettingWasherOnDelay.ToLower();
            if (!(table.ContainsKey(key) && int.TryParse(table[key].ToString(), out washerOnDelay)))
                return null;

            key = BDSeriesConstant.WasherRoot + "." + BDSeriesConstant.SettingWiperOnDelay;
            if (!(table.ContainsKey(key) && int.TryParse(table[key].ToString(), out wiperOnDelay)))
                return null;

            key = BDSeriesConstant.WasherRoot + "." + BDSeriesConstant.SettingWashingDuration;
            if (!(table.ContainsKey(key) && int.TryParse(table[key].ToString(), out washingDuration)))
                return null;

            return new B89X3218WasherOptions(enabled, washerOnDelay, wiperOnDelay, washingDuration);
        }
    }
}
