/*
 * Tests a round trip through TextTemplateRepositor. SaveParamsAsTemplate returns an XmlDocument
 * describing the settings, and the test saves it as "<model>_<firmware>.xml" in
 * settingsFilesFolder under Application.StartupPath. SaveParamsToRepository writes the values into
 * a temporary .bst file. LoadParamsFromRepository then reads the .bst back and reports the model
 * and firmware stored in it; it rebuilds settings only when the matching description file is
 * found. Each test gets its own random .bst name, and Dispose removes the .bst and the
 * description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Peldatro.Camera;
using Peldatro.TemplateRepositor;
using Xunit;

namespace Peldatro.Tests.TemplateRepositor
{
    public class TextTemplateRepositorTests : IDisposable
    {
        private const string Model = "TT-100";
        private const string Firmware = "1.2.3";
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test writes its own .bst.
        /// </summary>
        private readonly string bst = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bst");
        /// <summary>
        /// This is the path the loader is expected to look up for Model and Firmware. The second
        /// test saves TT-200, so no file exists at its path.
        /// </summary>
        private readonly string description = Path.Combine(Application.StartupPath, TextTemplateRepositor.settingsFilesFolder, Model + "_" + Firmware + ".xml");

        public void Dispose()
        {
            // File.Delete does nothing for a missing file, so cleanup also works for the test that
            // never writes a description.
            File.Delete(bst);
            File.Delete(description);
            try { Directory.Delete(Path.GetDirectoryName(description)); } catch (IOException) { } // only when empty
        }

        /// <summary>
        /// Builds one description of each item type (Integer, Str, Enumeration), each with a value
        /// the load must reproduce. A fresh list is built on every call, so the two save calls
        /// share no objects.
        /// </summary>
        private static List<SettingsItemDescription> Settings()
        {
            var brightness = new SettingsItemDescription("Image.", "Brightness", SettingsItemTypes.Integer) { minval = 0, maxval = 100, defval = 70 };
            var title = new SettingsItemDescription("OSD.", "Title", SettingsItemTypes.Str) { maxlen = 32, defstrval = "Front door" };
            var mode = new SettingsItemDescription("Image.", "Mode", SettingsItemTypes.Enumeration) { selvalIndex = 2 };
            mode.SetValues("auto", "day", "night");
            var list = new List<SettingsItemDescription> { brightness, title, mode };
            foreach (var s in list)
                s.SetPaths(s.group + s.name, s.group + s.name);
            return list;
        }

        /// <summary>
        /// Loads through a fresh repositor, with isProtected starting true. The assert then shows
        /// that the loader itself clears the flag for this file. Model and firmware are passed by
        /// ref and come back as read from the .bst.
        /// </summary>
        private List<SettingsItemDescription> Load(ref string model, ref string firmware)
        {
            var loaded = new List<SettingsItemDescription>();
            bool isProtected = true;
            string pwdHash = null;
            new TextTemplateRepositor { Filename = bst }.LoadParamsFromRepository(loaded, ref model, ref firmware, Guid.Empty, ref isProtected, ref pwdHash);
            Assert.False(isProtected);
            return loaded;
        }

        // "Save as template" writes the model's description, the camera's values go into the .bst, and
        // the plug-ins' UpdateFirmware(".bst") loads them back as settings
        [Fact]
        public void SavedTemplate_LoadsBackForItsModelAndFirmware()
        {
            var repositor = new TextTemplateRepositor { Filename = bst };
            repositor.SaveParamsAsTemplate(Settings(), Model, Firmware, out XmlDocument camDescription);
            // XmlDocument.Save does not create missing folders, so the settings folder is created
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(description));
            camDescription.Save(description);
            repositor.SaveParamsToRepository(Settings(), Model, Firmware);

            string model = "", firmware = "";
            List<SettingsItemDescription> loaded = Load(ref model, ref firmware);

            Assert.Equal(Model, model);
            Assert.Equal(Firmware, firmware);
            // All three items come back, each carrying the value it was saved with.
            Assert.Equal(3, loaded.Count);
            Assert.Equal(70, loaded.Find(s => s.name == "Brightness").defval);
            Assert.Equal("Front door", loaded.Find(s => s.name == "Title").defstrval);
            SettingsItemDescription mode = loaded.Find(s => s.name == "Mode");
            Assert.Equal(2, mode.selvalIndex);
            Assert.Equal(new[] { "Image", "Mode" }, mode.path);
        }

        // A template of a model/firmware with no description loads no settings, but still names its
        // model and firmware (Peldatro.NSeries compares them with the camera's)
        [Fact]
        public void TemplateWithoutDescription_LoadsNoSettingsButNamesItsModel()
        {
            new TextTemplateRepositor { Filename = bst }.SaveParamsToRepository(Settings(), "TT-200", Firmware);

            string model = "", firmware = "";
            List<SettingsItemDescription> loaded = Load(ref model, ref firmware);

            Assert.Equal("TT-200", model);
            Assert.Equal(Firmware, firmware);
            Assert.Empty(loaded);
        }
    }
}
