/*
 * Exposes one constant that makes ImageCrop.Crop the default crop mode.
 */
using System.Windows.Forms;

namespace VideoSource
{
    public class DefaultImageCrop
    {
        public const ImageCrop v = ImageCrop.Crop;
    }
}
