/*
 * Serializable mains frequency choice: automatic, 50 Hz or 60 Hz, each with a Name key.
 */
using System;

namespace Peldatro.BSeries
{
    //частота.сети
    [Serializable]
    public enum PowerFrequency
    {
        [Name("Refl_Auto")]
        Auto,
        [Name("Refl_v50HZ")]
        v50HZ,
        [Name("Refl_v60HZ")]
        v60HZ
    }
}
