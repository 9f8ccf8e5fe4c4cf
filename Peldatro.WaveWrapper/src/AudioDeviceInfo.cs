/*
 * Describes one audio device with read-only properties; two instances are equal by ID alone,
 * whatever their names or readiness.
 */
using System;

namespace Peldatro.WaveWrapper
{
    public class AudioDeviceInfo
    {
        public string ID { get; private set; }

        public string ModuleName { get; private set; }

        public bool IsReady { get; private set; }

        public string FriendlyName { get; private set; }

        public AudioDeviceInfo(string id, string moduleName, string friendlyName, bool isReady = true)
        {
            this.ID = id;
            this.ModuleName = moduleName;
            this.IsReady = isReady;
            this.FriendlyName = friendlyName;
        }

        public override string ToString()
        {
            return this.FriendlyName;
        }

        /// <summary>
        /// A null on either side falls back to object.Equals, so two nulls are equal and null never
        /// equals an instance; otherwise the IDs are compared as ordinal strings.
        /// </summary>
        public static bool operator ==(AudioDeviceInfo left, AudioDeviceInfo right)
        {
            if (object.Equals(left, null) || object.Equals(right, null))
                return object.Equals(left, right);
            else
                return left.ID == right.ID;
        }

        public static bool operator !=(AudioDeviceInfo left, AudioDeviceInfo right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            AudioDeviceInfo adi = obj as AudioDeviceInfo;
            if(adi != null)
            {
                return this == adi;
            }
            return false;
        }

        /// <summary>
        /// Every instance hashes to 0, which keeps equal IDs on equal hashes; hash-based
        /// collections then depend on Equals for each lookup.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
