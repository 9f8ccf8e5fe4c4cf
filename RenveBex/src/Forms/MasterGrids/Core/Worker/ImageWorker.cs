using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace RenveBex.Forms.MasterGrids.Core.Worker
{
    public class ImageWorker
    {
        #region Methods
        /// <summary>
        /// Scale picture
        /// </summary>
        /// <param name="image">Image for scalling</param>
        /// <param name="width">New width</param>
        /// <param name="height">New height</param>
        /// <returns>Scalled image</returns>
        public static Image ScalePicture(Image image, int width, int height)
        {
            // новый размер картинки
            Rectangle imageSize = new Rectangle(0, 0, width, height);

            // создание битмапа в уменьшенном размере (немного отличается от оригинала)
            Bitmap scaledBitmap = new Bitmap(width, height);

            // установка разрешения
            scaledBitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            // SourceCopy overwrites pixels instead of blending them, which keeps alpha as it is.
            using (scaledBitmap)
            using (Graphics graph = Graphics.FromImage(scaledBitmap))
            {
                graph.CompositingMode = CompositingMode.SourceCopy;
                graph.CompositingQuality = CompositingQuality.HighQuality;
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.SmoothingMode = SmoothingMode.HighQuality;
                graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // настройка атрибутов
                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    // Mirrored wrapping keeps bicubic sampling from pulling a dark fringe in at
                    // the borders.
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);

                    // рисуем картинку в новом битмапе
                    graph.DrawImage(image, imageSize, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                }

                // возвращаем картинку с жестко закодированым размером
                return CovertBitmapToImage(scaledBitmap);
            }
        }

        /// <summary>
        /// The bitmap is round-tripped through encoded bytes, so the result does not depend on the
        /// bitmap and the caller can dispose it. A null bitmap gives null.
        /// </summary>
        public static Image CovertBitmapToImage(Bitmap bitmap)
        {
            Image image;
            if (bitmap != null)
            {
                ImageConverter converter = new ImageConverter();
                // The stream must stay open for the lifetime of the image created from it.
                MemoryStream ms = new MemoryStream((byte[])converter.ConvertTo(bitmap, typeof(byte[])));
                image = Image.FromStream(ms);
            }
            else
            {
                return null;
            }

            return image;
        } 
        #endregion
    }
}
