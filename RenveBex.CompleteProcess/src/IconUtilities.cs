/*
 * Converts a GDI+ Icon into a WPF ImageSource by way of a GDI bitmap handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Automation.Peers;

namespace RenveBex.CompleteProcess
{
    internal static class IconUtilities
    {
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(this Icon icon)
        {
            IntPtr hBitmap;
            using (Bitmap bitmap = icon.ToBitmap())
            {
                // GetHbitmap creates a separate GDI object, so the Bitmap can be disposed here
                // while the handle stays valid until DeleteObject below.
                hBitmap = bitmap.GetHbitmap();
            }

            ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions()
            );

            // The handle must be freed by hand; a failed delete raises Win32Exception, which reads
            // the error code recorded through SetLastError.
            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }

            return imageSource;
        }
    }
}
