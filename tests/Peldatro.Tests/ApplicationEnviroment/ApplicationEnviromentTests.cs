using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Peldatro.ApplicationEnviroment;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.ApplicationEnviroment
{
    public class ApplicationEnviromentTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "appenv-" + Guid.NewGuid().ToString("N"));
        private string Db => Path.Combine(dir, "SETTINGS.FDB");

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // The client's settings saved at exit and loaded at the next start (RenveBex MainApp/Program).
        [Fact]
        public void ClientSettings_SavedAndLoadedThroughSettingsDb()
        {
            var saved = new Settings
            {
                PTZSpeed = 70,
                borderWidth = 5,
                activeBorderColor = Color.Red,
                FullscreenStart = true,
                FrameStoredFolder = "C:\\Frames",
                StreamDisplayState = VideoStreamDisplayState.Resize,
                AudioCaptureDeviceID = "mic-1",
            };
            saved.FormResolution = new Peldatro.AudioVideoFormats.VideoResolution(1920, 1080);
            saved.SaveSettings(Db);

            var loaded = new Settings();
            loaded.LoadSetting(Db);

            Assert.Equal(70, loaded.PTZSpeed);
            Assert.Equal(5, loaded.borderWidth);
            Assert.Equal(Color.Red.ToArgb(), loaded.activeBorderColor.ToArgb());
            Assert.True(loaded.FullscreenStart);
            Assert.Equal("C:\\Frames", loaded.FrameStoredFolder);
            Assert.Equal(VideoStreamDisplayState.Resize, loaded.StreamDisplayState);
            Assert.Equal("mic-1", loaded.AudioCaptureDeviceID);
            Assert.Null(loaded.AudioRenderDeviceID);
            Assert.Equal("1920x1080", loaded.FormResolution.Representation);
        }

        [Fact]
        public void KeyValueTable_OverwritesStoredKeys_KeepsGivenValueOfUnstoredKeys()
        {
            AppEnv.WriteAppSettings("Monitor1CurrentView", 3, Db, "JoystickSettings");
            AppEnv.WriteAppSettings("Monitor1CurrentView", 4, Db, "JoystickSettings");

            var ht = new Hashtable { { "Monitor1CurrentView", null }, { "MonopolyEnable", "" } };
            AppEnv.ReadAppSettings(ref ht, Db, "JoystickSettings");

            Assert.Equal("4", ht["Monitor1CurrentView"]);
            Assert.Equal("", ht["MonopolyEnable"]);
            Assert.Null(AppEnv.ReadAppSettings("MonopolyEnable", Db, "JoystickSettings"));
            Assert.Null(AppEnv.ReadAppSettings("Monitor1CurrentView", Db, "AppSettings"));
        }
    }
}
