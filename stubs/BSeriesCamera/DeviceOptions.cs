// Stands in for a B series device's factory identity: address, ports, model, firmware and login that the
// stand-in starts with (and returns to on a reset to defaults), read from the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace BSeriesCamera
{
    public class DeviceOptions
    {
        /// <summary>Address the servers listen on (0.0.0.0 = every interface).</summary>
        public string Ip = "127.0.0.1";
        public int HttpPort = 8080;
        public int RtspPort = 8554;
        public int DataPort = 5000;
        /// <summary>UDP port the LAN search is answered on (the code searches on 5001).</summary>
        public int SearchPort = 5001;
        public string Model = "B2230";
        /// <summary>Firmware version; empty = one chosen for the kind of model (see <see cref="Complete"/>).</summary>
        public string Firmware = "";
        public string WebVersion = "3.1.0.0.1.17.5";
        public string Login = "admin";
        public string Password = "admin";
        /// <summary>Network device type (DVS_MACHINE_TYPE) sent in the search answer; -1 = taken from the model.</summary>
        public int DeviceType = -1;
        public uint DeviceId = 1;
        public string Name = "";
        public string Mac = "";
        /// <summary>How long a reboot keeps the device away.</summary>
        public int RebootSeconds = 5;
        /// <summary>How long an alarm raised without "on"/"off" stays on.</summary>
        public int AlarmSeconds = 5;
        /// <summary>Length of the H.264 clip that is looped.</summary>
        public int ClipSeconds = 10;
        /// <summary>Folder for the clips made with ffmpeg; empty = a temporary folder.</summary>
        public string WorkFolder = "";

        /// <summary>Device types of the models the stand-in knows (values of DVS_MACHINE_TYPE in Peldatro.BSeries).</summary>
        public static readonly Dictionary<string, int> KnownModels = new Dictionary<string, int>(StringComparer.Ordinal)
        {
            { "B2230", 2230 },
            { "B2710", 8196 },
            { "B55-5H", 5507 },
            { "B56-30R", 5514 },
            { "B85-20H2", 5512 },
            { "DKS15120", 7450 },
            { "DKS15374", 7465 },
            { "DK103M", 8461 },
            { "DS06", 8456 },
            { "LTV-5CNS20-RU", 8550 },
            { "LTV-5CNB20-M2812-F-RU", 8552 },
            { "LTV-5CND20-M2812-RU", 8557 },
            { "LTV-5CNB50-M2812-RU", 8558 },
            { "LTV-5CNM20-F28-RU", 8561 },
            { "LTV-5CNSD20-Z20-RU", 8562 },
            { "LTV-5CNSD20-Z33-RU", 8563 },
        };

        /// <summary>True for an intercom or call panel model (DKS, DK, DS, S06, AD...).</summary>
        public bool IsIntercom
        {
            get
            {
                foreach (var prefix in new[] { "DKS", "DK103", "DS0", "DSN", "DS85", "DP303", "S03", "S06", "AD103", "AD209", "ADDI", "BVA", "DC11", "B101S", "B102S", "B850102S" })
                    if (Model.StartsWith(prefix, StringComparison.Ordinal))
                        return true;
                return false;
            }
        }

        /// <summary>Fills what was left to the model: firmware, device type, name, MAC.</summary>
        public void Complete()
        {
            if (string.IsNullOrEmpty(Firmware))
                Firmware = IsIntercom ? "3.5.0.0.2.25.12" : "3.1.0.0.3.17.46";
            if (DeviceType < 0)
                DeviceType = KnownModels.TryGetValue(Model, out int type) ? type : 1024;
            if (string.IsNullOrEmpty(Name))
                Name = Model;
            if (string.IsNullOrEmpty(Mac))
                Mac = string.Format(CultureInfo.InvariantCulture, "00-0C-A5-{0:X2}-{1:X2}-{2:X2}", (DeviceId >> 16) & 0xFF, (HttpPort >> 8) & 0xFF, HttpPort & 0xFF);
        }

        /// <summary>The address the device reports as its own (the listen address, or this machine's when that is 0.0.0.0).</summary>
        public string ReportedIp
        {
            get
            {
                if (Ip != "0.0.0.0")
                    return Ip;
                try
                {
                    foreach (var address in Dns.GetHostAddresses(Dns.GetHostName()))
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                            return address.ToString();
                }
                catch (Exception)
                {
                }
                return "127.0.0.1";
            }
        }

        public DeviceOptions Clone()
        {
            return (DeviceOptions)MemberwiseClone();
        }

        public const string Usage =
            "BSeriesCamera [--ip 127.0.0.1] [--http 8080] [--rtsp 8554] [--data 5000] [--search 5001]\n" +
            "              [--model B2230] [--firmware 3.1.0.0.3.17.46] [--login admin] [--password admin]\n" +
            "              [--type <DVS_MACHINE_TYPE>] [--id 1] [--name <host name>] [--mac 00-0C-A5-00-1F-90]\n" +
            "              [--reboot-seconds 5] [--alarm-seconds 5] [--clip-seconds 10] [--work <folder>]\n" +
            "Lines on standard input: input [N] [on|off] | call [N|sos] | motion [N] [on|off]\n" +
            "              | output [N] [on|off] [RFID:key|CODE:code] | pir [on|off] | doorbell [N] [long] | tamper [N] [on|off]\n" +
            "              | reboot | reset [network] | status | quit";

        /// <summary>Reads "--name value" pairs; throws ArgumentException on an unknown name or a bad number.</summary>
        public static DeviceOptions Parse(string[] args)
        {
            var options = new DeviceOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                if (name == "-h" || name == "--help")
                    throw new ArgumentException(Usage);
                if (i + 1 >= args.Length)
                    throw new ArgumentException("No value after " + name + "\n" + Usage);
                string value = args[++i];
                switch (name)
                {
                    case "--ip": IPAddress.Parse(value); options.Ip = value; break;
                    case "--http": options.HttpPort = ParsePort(name, value); break;
                    case "--rtsp": options.RtspPort = ParsePort(name, value); break;
                    case "--data": options.DataPort = ParsePort(name, value); break;
                    case "--search": options.SearchPort = ParsePort(name, value); break;
                    case "--model": options.Model = value; break;
                    case "--firmware": options.Firmware = value; break;
                    case "--web-version": options.WebVersion = value; break;
                    case "--login": options.Login = value; break;
                    case "--password": options.Password = value; break;
                    case "--type": options.DeviceType = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--id": options.DeviceId = uint.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--name": options.Name = value; break;
                    case "--mac": options.Mac = value.Replace(':', '-').ToUpperInvariant(); break;
                    case "--reboot-seconds": options.RebootSeconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--alarm-seconds": options.AlarmSeconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--clip-seconds": options.ClipSeconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--work": options.WorkFolder = value; break;
                    default: throw new ArgumentException("Unknown argument " + name + "\n" + Usage);
                }
            }
            options.Complete();
            return options;
        }

        private static int ParsePort(string name, string value)
        {
            int port = int.Parse(value, CultureInfo.InvariantCulture);
            if (port <= 0 || port > 65535)
                throw new ArgumentException(name + ": no port " + value);
            return port;
        }
    }
}
