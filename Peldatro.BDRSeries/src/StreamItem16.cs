/*
 * Describes one video stream of a channel. Its connection details come from a "stream" XML element
 * at construction, and its bitrate, frame rate and resolution come later through Update. The
 * constructor records whether this is the main stream and parses the element's child tags. It then
 * supplies the caller's default name if the XML gave none. Bitrate, Fps and Resolution stay at
 * their defaults until Update provides them.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Peldatro.BDRSeries
{
    class StreamItem16 : IStreamItem
    {
        /// <summary>
        /// Set by the constructor, and derived classes may also set it.
        /// </summary>
        public bool IsMain { get; protected set; }
        public string Name { get; private set; }
        public int Connected { get; private set; }
        public string Host { get; private set; }
        public VideoResolution Resolution { get; private set; }
        public int Fps { get; private set; }
        public int Bitrate { get; private set; }
        public string account { get; private set; }
        public string passwd { get; private set; }
        public int port { get; private set; }
        public int method { get; private set; }
        public int model { get; private set; }
        public int nvrCh { get; private set; }
        public int managementPort { get; private set; }

        public StreamItem16(XElement streamConfig, string defaultStreamName, bool isMain = false)
        {
            this.IsMain = isMain;
            ParseStreamConfig(streamConfig);
            // Falls back when the XML has no "name" tag or an empty one, so the "Main_Stream" or
            // "Sub_Stream" passed by the channel applies.
            if (string.IsNullOrEmpty(Name))
            {
                Name = defaultStreamName;
            }
        }

        private void ParseStreamConfig(XElement streamConfig)
        {
            // Non-element children are skipped; unknown tags are ignored and absent numbers stay 0.
            XNode node = streamConfig.FirstNode;
            while (node != null)
            {
                if (node is XElement)
                switch (((XElement)node).Name.ToString().ToLower())
                {
                    case "connect":
                        // A value that is not an integer throws FormatException here, which ends
                        // construction.
                        this.Connected = Convert.ToInt32(((XElement)node).Value);
                        break;
                    case "name":
                        this.Name = ((XElement)node).Value;
                        break;
                    case "host":
                        this.Host = ((XElement)node).Value;
                        break;
                    case "account":
                        account = ((XElement)node).Value;
                        break;
                    case "passwd":
                        passwd = ((XElement)node).Value;
                        break;
                    case "port":
                        port = Convert.ToInt32(((XElement)node).Value);
                        break;
                    case "method":
                        method = Convert.ToInt32(((XElement)node).Value);
                        break;
                    case "model":
                        model = Convert.ToInt32(((XElement)node).Value);
                        break;
                    case "nvrch":
                        nvrCh = Convert.ToInt32(((XElement)node).Value);
                        break;
                    case "managementport":
                        managementPort = Convert.ToInt32(((XElement)node).Value);
                        break;
                }
                node = node.NextNode;
            }
        }

        /// <summary>
        /// Keys match in any case, and unrecognised keys are ignored. Values go through
        /// Convert.ToInt32, so numbers stored as long, double or numeric strings are accepted, with
        /// doubles rounded. Bitrate and Fps are replaced whenever their keys are present.
        /// </summary>
        public void Update(Dictionary<string, object> streamInfo)
        {
            int width = 0, height = 0;
            foreach (string key in streamInfo.Keys)
            {
                switch (key.ToLower())
                {
                    case "bitrate":
                        this.Bitrate = Convert.ToInt32(streamInfo[key]);
                        break;
                    case "fps":
                        this.Fps = Convert.ToInt32(streamInfo[key]);
                        break;
                    case "width":
                        width = Convert.ToInt32(streamInfo[key]);
                        break;
                    case "height":
                        height = Convert.ToInt32(streamInfo[key]);
                        break;
                }
            }
            // Resolution changes only when both sides are positive. For example, {Width:1920,
            // Height:1080} gives 1920x1080, while a map with only a width leaves the previous
            // resolution in place.
            if (width > 0 && height > 0)
            {
                this.Resolution = new VideoResolution(width, height);
            }
        }
    }
}
