using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Peldatro.JoystickManagement;
using Xunit;

namespace Peldatro.Tests.Joystick
{
    // The joystick as RenveBex MainApp joins it: JoystickController polls the device (the
    // SharpDX.DirectInput stand-in, whose stick and buttons are the lines of the file that
    // DIRECTINPUT_JOYSTICK_FILE names) and JoystickSettings/VelocityIntervals turn what it
    // reports into a camera command and a speed.
    public class JoystickControllerTests : IDisposable
    {
        private const string FileVariable = "DIRECTINPUT_JOYSTICK_FILE";
        private readonly string file = Path.Combine(Path.GetTempPath(), "joystick-" + Guid.NewGuid().ToString("N") + ".txt");

        public JoystickControllerTests()
        {
            Move("x 32767", "y 32767");
            Environment.SetEnvironmentVariable(FileVariable, file);
        }

        public void Dispose()
        {
            JoystickController.instance.DisconnectJoystick();
            Environment.SetEnvironmentVariable(FileVariable, null);
            File.Delete(file);
        }

        private void Move(params string[] lines)
        {
            string next = file + ".new";
            File.WriteAllLines(next, lines);
            if (File.Exists(file))
                File.Replace(next, file, null);
            else
                File.Move(next, file);
        }

        [Fact]
        public void StickAndButtonOfTheDeviceReachTheCommandAndSpeedMapping()
        {
            var pressed = new BlockingCollection<JoystickPressButtons>();
            var released = new BlockingCollection<JoystickPressButtons>();
            var movedRight = new BlockingCollection<int>();
            JoystickButtonEventHandler down = (s, e) => pressed.Add(e.ButtonCode);
            JoystickButtonEventHandler up = (s, e) => released.Add(e.ButtonCode);
            JoystickMoveEventHandler move = (x, y) => { if (x > 0) movedRight.Add(x); };

            // Connecting takes the centre the stick rests at.
            JoystickController.instance.ConnectJoystick();
            Assert.NotNull(JoystickController.joystick);
            JoystickController.instance.JoystickButtonDown += down;
            JoystickController.instance.JoystickButtonUp += up;
            JoystickController.instance.JoystickMove += move;
            try
            {
                // Stick fully right, the third button held.
                Move("x 65535", "y 32767", "buttons 2");

                Assert.True(pressed.TryTake(out JoystickPressButtons button, 3000));
                string command = (string)JoystickSettings.instance.Buttons.Single(b => b.Value == (int)button).Key;
                Assert.Equal("ZoomPlus", command);

                Assert.True(movedRight.TryTake(out int offsetX, 3000));
                int speed = VelocityIntervals.GetCurVelocityX((uint)offsetX, (uint)JoystickController.joystick.MaxOffsetX,
                                                              (uint)JoystickSettings.instance.JoystickMaxVelocityH);
                Assert.Equal(JoystickSettings.instance.JoystickMaxVelocityH, speed);

                Move("x 32767", "y 32767");
                Assert.True(released.TryTake(out JoystickPressButtons releasedButton, 3000));
                Assert.Equal(button, releasedButton);
            }
            finally
            {
                JoystickController.instance.JoystickButtonDown -= down;
                JoystickController.instance.JoystickButtonUp -= up;
                JoystickController.instance.JoystickMove -= move;
            }
        }

        // The first move left and up, before any move right or down, gives speed on both axes as RenveBex MainApp asks
        // for it (the largest travel from the centre either way is the speed range).
        [Fact]
        public void StickMovedLeftAndUpFirst_GivesFullSpeed()
        {
            var moved = new BlockingCollection<Tuple<int, int>>();
            JoystickMoveEventHandler move = (x, y) => { if (x < 0 && y < 0) moved.Add(Tuple.Create(x, y)); };
            JoystickController.instance.ConnectJoystick();
            JoystickController.instance.JoystickMove += move;
            try
            {
                Move("x 0", "y 0");

                Assert.True(moved.TryTake(out Tuple<int, int> offset, 3000));
                Assert.Equal(JoystickSettings.instance.JoystickMaxVelocityH, VelocityIntervals.GetCurVelocityX((uint)Math.Abs(offset.Item1),
                    (uint)JoystickController.joystick.MaxOffsetX, (uint)JoystickSettings.instance.JoystickMaxVelocityH));
                Assert.Equal(JoystickSettings.instance.JoystickMaxVelocityV, VelocityIntervals.GetCurVelocityY((uint)Math.Abs(offset.Item2),
                    (uint)JoystickController.joystick.MaxOffsetY, (uint)JoystickSettings.instance.JoystickMaxVelocityV));
            }
            finally
            {
                JoystickController.instance.JoystickMove -= move;
            }
        }

        // A poll that fails because the controller was pulled out releases it, so the next device
        // notification connects the controller again and the stick is read once more.
        [Fact]
        public void UnpluggedController_IsReleasedAndReadAgainAfterReplugging()
        {
            var movedRight = new BlockingCollection<int>();
            JoystickMoveEventHandler move = (x, y) => { if (x > 0) movedRight.Add(x); };
            JoystickController.instance.ConnectJoystick();
            Assert.NotNull(JoystickController.joystick);
            JoystickController.instance.JoystickMove += move;
            try
            {
                File.Delete(file);
                Assert.True(System.Threading.SpinWait.SpinUntil(() => JoystickController.joystick == null, 3000));

                Move("x 32767", "y 32767");
                JoystickController.instance.OnDeviceNodesChangedEvent();
                Move("x 65535", "y 32767");
                Assert.True(movedRight.TryTake(out _, 3000));
            }
            finally
            {
                JoystickController.instance.JoystickMove -= move;
            }
        }
    }
}
