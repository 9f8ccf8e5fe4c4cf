/*
 * Abstract base for image resizer and converter types; it inherits CheckDisposable, overrides
 * Dispose(bool) with an empty body and exposes two public static counters.
 */
using log4net;
using Peldatro.Core;
using Peldatro.AudioVideoFormats;


namespace Peldatro.IntelIPP
{
    public abstract class BaseImageResizerConverter : CheckDisposable
    {
        public static long createdImageResizerConverterCounter = 0;
        public static long disposedImageResizerConverterCounter = 0;
        protected BaseImageResizerConverter() : base()
        {
        }
        protected override void Dispose(bool disposing)
        {
        }
    }
}
