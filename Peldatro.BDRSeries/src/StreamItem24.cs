/*
 * Holds one stream's settings. The constructor fills connection data from a configuration
 * dictionary, and Update later fills bitrate, frame rate and resolution from a separate status
 * dictionary. Both parsers match keys case-insensitively and ignore unknown keys, so a property
 * without a matching key keeps its current value.
 */
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BDRSeries
{
  class StreamItem24: IStreamItem
  {
    public bool IsMain { get; protected set; }
    public string Name               { get; private set; }
    public int Connected             { get; private set; }
    public string Host               { get; private set; }
    public VideoResolution Resolution    { get; private set; }
    public int Fps                   { get; private set; }
    public int Bitrate               { get; private set; }
    public string account            { get; private set; }
    public string passwd             { get; private set; }
    public int port                  { get; private set; }
    public int method                { get; private set; }
    public int model                 { get; private set; }
    public int nvrCh                 { get; private set; }
    public int managementPort        { get; private set; }

    /// <summary>
    /// A missing or empty "title" falls back to defaultStreamName. The fallback is applied after
    /// parsing, so it never overrides a non-empty title. streamConfig must not be null, because
    /// parsing enumerates its keys.
    /// </summary>
    public StreamItem24(Dictionary<string, object> streamConfig, string defaultStreamName, bool isMain = false)
    {
      IsMain = isMain;
      ParseStreamConfig(streamConfig);
      if (string.IsNullOrEmpty(Name))
        Name = defaultStreamName;
    }

    private void ParseStreamConfig(Dictionary<string, object> streamConfig)
    {
      foreach (string key in streamConfig.Keys)
      {
        switch (key.ToLower())
        {
          case "account":
            account = System.Convert.ToString(streamConfig[key]);
            break;
          case "activated":
            Connected = System.Convert.ToInt32(streamConfig[key]);
            break;
          case "host":
            Host = System.Convert.ToString(streamConfig[key]);
            break;
          case "title":
            Name = System.Convert.ToString(streamConfig[key]);
            break;
          case "password":
            passwd = System.Convert.ToString(streamConfig[key]);
            break;
          case "rtsp_port":
            port = System.Convert.ToInt32(streamConfig[key]);
            break;
          case "nvrch":
            nvrCh = System.Convert.ToInt32(streamConfig[key]);
            break;
          case "mge_port":
            managementPort = System.Convert.ToInt32(streamConfig[key]);
            break;
        }
      }
    }

    /// <summary>
    /// Resolution changes only when both dimensions arrive and are positive. For example, width
    /// 1920 with height 0, or with no height key, leaves the previous Resolution in place. Bitrate
    /// and Fps are set whenever their keys appear.
    /// </summary>
    public void Update(Dictionary<string, object> streamInfo)
    {
      int width = 0;
      int height = 0;
      foreach (string key in streamInfo.Keys)
      {
        switch (key.ToLower())
        {
          case "bitrate":
            Bitrate = System.Convert.ToInt32(streamInfo[key]);
            break;
          case "fps":
            Fps = System.Convert.ToInt32(streamInfo[key]);
            break;
          case "width":
            width = System.Convert.ToInt32(streamInfo[key]);
            break;
          case "height":
            height = System.Convert.ToInt32(streamInfo[key]);
            break;
        }
      }
      if (width > 0 && height > 0)
        Resolution = new VideoResolution(width, height);
    }
  }
}  // namespace Peldatro.BDRSeries
