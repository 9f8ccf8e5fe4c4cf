/*
 * Represents a channel whose streams are added one at a time from parsed dictionaries.
 * ParseStreamInfo maps the stream name "main" to the main StreamItem24 and "dual" to the sub
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Peldatro.BDRSeries
{
    class ChannelItem24 : ChannelItem
    {
        #region ctor

        public ChannelItem24(int channelNumber)
        {
            Number = channelNumber;
        }

        #endregion

        internal void ParseStreamInfo(string streamName, Dictionary<string, object> streamInfo)
        {
            // Matching ignores case, and any other stream name adds nothing.
            switch (streamName.ToLower())
            {
                case "main":
                    StreamItem24 stream = new StreamItem24(streamInfo, "Main_Stream", true);
                    AddStream(stream);
                    break;
                case "dual":
                    stream = new StreamItem24(streamInfo, "Sub_Stream", false);
                    AddStream(stream);
                    break;
            }
        }
    }
}
