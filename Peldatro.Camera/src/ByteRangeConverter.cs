using System.ComponentModel;
using System.Linq;

namespace Peldatro.Camera
{
    /// <summary>
    /// Конвертер фактора качества MJPEG профиля: предлагает доступные значения профиля,
    /// а если их нет - все значения от минимального до максимального.
    /// </summary>
    public class ByteRangeConverter : ByteConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => context?.Instance is VideoProfileInfo;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var profile = (VideoProfileInfo)context.Instance;
            return new StandardValuesCollection(profile.AvailableQFactorValues
                ?? Enumerable.Range(profile.MinMjpegQFactor, profile.MaxMjpegQFactor - profile.MinMjpegQFactor + 1).Select(v => (byte)v).ToList());
        }
    }
}
