/*
 * Checks when a grid cell's DeviceImage turns from fetching single pictures to asking the camera
 * for its video stream or for a connect. PictureCamera is a TestDevice whose answers the tests
 * script: GetImageAsync hands out queued PNG bytes, and the stream and connect calls only set
 * events. Each test drives DeviceImage or a RepresentImageDevice cell and sets the camera's status
 * field by hand. It then waits up to five seconds for a stream request, or rules one out.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Tests.CameraDevice;
using RenveBex.Forms.MasterGrids.Components.RepresentImageDevice;
using RenveBex.Forms.MasterGrids.Core.Worker;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.RenveBex
{
    /// <summary>
    /// A cell of the user-grid editor (MasterGrids) and the DeviceImage that fetches its picture, over a
    /// camera that hands out the pictures queued for it and notes when its stream or a connect is asked for.
    /// </summary>
    public class UserGridCellTests
    {
        private sealed class PictureCamera : TestDevice
        {
            public readonly ConcurrentQueue<byte[]> Pictures = new ConcurrentQueue<byte[]>();
            public readonly ManualResetEventSlim StreamAsked = new ManualResetEventSlim();
            public readonly ManualResetEventSlim ConnectAsked = new ManualResetEventSlim();

            public PictureCamera() : base("192.168.1.40", 0, new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x77 }, "Hall") { }

            /// <summary>
            /// Completes at once with the next queued picture, or with null when the queue is
            /// empty, which is how a fetch without a picture is made.
            /// </summary>
            public override Task<byte[]> GetImageAsync(ImageFormat imageFormat = null, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default)
                => Task.FromResult(Pictures.TryDequeue(out byte[] picture) ? picture : null);

            public override HHERR_CODE GetVideoStream() { StreamAsked.Set(); return 0; }

            public override void ConnectWithAdditionalFunction(ConnectAdditionalFunction functions, TimeSpan timeout) => ConnectAsked.Set();
        }

        /// <summary>
        /// Encodes a blank 4 by 3 bitmap as PNG so the camera hands out bytes that decode as a real
        /// image.
        /// </summary>
        private static byte[] Png()
        {
            using (var bitmap = new Bitmap(4, 3))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void AFetchWithoutAPictureAfterOneWithAPictureOpensTheStream()
        {
            var camera = new PictureCamera { status = ConStatus.Connected };
            camera.Pictures.Enqueue(Png());
            var pictures = new BlockingCollection<Image>();
            var deviceImage = new DeviceImage { SetDevice = camera };
            // Delivered pictures land in a blocking collection, so the test can wait for a
            // delivery that comes on another thread.
            deviceImage.ImageHandler += pictures.Add;

            deviceImage.GetImage();
            Assert.True(pictures.TryTake(out Image picture, 5000));
            picture.Dispose();
            // The queue is empty now, so this fetch gets null from the camera and is expected to
            // lead to a stream request.
            deviceImage.GetImage();

            Assert.True(camera.StreamAsked.Wait(5000));
            deviceImage.Dispose();
        }

        [Fact]
        public void AFetchAfterStopOpensTheStreamWhenTheRebootedCameraConnects()
        {
            var camera = new PictureCamera { status = ConStatus.Rebooting };
            var deviceImage = new DeviceImage { SetDevice = camera };

            // The camera is still Rebooting when Stop and the fetch run, so the fetch must first
            // ask for a connect.
            deviceImage.Stop();
            deviceImage.GetImage();
            Assert.True(camera.ConnectAsked.Wait(5000));
            camera.status = ConStatus.Connected;

            Assert.True(camera.StreamAsked.Wait(5000));
            deviceImage.Dispose();
        }

        [Fact]
        public void DisposingTheFormStopsTheCellsFetch()
        {
            var camera = new PictureCamera { status = ConStatus.Rebooting };
            using (var form = new Form())
            {
                var cell = new RepresentImageDevice(new Point(0, 0));
                form.Controls.Add(cell);
                form.Controls.Add(new RepresentImageDevice(new Point(0, 1))); // an empty cell
                cell.SetDevice(new CamConnection(camera, true));
                // The connect is awaited inside the using block, so the cell's fetch is running
                // before the form is disposed.
                Assert.True(camera.ConnectAsked.Wait(5000));
            }
            // A fetch still running after disposal would now find the camera Connected and ask for
            // the stream, so no request within five seconds shows disposal ended it.
            camera.status = ConStatus.Connected;

            Assert.False(camera.StreamAsked.Wait(5000));
        }
    }
}
