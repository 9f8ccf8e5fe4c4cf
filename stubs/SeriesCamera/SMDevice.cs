// Stands in for an SM series device (Peldatro.SMSeries; it has no video): /xmlservice with Basic auth (get answers the asked items'
// key=value, set keeps them, execute runs reboot and reset), the web login (a nonce from /key==nonce, then a POST of
// login:md5(login:password:nonce) with the nonce as cookie) and the firmware upload /upgrade.htm after that login.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using BSeriesCamera;

namespace SeriesCamera
{
    public class SMDevice : SeriesDevice
    {
        private readonly string nonce = Guid.NewGuid().ToString("N").Substring(0, 16);

        /// <summary>The configuration items (key=value).</summary>
        public readonly SettingsStore Config;
        /// <summary>The commands run through /xmlservice (their items as sent).</summary>
        public readonly List<string> Executed = new List<string>();
        public bool LoggedIn;
        public string UploadedName;
        public byte[] Uploaded;

        public SMDevice(SeriesOptions options) : base(options, "SM-17")
        {
            Config = new SettingsStore(
                "net.static.IP=" + Options.Ip, "net.static.SubnetMask=255.0.0.0", "net.static.Gateway=127.0.0.254",
                "net.static.PrimaryDNS=127.0.0.53", "net.static.SecondaryDNS=127.0.0.54", "net.dhcp.Enabled=0",
                "web.WebPort=" + Options.HttpPort.ToString(CultureInfo.InvariantCulture), "net.pppoe.Enabled=0", "net.wifi.WIFIEnable=0", "vpn.Enabled=0",
                "info.dev.Mac=0c:38:3e:12:34:56", "info.dev.Model=" + Options.Model, "info.sys.FwVersion=2.12.15.2",
                "web.account.1.Name=" + Options.Login, "web.account.1.Password=" + Options.Password, "web.account.1.Level=10",
                "web.account.2.Name=guest", "web.account.2.Password=guest", "web.account.2.Level=5");
        }

        protected override bool HasVideo => false;

        protected override string StreamPaths => "";

        protected override string[] AlarmKinds => new string[0];

        public override int StreamProfile(string url) => -1;

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate) => throw new NotSupportedException();

        /// <summary>The web accounts (1 to 5) as login and password.</summary>
        public override bool IsUser(string name, string password) =>
            Enumerable.Range(1, 5).Any(i => Config["web.account." + i + ".Name"] == name && name != null && Config["web.account." + i + ".Password"] == password);

        protected override bool Handle(HttpRequest request)
        {
            if (request.Path == "/xmlservice" && request.Method == "POST")
                return XmlService(request);
            if (request.Method == "GET" && request.Path == "/key==nonce")
            {
                HttpServer.WriteResponse(request, 200, "OK", "text/plain", Encoding.ASCII.GetBytes(nonce), request.KeepAlive,
                    "Date: " + DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + " GMT");
                return request.KeepAlive;
            }
            if (request.Method == "POST" && request.Path == "/")
                return Login(request);
            if (request.Method == "POST" && request.Path == "/upgrade.htm")
                return Upgrade(request);
            return NotFound(request);
        }

        private bool XmlService(HttpRequest request)
        {
            if (!IsBasicUser(request))
                return Unauthorized(request);
            var doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(request.ReadWholeBody()));
            var items = doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText.Trim()).ToList();
            const string done = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<FanvilConfiguration><RetCode>0</RetCode></FanvilConfiguration>";
            if (doc.DocumentElement.Name == "FanvilPhoneExecute")
            {
                // The commands are only recorded in Executed and logged; a reboot or reset item
                // changes nothing here, where the device itself would carry it out.
                lock (Executed)
                    Executed.AddRange(items);
                Log("EXECUTE " + string.Join(" ", items));
                return Text(request, done, "text/xml");
            }
            if (doc.DocumentElement.GetAttribute("cmd") == "set")
            {
                foreach (var pair in items.Select(i => i.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    // A set only stores the value in Config; a new address or web port is not
                    // applied to the network here, as it would be on the device.
                    Config.Set(pair[0].Trim(), pair[1].Trim());
                    Log("SET " + pair[0].Trim());
                }
                return Text(request, done, "text/xml");
            }
            // the value is followed by a space before </item>, as the device writes it
            var reply = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<FanvilConfiguration>\r\n");
            foreach (string key in items.Where(Config.Contains))
                reply.Append("<item> ").Append(key).Append('=').Append(Config[key]).Append(" </item>\r\n");
            return Text(request, reply.Append("</FanvilConfiguration>").ToString(), "text/xml");
        }

        private bool Login(HttpRequest request)
        {
            string form = Uri.UnescapeDataString(Encoding.ASCII.GetString(request.ReadWholeBody()).Replace('+', ' '));
            request.Headers.TryGetValue("Cookie", out string cookie);
            string expected = "encoded=" + Options.Login + ":" + Md5(Options.Login + ":" + Options.Password + ":" + nonce);
            LoggedIn = form.Split('&').Contains(expected) && cookie == "auth=" + nonce;
            Log("WEB login " + (LoggedIn ? "accepted" : "refused"));
            if (!LoggedIn)
                return Unauthorized(request);
            return Text(request, "<html>ok</html>", "text/html");
        }

        /// <summary>The file of a multipart upload after the web login.</summary>
        private bool Upgrade(HttpRequest request)
        {
            request.Headers.TryGetValue("Cookie", out string cookie);
            byte[] body = request.ReadWholeBody();
            if (!LoggedIn || cookie != "auth=" + nonce)
                return Unauthorized(request);
            string text = Encoding.GetEncoding(28591).GetString(body);
            int start = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            UploadedName = text.Split(new[] { "filename=" }, StringSplitOptions.None)[1].Split('\r')[0].Trim('"');
            // The uploaded file is only kept in Uploaded and UploadedName; it is not installed and
            // the device does not restart, as it would after a real upgrade.
            Uploaded = body.Skip(start).Take(text.LastIndexOf("\r\n--", StringComparison.Ordinal) - start).ToArray();
            Log("UPGRADE " + UploadedName + ", " + Uploaded.Length + " bytes");
            return Text(request, "<html>upgrading</html>", "text/html");
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
