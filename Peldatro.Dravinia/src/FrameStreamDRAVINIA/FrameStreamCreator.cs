/*
 * Builds a FrameStreamDRAVINIA for a file whose extension is accepted. The registration time is
 * passed straight through and becomes the stream's initial first-frame time. Any other extension
 * throws ExtensionNotSupportedException instead of returning a stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Peldatro.RecordFileStreamBase;
using log4net;

namespace Peldatro.Dravinia.FrameStreamDRAVINIA
{
    public class FrameStreamCreator : IFrameStreamCreator
    {
        private List<string> supportedExtensions = new List<string> { ".dravinia" };

        public List<string> SupportedExtensions
        {
            get { return supportedExtensions; }
        }

        public FrameStream CreateFrameStream(FileInfo fileInfo, System.DateTime registrationTime)
        {
            // The extension is lower-cased before the lookup, and the list holds only lower-case
            // entries, so ".DRAVINIA" and ".Dravinia" are both accepted.
            if (!supportedExtensions.Contains(fileInfo.Extension.ToLower()))
                throw new ExtensionNotSupportedException(GetType().FullName, fileInfo.Extension);
            
            return new FrameStreamDRAVINIA(fileInfo, registrationTime);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
