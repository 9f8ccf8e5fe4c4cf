/*
 * Key type for the parsed resolution combinations. Equality always compares Index, but compares
 * each other field only when both sides have it set, so unset fields act as wildcards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
    [Serializable]
    public struct ProfileDescription : IEquatable<ProfileDescription>
    {
        public int Index { get; private set; }
        /// <summary>
        /// Null means the key applies whether or not another profile uses MJPEG.
        /// </summary>
        public bool? IfAnotherMjpeg { get; private set; }
        public List<BDSeriesVideoResolutionFps> Resolutions { get; set; }
        public StreamFormat Codec{ get; set; }
        public FisheyeCorrection FishEyeCorrection { get; set; }

        /// <summary>
        /// Codec NONE and FishEyeCorrection Off start as wildcards. Resolutions starts as an empty,
        /// non-null list, so it is compared by sequence against any other non-null list.
        /// </summary>
        public ProfileDescription(int index, bool? ifMjpeg = null)
        {
            Index = index;
            IfAnotherMjpeg = ifMjpeg;
            Codec = StreamFormat.NONE;
            FishEyeCorrection = FisheyeCorrection.Off;
            Resolutions = new List<BDSeriesVideoResolutionFps>();
        }

        public static bool operator == (ProfileDescription left, ProfileDescription right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ProfileDescription left, ProfileDescription right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Starts from Index and XORs in each optional field only when it is set, using the same
        /// tests Equals uses.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Index.GetHashCode();
            if (IfAnotherMjpeg.HasValue)
            {
                hash ^= IfAnotherMjpeg.GetHashCode();
            }
            if (Resolutions != null)
            {
                hash ^= Resolutions.GetHashCode();
            }
            if (Codec != StreamFormat.NONE)
            {
                hash ^= Codec.GetHashCode();
            }
            if (FishEyeCorrection != FisheyeCorrection.Off)
            {
                hash ^= FishEyeCorrection.GetHashCode();
            }
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is ProfileDescription)
            {
                ProfileDescription other = (ProfileDescription)obj;
                return this.Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Example: {Index 1, Codec NONE} equals {Index 1, Codec H264}, because Codec is skipped
        /// when either side is NONE. {Index 1, IfAnotherMjpeg true} differs from {Index 1,
        /// IfAnotherMjpeg false}.
        /// </summary>
        public bool Equals(ProfileDescription other)
        {
            bool result = this.Index == other.Index;
            if (this.IfAnotherMjpeg != null && other.IfAnotherMjpeg != null)
            {
                result &= this.IfAnotherMjpeg == other.IfAnotherMjpeg;
            }
            // An empty list on one side equals only an empty list on the other. A null list on
            // either side skips this check.
            if (this.Resolutions != null && other.Resolutions != null)
            {
                result &= Resolutions.SequenceEqual(other.Resolutions);
            }
            if (this.Codec != StreamFormat.NONE && other.Codec != StreamFormat.NONE)
            {
                result &= this.Codec == other.Codec;
            }
            if (this.FishEyeCorrection != FisheyeCorrection.Off && other.FishEyeCorrection != FisheyeCorrection.Off)
            {
                result &= this.FishEyeCorrection == other.FishEyeCorrection;
            }

            return result;
        }
    }
}
