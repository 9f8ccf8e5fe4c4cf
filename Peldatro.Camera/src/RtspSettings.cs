/*
 * Describes RTSP server settings and the streams they offer. Every top-level value is nullable, so
 * an unset field can be told apart from false or zero. ToString on each class builds a one-line
 * summary in which null values appear as empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Peldatro.Net;

namespace Peldatro.Camera
{
    public class RtspSettings
    {
        public bool? Enabled { get; set; }
        public ushort? Port { get; set; }
        public bool? AuthenticationRequired { get; set; }
        public AuthenticationScheme? AuthenticationScheme { get; set; }
        public List<RtspStreamSettings> StreamSettings { get; set; }



        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0}(", nameof(RtspSettings));
            builder.AppendFormat("{0}={1}", nameof(Port), Port);
            builder.AppendFormat(", {0}={1}", nameof(Enabled), Enabled);
            builder.AppendFormat(", {0}={1}", nameof(AuthenticationRequired), AuthenticationRequired);
            builder.AppendFormat(", {0}={1}", nameof(AuthenticationScheme), AuthenticationScheme);
            // Prints only the number of streams, as in "StreamSettings=3 items", and leaves the
            // value blank when the list is null.
            builder.AppendFormat(", {0}={1}", nameof(StreamSettings), StreamSettings == null ? "" : $"{StreamSettings.Count} items");
            builder.Append(')');

            return builder.ToString();
        }
    }

    public class RtspStreamSettings
    {
        public bool? AuthenticationRequired { get; set; }
        /// <summary>
        /// Set only by the constructor; afterwards only AuthenticationRequired can change.
        /// </summary>
        public string Uri { get; private set; }
        
        public RtspStreamSettings(string uri)
        {
            Uri = uri;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0}(", nameof(RtspStreamSettings));
            builder.AppendFormat("{0}={1}", nameof(Uri), Uri);
            builder.AppendFormat(", {0}={1}", nameof(AuthenticationRequired), AuthenticationRequired);
            builder.Append(')');

            return builder.ToString();
        }
    }
}
