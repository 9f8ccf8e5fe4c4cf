/*
 * Creates frame streams for recording files whose extension is .mp6, .264 or .h265, matched
 * case-insensitively by lowercasing the file's extension. Every accepted file is read by
 * FrameStreamMP6 whatever its extension; any other extension raises
 * ExtensionNotSupportedException.
 */
using System.Reflection;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;
using System.Collections.Generic;
using System.Linq;
using FileInfo = System.IO.FileInfo;
using DateTime =System.DateTime;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BSeries
{
  public class FrameStreamCreator: IFrameStreamCreator
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Returns the same list instance, so a caller that adds to it changes what CreateFrameStream
    /// accepts.
    /// </summary>
    public List<string> SupportedExtensions { get { return supportedExtensions; } }

    private List<string> supportedExtensions = new List<string>
    {
      ".mp6",
      ".264",
      ".h265"
    };

    public FrameStream CreateFrameStream(FileInfo fileInfo, DateTime registrationTime)
    {
      if(!supportedExtensions.Contains( fileInfo.Extension.ToLower()))
        throw new ExtensionNotSupportedException(GetType().FullName, fileInfo.Extension);

      return new FrameStreamMP6(fileInfo, registrationTime);
    }
  }
}
