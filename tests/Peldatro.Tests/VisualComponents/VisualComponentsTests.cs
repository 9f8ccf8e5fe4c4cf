/*
 * Exercises the shared visual controls: the OSD font's glyph lookup, the TimeScale and VisualScale
 * sliders, IPTextBox parsing, BitmapButtonEx clamping and DigitalClock painting. Controls that
 * need layout are placed by Show on one form per test, which pumps messages once so sizes are real
 * before any value is read. FilledTimeScale gives every time-scale test the same one-hour bounds,
 * and Reported records the last time raised by CurrentTimeChanged during one move.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoSource;
using VisualComponents;
using Xunit;

namespace Peldatro.Tests.VisualComponents
{
    // Glyph lookup of the OSD font, as Peldatro.DirectDraw RGBTitleDrawHelper draws titles: no display needed.
    public class OsdCharacterTests
    {
        /// <summary>
        /// Every lookup passes the same final 9, so two glyphs differ only by character and offset.
        /// </summary>
        private static List<Rectangle> Glyph(char c, int x = 0, int y = 0)
        {
            return OsdCharacter.GetCharacter(c, x, y, 9).Rectangles;
        }

        [Fact]
        public void LookupSharesGlyphsAndPlacesThemAtThePosition()
        {
            // Cyrillic letters with a Latin outline, and zero with both capital O letters, share one glyph.
            Assert.Equal(Glyph('B'), Glyph('В'));
            Assert.Equal(Glyph('0'), Glyph('O'));
            Assert.Equal(Glyph('0'), Glyph('О'));
            Assert.NotEqual(Glyph('B'), Glyph('O'));

            Assert.NotEmpty(Glyph('A'));
            // Offsetting by (12, 3) must shift each rectangle by exactly that, in the same order,
            // with sizes unchanged.
            Assert.Equal(Glyph('A').Select(r => new Rectangle(r.X + 12, r.Y + 3, r.Width, r.Height)), Glyph('A', 12, 3));
        }

        [Fact]
        public void CharacterWithoutGlyphIsDrawnAsAsterisk()
        {
            // The test's premise is that '%' has no glyph of its own, so it must come back as the
            // asterisk's rectangles.
            Assert.Equal(Glyph('*'), Glyph('%'));
        }
    }

    // The controls below need an X display (xvfb-run), as the programs do.
    public class ScaleTests : IDisposable
    {
        /// <summary>
        /// The fixed base time keeps every bound and expected time exact and independent of the
        /// clock.
        /// </summary>
        private static readonly DateTime T12 = new DateTime(2024, 5, 1, 12, 0, 0);
        /// <summary>
        /// The 640 px client width leaves room for the 600 px control placed at x = 10.
        /// </summary>
        private readonly Form form = new Form { ClientSize = new Size(640, 120) };

        public void Dispose()
        {
            form.Dispose();
        }

        private T Show<T>(T control) where T : Control
        {
            // The same bounds for every control keep the scale about 590 px wide, which
            // AssertNear's tolerance relies on.
            control.SetBounds(10, 10, 600, 40);
            form.Controls.Add(control);
            form.Show();
            // One message pump lets the control create its handle and lay out before the test
            // reads position-based values.
            Application.DoEvents();
            return control;
        }

        private TimeScale FilledTimeScale()
        {
            // Peldatro.FilePlayerEx MonthGridPlayerForm: the recordings of one hour; the first starts before it and
            // the last ends after it.
            var scale = Show(new TimeScale());
            // The recordings are given out of order and reach from 10 minutes before to 30 minutes
            // past the bounds, so begin and end must be clipped rather than taken from the data.
            scale.Fill(new List<TimeSpanBound>
            {
                new TimeSpanBound(T12.AddMinutes(40), T12.AddMinutes(90)),
                new TimeSpanBound(T12.AddMinutes(-10), T12.AddMinutes(20)),
            }, T12, T12.AddHours(1));
            return scale;
        }

        private static DateTime Reported(TimeScale scale, Action<TimeScale> move)
        {
            // It stays DateTime.MinValue when the move raises no event, which fails any AssertNear
            // that follows.
            DateTime reported = DateTime.MinValue;
            TimeScale.CurrentTimeChangedDelegate handler = (s, t) => reported = t;
            scale.CurrentTimeChanged += handler;
            move(scale);
            // Unsubscribing keeps later moves from overwriting a value that was already returned.
            scale.CurrentTimeChanged -= handler;
            return reported;
        }

        private static void AssertNear(DateTime expected, DateTime actual, TimeScale scale)
        {
            // The finger stands on whole pixels of a scale about 590 px wide.
            double pixel = scale.DurationMilliseconds / 1000.0 / 500;
            Assert.InRange(actual, expected.AddSeconds(-pixel), expected.AddSeconds(pixel));
        }

        [Fact]
        public void TimeScaleFingerJumpsToDataClippedToTheBounds()
        {
            var scale = FilledTimeScale();

            Assert.Equal(3600000, scale.DurationMilliseconds);
            // The data begins at 11:50, before the bounds, so the finger stops at noon.
            AssertNear(T12, Reported(scale, s => s.SetFingerToDataBegin(true)), scale);
            AssertNear(T12.AddHours(1), Reported(scale, s => s.SetFingerToDataEnd(true)), scale);
        }

        [Fact]
        public void TimeScaleKeepsThePlayTimeWhenTheBoundsChange()
        {
            var scale = FilledTimeScale();
            // A time set by the player is kept exactly, not rounded to the finger's pixel.
            scale.CurrentAbsoluteTime = T12.AddMinutes(45);
            Assert.Equal(T12.AddMinutes(45), scale.CurrentAbsoluteTime);

            // Once the finger is moved (the event clears the exact time), the finger keeps its time
            // on a wider scale and is clamped into a narrower one.
            Reported(scale, s => s.SetFingerToDataEnd(true));
            // Doubling the span keeps 13:00 inside the bounds, so the time is unchanged.
            scale.SetTimeBounds(T12, T12.AddHours(2));
            AssertNear(T12.AddHours(1), scale.CurrentAbsoluteTime, scale);
            // 13:00 now lies past the 12:30 end, so it is clamped to the end.
            scale.SetTimeBounds(T12, T12.AddMinutes(30));
            Assert.Equal(30 * 60000, scale.DurationMilliseconds);
            AssertNear(T12.AddMinutes(30), scale.CurrentAbsoluteTime, scale);
        }

        [Fact]
        public void TimeScaleGivesTheFingerTimeInMilliseconds()
        {
            // Peldatro.FilePlayerEx MonthGridPlayerForm shows this value as the play position.
            var scale = FilledTimeScale();
            Reported(scale, s => s.SetFingerToDataEnd(true));
            // 7200 ms is the same one-pixel tolerance of 7.2 s used by AssertNear.
            Assert.InRange(scale.CurrentTimeMilliseconds, 3600000 - 7200, 3600000 + 7200);
        }

        [Fact]
        public void VisualScaleMapsValueToFingerAndIgnoresValuesOutOfRange()
        {
            // Peldatro.FilePlayerEx volume and rate scales.
            var scale = Show(new VisualScale { Minimum = -10, Maximum = 10 });
            scale.Value = 5;
            // The range allows for rounding the value to a whole finger pixel.
            Assert.InRange(scale.Value, 4.9, 5.1);

            scale.Value = 11;
            // 11 exceeds Maximum 10, so the earlier value of about 5 stays.
            Assert.InRange(scale.Value, 4.9, 5.1);
        }
    }

    public class IPTextBoxTests : IDisposable
    {
        private readonly IPTextBox box = new IPTextBox();

        public void Dispose()
        {
            box.Dispose();
        }

        [Fact]
        public void TextIsFourNumbersJoinedByDots()
        {
            int changed = 0;
            box.TextChanged += (s, e) => changed++;
            box.Text = "192.168.1.10";
            Assert.Equal("192.168.1.10", box.Text);
            // A whole address assignment raises a single TextChanged, not one per number.
            Assert.Equal(1, changed);

            box.Text = "";
            // Clearing leaves four empty numbers, so only the three dots remain.
            Assert.Equal("...", box.Text);
        }

        [Fact]
        public void MalformedAddressThrowsAndClearsTheBoxes()
        {
            box.Text = "10.0.0.1";
            Assert.Throws<IPFormatException>(() => box.Text = "10.0.1");
            // The failed assignment also wiped the previous 10.0.0.1.
            Assert.Equal("...", box.Text);
            Assert.Throws<IPFormatException>(() => box.Text = "10.0.x.1");
        }

        [Fact]
        public void LimitsNeedFourNumbers()
        {
            box.Maximum = "10.20.30.40";
            box.Maximum = "1.2.3";
            box.Minimum = "1.a.3.4";
            // Both bad limits were ignored: Maximum keeps its last valid value and Minimum its
            // default.
            Assert.Equal("10.20.30.40", box.Maximum);
            Assert.Equal("0.0.0.0", box.Minimum);
        }
    }

    public class ClampButtonTests : IDisposable
    {
        private readonly BitmapButtonEx button = new BitmapButtonEx();

        public void Dispose()
        {
            button.Dispose();
        }

        [Fact]
        public void NegativeDelayTogglesAndListenersMayRefuseTheRelease()
        {
            // Peldatro.BSeries OutputContactControl / RenveBex output contacts: a click latches the contact button.
            button.ClampDelay = -1;
            bool refuse = true;
            // Only a release can be refused, and only while refuse is true; clamping itself always
            // goes through.
            button.ClampChanging += (s, e) => e.Cancel = e.Unclamp && refuse;

            button.SwitchClamped();
            Assert.True(button.IsClamped);
            button.SwitchClamped();
            // The second switch was a refused release.
            Assert.True(button.IsClamped);
            refuse = false;
            button.SwitchClamped();
            Assert.False(button.IsClamped);
        }

        [Fact]
        public void DelayReleasesByItselfAndDisablingReleasesAtOnce()
        {
            button.ClampDelay = 20;
            button.SwitchClamped();
            Assert.True(button.IsClamped);
            // Polls for up to 250 × 20 ms = 5 s for the 20 ms delay to release the button.
            for (int i = 0; i < 250 && button.IsClamped; i++)
                Thread.Sleep(20);
            Assert.False(button.IsClamped);

            // Disabling does not ask the listeners.
            button.ClampDelay = -1;
            button.SwitchClamped();
            // This listener is added after clamping and refuses everything, so a release here can
            // only come from disabling, which bypasses it.
            button.ClampChanging += (s, e) => e.Cancel = true;
            button.Enabled = false;
            Assert.False(button.IsClamped);
        }

        [Fact]
        public void DelaySetToZeroWhileClampedStillReleases()
        {
            button.ClampDelay = 60000;
            button.SwitchClamped();
            // Lowering a 60 s delay to zero while clamped must still end the clamp instead of
            // leaving it held.
            button.ClampDelay = 0;
            for (int i = 0; i < 250 && button.IsClamped; i++)
                Thread.Sleep(20);
            Assert.False(button.IsClamped);
        }
    }

    public class DigitalClockTests
    {
        [Fact]
        public void ClockPaintsAtItsDefaultSizeAndAfterAModeChange()
        {
            using (var clock = new DigitalClock.Clock())
            using (var bitmap = new Bitmap(300, 200))
            {
                // There is nothing to assert; the test fails only if painting throws at the
                // default size or after the mode change resizes the clock.
                clock.DrawToBitmap(bitmap, new Rectangle(0, 0, clock.Width, clock.Height));
                clock.DisplayMode = DigitalClock.DisplayMode.OnlyTime;
                clock.DrawToBitmap(bitmap, new Rectangle(0, 0, clock.Width, clock.Height));
            }
        }
    }
}
