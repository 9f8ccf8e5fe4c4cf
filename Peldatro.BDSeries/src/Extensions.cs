/*
 * Extension helpers that fold a params array of BDJointCommandsMessage flags into one value or
 * test a value against them, plus null and empty checks and three ways to print a VideoResolution.
 * Two of the resolution helpers go through BDSeriesVideoResolutionFps, and the third builds the
 * text itself. The flag helpers work on the enum value they are given and return the result.
 */
using Peldatro.AudioVideoFormats;

namespace Peldatro.BDSeries
{
    public static class Extensions
    {
        /// <summary>
        /// ORs each flag in turn, so an empty array returns the value unchanged.
        /// </summary>
        public static BDJointCommandsMessage SetFlag(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            BDJointCommandsMessage newValue = value;
            foreach (BDJointCommandsMessage flag in flags)
            {
                newValue |= flag;
            }
            return newValue;
        }

        /// <summary>
        /// XOR runs only after HasFlag confirms that every bit of the flag is present, so it clears
        /// bits and never sets them. A multi-bit flag that is only partly present is left alone.
        /// </summary>
        public static BDJointCommandsMessage RemoveFlag(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            BDJointCommandsMessage newValue = value;
            foreach (BDJointCommandsMessage flag in flags)
            {
                if (newValue.HasFlag(flag))
                {
                    newValue ^= flag;
                }
            }
            return newValue;
        }

        /// <summary>
        /// Returns false for an empty array.
        /// </summary>
        public static bool HasFlagOR(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            foreach (var flag in flags)
            {
                if (value.HasFlag(flag))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for an empty array, and Enum.HasFlag with a zero flag is always true.
        /// </summary>
        public static bool HasFlagAND(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            foreach (var flag in flags)
            {
                if (!value.HasFlag(flag))
                    return false;
            }
            return true;
        }

        public static bool IsNull<T>(this T value) where T : class
        {
            return value == null;
        }

        public static bool IsNotNull<T>(this T value) where T : class
        {
            return value != null;
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Разрешение под именем, которым его называет устройство (param.cgi), для потоков H.264
        /// </summary>
        public static string GetResolutionString(this VideoResolution resolution)
        {
            return BDSeriesVideoResolutionFps.GetNameByResolutionFps(resolution);
        }

        /// <summary>
        /// Разрешение под именем устройства для потока MJPEG, у которого имя не несёт частоты кадров
        /// </summary>
        public static string GetMJPEGrResolutionString(this VideoResolution resolution)
        {
            return BDSeriesVideoResolutionFps.GetNameByResolutionFps(resolution, true);
        }

        /// <summary>
        /// Разрешение в виде ШиринаxВысота, как его записывает FFmpeg
        /// </summary>
        public static string GetFFmpegResolutionString(this VideoResolution resolution)
        {
            // For example, 1280 by 720 gives "1280x720".
            return resolution.Width + "x" + resolution.Height;
        }
    }
}
