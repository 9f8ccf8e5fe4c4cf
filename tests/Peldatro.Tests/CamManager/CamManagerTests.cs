using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Peldatro.Camera;
using Peldatro.CamManager;
using VideoSource;
using Xunit;
using Manager = Peldatro.CamManager.CamManager;

namespace Peldatro.Tests.CamManager
{
    public class CamManagerTests
    {
        // The series a model belongs to (GetCamTypeByModel) and the device class CreateCam builds for it: the series
        // plug-ins built in, the NVRs through Peldatro.NVR's NVRProvider, the SM and RK plug-ins found by file name in the
        // program's folder through Peldatro.TypeLoader's TypeLoader.
        [Theory]
        [InlineData("B2230", CamType.BSeries, "Peldatro.BSeries.B900Cam")]
        [InlineData("BD65-1", CamType.BDSeries, "Peldatro.BDSeries.Camera")]
        [InlineData("N1000", CamType.NSeries, "Peldatro.NSeries.Camera")]
        [InlineData("BS1114", CamType.BSSeries, "Peldatro.BSSeries.Camera")]
        [InlineData("SV2005DB", CamType.Peldatro_SV_SERIES, "Peldatro.SVSeries.Camera")]
        [InlineData("BDR16V", CamType.NVR, "Peldatro.BDRSeries.Device")]
        [InlineData("", CamType.SM_Series, "Peldatro.SMSeries.DeviceSM")]
        [InlineData("", CamType.RKSeries, "Peldatro.RKSeries.DeviceRK")]
        public void CreateCam_BuildsTheSeriesDeviceForTypeAndModel(string model, CamType type, string expectedClass)
        {
            if (model != "")
                Assert.Equal(type, Manager.GetCamTypeByModel(model));

            var conString = new ConString { ip = "127.0.0.1", port = 5000, HttpPort = 80, login = "admin", password = "admin" };
            IAMCamera cam = Manager.CreateCam(type, conString, model);
            try
            {
                Assert.NotNull(cam);
                Assert.Equal(expectedClass, cam.GetType().FullName);
                Assert.Equal("127.0.0.1", cam.conString.ip);
                Assert.Equal(type, cam.type);
            }
            finally
            {
                (cam as IDisposable)?.Dispose();
            }
        }

        // A model no series claims is Unknown; CreateCam makes nothing for it.
        [Fact]
        public void UnknownModel_NoSeriesAndNoDevice()
        {
            Assert.Equal(CamType.Unknown, Manager.GetCamTypeByModel("XYZ-1"));
            Assert.Null(Manager.CreateCam(CamType.Unknown, new ConString { ip = "127.0.0.1" }));
        }
    }

    /// <summary>A pool of its own for each run, instead of the program's shared CamConnectionPool.instance.</summary>
    internal sealed class Pool : CamConnectionPool
    {
    }

    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH).
    public class CamConnectionPoolTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "campool-" + Guid.NewGuid().ToString("N"));
        private readonly List<CamConnectionPool> pools = new List<CamConnectionPool>();
        private string Db => Path.Combine(dir, "SETTINGS.FDB");

        public void Dispose()
        {
            foreach (var pool in pools)
                pool.RemoveConnection(pool.GetConnectionList());
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private Pool NewPool()
        {
            var pool = new Pool();
            pools.Add(pool);
            return pool;
        }

        // The camera table as the settings window fills it: a row added to CameraListData, its connection made
        // from the row, then UpdateCameraInfo writes the table; a new pool reads it back and builds the device.
        [Fact]
        public void CameraTable_SavedAndReloadedWithItsDevice()
        {
            var pool = NewPool();
            pool.LoadSettings(Db);
            DataTable table = pool.CameraListData;
            Assert.Empty(table.Rows);

            DataRow row = table.NewRow();
            row["CameraID"] = CameraListSerialization.GetCameraID(Db);
            row["Name"] = "Gate";
            row["MacAddress"] = "00-11-22-33-44-55";
            row["IP"] = "127.0.0.1";
            row["Port"] = 5000;
            row["Http"] = 8080;
            row["RtspPort"] = 8554;
            row["Login"] = "admin";
            row["Pass"] = "secret";
            row["Channel"] = 0;
            row["CamType"] = CamType.BSeries.ToString();
            row["CamModel"] = "B2230";
            table.Rows.Add(row);
            CamConnection created = pool.CreateConnection(row);
            Assert.Equal("Gate", created.Camera.DeviceName);

            pool.UpdateCameraInfo();

            var reloaded = NewPool();
            reloaded.LoadSettings(Db);
            DataRow saved = Assert.Single(reloaded.CameraListData.Rows.Cast<DataRow>());
            Assert.Equal("00-11-22-33-44-55", saved["MacAddress"]);
            Assert.Equal("B2230", saved["CamModel"]);
            IAMCamera camera = Assert.Single(reloaded.GetCameraList());
            Assert.Equal("Peldatro.BSeries.B900Cam", camera.GetType().FullName);
            Assert.Equal(Convert.ToInt32(saved["CameraID"]), camera.CameraID);
            Assert.Equal("Gate", camera.DeviceName);
            Assert.Equal("127.0.0.1", camera.conString.ip);
            Assert.Equal(5000, camera.conString.port);
            Assert.Equal(8080, camera.conString.HttpPort);
            Assert.Equal("secret", camera.conString.password);
            Assert.Same(reloaded.GetConnectionForCamera(camera.CameraID), reloaded.GetConnectionList().Single());
        }

        // Removing the cameras of an empty selection removes none of the stored ones.
        [Fact]
        public void DeleteCameraInfo_NoIds_KeepsStoredCameras()
        {
            var pool = NewPool();
            pool.LoadSettings(Db);
            DataRow row = pool.CameraListData.NewRow();
            row["CameraID"] = CameraListSerialization.GetCameraID(Db);
            row["MacAddress"] = "00-11-22-33-44-99";
            row["IP"] = "127.0.0.1";
            pool.CameraListData.Rows.Add(row);
            CameraListSerialization.WriteCameraInfoList(Db, pool.CameraListData);

            CameraListSerialization.DeleteCameraInfo(Db, new List<int>());

            Assert.Single(CameraListSerialization.ReadCameraInfoList(Db).Rows);
        }

        // A URL and a full-screen profile given to a stored camera are written with the rest of its row.
        [Fact]
        public void StoredCamera_UrlAndScreenProfileWrittenOnUpdate()
        {
            var pool = NewPool();
            pool.LoadSettings(Db);
            DataRow row = pool.CameraListData.NewRow();
            row["CameraID"] = CameraListSerialization.GetCameraID(Db);
            row["Name"] = "Yard";
            row["MacAddress"] = "00-11-22-33-44-77";
            row["IP"] = "127.0.0.1";
            pool.CameraListData.Rows.Add(row);
            CameraListSerialization.WriteCameraInfoList(Db, pool.CameraListData);

            row["URL"] = "rtsp://127.0.0.1:8554/live";
            row["FullScreenProfile"] = "main";
            CameraListSerialization.WriteCameraInfoList(Db, pool.CameraListData);

            DataRow stored = CameraListSerialization.ReadCameraInfoList(Db).Rows.Cast<DataRow>().Single();
            Assert.Equal("rtsp://127.0.0.1:8554/live", stored["URL"]);
            Assert.Equal("main", stored["FullScreenProfile"]);
        }

        // A camera reached by address that is given a URL in its row switches to a URL connection string.
        [Fact]
        public void UrlGivenToCameraRow_SwitchesItsConnectionString()
        {
            var pool = NewPool();
            pool.LoadSettings(Db);
            DataRow row = pool.CameraListData.NewRow();
            row["CameraID"] = CameraListSerialization.GetCameraID(Db);
            row["MacAddress"] = "00-11-22-33-44-88";
            row["IP"] = "127.0.0.1";
            row["Port"] = 5000;
            row["Http"] = 8080;
            row["Channel"] = 0;
            row["CamType"] = CamType.BSeries.ToString();
            row["CamModel"] = "B2230";
            pool.CameraListData.Rows.Add(row);
            IAMCamera camera = pool.CreateConnection(row).Camera;

            row["URL"] = "rtsp://127.0.0.1:8554/live";
            pool.UpdateCameraInfoFromRow(row);

            Assert.Equal("rtsp://127.0.0.1:8554/live", Assert.IsType<UrlConString>(camera.conString).Url);
            Assert.Equal("127.0.0.1", camera.conString.ip);
            Assert.Equal(8080, camera.conString.HttpPort);
        }

        // A stored row without ports, channel, profile, series or model (an older table) is completed with the
        // defaults (data and web port 80, RTSP 554, channel 0) when the pool loads it, and written back.
        [Fact]
        public void RowWithoutPorts_RestoredToDefaultsAndWrittenBack()
        {
            var pool = NewPool();
            pool.LoadSettings(Db);
            DataRow row = pool.CameraListData.NewRow();
            row["CameraID"] = CameraListSerialization.GetCameraID(Db);
            row["Name"] = "Old";
            row["MacAddress"] = "00-11-22-33-44-66";
            row["IP"] = "127.0.0.1";
            pool.CameraListData.Rows.Add(row);
            CameraListSerialization.WriteCameraInfoList(Db, pool.CameraListData);

            NewPool().LoadSettings(Db);

            DataRow stored = CameraListSerialization.ReadCameraInfoList(Db).Rows.Cast<DataRow>().Single();
            Assert.Equal(80, Convert.ToInt32(stored["Port"]));
            Assert.Equal(80, Convert.ToInt32(stored["Http"]));
            Assert.Equal(554, Convert.ToInt32(stored["RtspPort"]));
            Assert.Equal(0, Convert.ToInt32(stored["Channel"]));
        }
    }
}
