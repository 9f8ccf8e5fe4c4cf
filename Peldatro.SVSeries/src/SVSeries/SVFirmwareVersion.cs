using System;
using System.Linq;
using System.Text.RegularExpressions;
using Peldatro.Camera;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Версия прошивки SV: "платформа.major.сборка.minor[.revision]...", напр. 51.7.58.75.0
    /// (первое число - платформа, как и первая цифра в имени файла MSFImage_*, третье - сборка).
    /// </summary>
    [Serializable]
    public class SVFirmwareVersion : FirmwareVersion
    {
        public SVFirmwareVersion(string firmwareVersionString) : base(firmwareVersionString) { }

        public uint Platform => Levels[0];

        public SVSoftwareVersion Software => new SVSoftwareVersion(Levels[1], Levels[3], Levels.Length > 4 ? Levels[4] : 0);

        protected override bool OnParseString(string firmwareVersionString)
        {
            var match = Regex.Match(firmwareVersionString, @"^\d+(\.\d+){3,}");
            if (!match.Success)
                return false;
            Levels = match.Value.Split('.').Select(uint.Parse).ToArray();
            return true;
        }
    }
}
