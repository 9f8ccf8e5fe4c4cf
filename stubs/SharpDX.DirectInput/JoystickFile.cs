// Stand-in for the joystick hardware behind SharpDX.DirectInput: the text file that the environment
// variable DIRECTINPUT_JOYSTICK_FILE names. One "key value" pair a line, '#' starts a comment:
//   name Joystick        the device's instance name (default "Joystick")
//   x 32767              X axis, 0..65535 (default 32767, the centre)
//   y 32767              Y axis, 0..65535 (default 32767)
//   buttons 0 3          zero-based numbers (0..127) of the buttons held down; none when absent
// The joystick is attached while the file exists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SharpDX.DirectInput
{
    internal static class JoystickFile
    {
        public const string EnvironmentVariable = "DIRECTINPUT_JOYSTICK_FILE";
        public const string DefaultName = "Joystick";
        public static readonly Guid InstanceGuid = new Guid("6f1d2b30-4c8e-11d0-8a2c-0000f8755d4f");

        private const int AxisMax = 65535;
        private const int AxisCentre = 32767;

        public class Values
        {
            public string Name = DefaultName;
            public int X = AxisCentre;
            public int Y = AxisCentre;
            public List<int> Buttons = new List<int>();
        }

        private static string Path => Environment.GetEnvironmentVariable(EnvironmentVariable);

        public static bool Exists => !string.IsNullOrEmpty(Path) && File.Exists(Path);

        /// <summary>The file's values, or null when it cannot be read or a line is malformed.</summary>
        public static Values Read()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(Path);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }

            var values = new Values();
            foreach (string raw in lines)
            {
                int comment = raw.IndexOf('#');
                string line = (comment >= 0 ? raw.Substring(0, comment) : raw).Trim();
                if (line.Length == 0)
                    continue;
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0].ToLowerInvariant())
                {
                    case "name":
                        values.Name = line.Substring(words[0].Length).Trim();
                        break;
                    case "x":
                        if (words.Length != 2 || !TryAxis(words[1], out values.X))
                            return null;
                        break;
                    case "y":
                        if (words.Length != 2 || !TryAxis(words[1], out values.Y))
                            return null;
                        break;
                    case "buttons":
                        for (int i = 1; i < words.Length; i++)
                        {
                            if (!int.TryParse(words[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out int button) || button < 0 || button > 127)
                                return null;
                            values.Buttons.Add(button);
                        }
                        break;
                    default:
                        return null;
                }
            }
            return values;
        }

        private static bool TryAxis(string text, out int value)
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return false;
            value = Math.Max(0, Math.Min(AxisMax, value));
            return true;
        }
    }
}
