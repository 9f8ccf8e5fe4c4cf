/*
 * Unit tests for helpers in the VideoSource library. TimeSpanBound is checked as an inclusive time
 * range: containment, overlap within a merge gap given in seconds, equality, cloning, ordering and
 * durations. The ToolsClass tests cover an unmanaged byte queue, IP formatting, byte-pattern and
 * MAC comparison, fixed-length string fields, camera type parsing and path checks. The remaining
 * classes check ScheduleElement cloning, how RatioTimeStampStatistic settles on a new value, and
 * parsing of a digest WWW-Authenticate header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.VideoSource
{
    public class TimeSpanBoundTests
    {
        private static readonly DateTime T10 = new DateTime(2024, 5, 1, 10, 0, 0);

        /// <summary>
        /// Builds a range from minute offsets after 10:00; for example, Bound(0, 30) runs from
        /// 10:00 to 10:30.
        /// </summary>
        private static TimeSpanBound Bound(int fromMinute, int toMinute)
        {
            return new TimeSpanBound(T10.AddMinutes(fromMinute), T10.AddMinutes(toMinute));
        }

        [Fact]
        public void Contains_IncludesBothBounds()
        {
            // MonthGridPlayerForm.HasGap: a file ending at 10:12 and the next at 10:25 lie in the
            // 10:00-10:30 slot, 10:40 does not.
            var slot = Bound(0, 30);

            Assert.True(slot.Contains(T10));
            Assert.True(slot.Contains(T10.AddMinutes(30)));
            Assert.True(slot.Contains(T10.AddMinutes(12)));
            Assert.False(slot.Contains(T10.AddMinutes(40)));
            // One tick before the low bound is already outside, so the bounds are exact.
            Assert.False(slot.Contains(T10.AddTicks(-1)));
        }

        [Fact]
        public void DefaultBound_CoversTheWholeTimeAxis()
        {
            // A default-constructed bound is expected to contain both DateTime.MinValue and
            // DateTime.MaxValue.
            var all = new TimeSpanBound();

            Assert.True(all.Contains(DateTime.MinValue));
            Assert.True(all.Contains(DateTime.MaxValue));
        }

        [Fact]
        public void IntersectsWith_OverlapOrGapWithinMergeSeconds()
        {
            var first = Bound(0, 10);

            Assert.True(first.IntersectsWith(Bound(5, 20), 0));
            // Ranges that only touch at 10:10 count as intersecting, in either order.
            Assert.True(first.IntersectsWith(Bound(10, 20), 0));
            Assert.True(Bound(10, 20).IntersectsWith(first, 0));
            // With 36 merge seconds, a gap of 36 s still counts as intersecting and 37 s does not.
            Assert.True(first.IntersectsWith(new TimeSpanBound(T10.AddMinutes(10).AddSeconds(36), T10.AddMinutes(20)), 36));
            Assert.False(first.IntersectsWith(new TimeSpanBound(T10.AddMinutes(10).AddSeconds(37), T10.AddMinutes(20)), 36));
            // Bound(11, 20) starts a minute after first ends, so with 0 merge seconds they do not
            // intersect.
            Assert.False(Bound(11, 20).IntersectsWith(first, 0));
        }

        [Fact]
        public void EqualBounds_AreEqualAndCloneIsIndependent()
        {
            // SourceStream.LoadFileList skips reloading when the same range comes again.
            var range = Bound(0, 30);
            var copy = (TimeSpanBound)range.Clone();

            // == compares by value, so a separately built 10:00–10:30 range equals range.
            Assert.True(range == Bound(0, 30));
            Assert.False(range != copy);
            // List.Contains uses Equals, so the clone must also match a new range by value.
            Assert.Contains(Bound(0, 30), new List<TimeSpanBound> { copy });
            // Changing the clone's highBound leaves range at 10:30, so the clone is a separate
            // object.
            copy.highBound = copy.highBound.AddMinutes(1);
            Assert.True(range != copy);
            Assert.Equal(T10.AddMinutes(30), range.highBound);
        }

        [Fact]
        public void Comparer_OrdersByLowThenHighBound()
        {
            var bounds = new List<TimeSpanBound> { Bound(20, 25), Bound(0, 30), Bound(0, 10) };

            bounds.Sort(new TimeSpanBoundComparer());

            // Ranges with the same low bound (10:00) are ordered by high bound, 10:10 before
            // 10:30. The range starting at 10:20 comes last even though it ends before 10:30.
            Assert.Equal(new[] { Bound(0, 10), Bound(0, 30), Bound(20, 25) }, bounds);
            Assert.Equal(0, Bound(0, 10).CompareTo(Bound(0, 10)));
        }

        [Fact]
        public void Durations_AndTextShowTheLength()
        {
            var halfHour = Bound(0, 30);

            Assert.Equal(30 * 60 * 1000, halfHour.TotalMilliseconds);
            Assert.Equal(30, halfHour.TotalMinutes);
            // A range ending one tick before the next midnight is just under one day long.
            Assert.True(new TimeSpanBound(T10.Date, T10.Date.AddDays(1).AddTicks(-1)).TotalDays < 1);
            // ToString shows the length of the range, not its endpoints.
            Assert.Equal("00:30:00", halfHour.ToString());
        }
    }

    public class ToolsClassTests
    {
        [Fact]
        public void UnmanagedByteQueue_ReadsBackInOrder()
        {
            // Each read moves the remaining bytes down within the same block.
            var data = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray();
            using (var queue = new UnmanagedByteQueue())
            {
                // Write returns the number of bytes it took, here all 10.
                Assert.Equal(10, queue.Write(data, data.Length));
                IntPtr buffer = Marshal.AllocHGlobal(10);
                try
                {
                    var read = new byte[10];
                    Assert.Equal(4, queue.Read(buffer, 4));
                    Marshal.Copy(buffer, read, 0, 4);
                    // Asking for 10 bytes when 6 remain returns 6, so Read hands over what is
                    // there rather than failing.
                    Assert.Equal(6, queue.Read(buffer, 10));
                    Marshal.Copy(buffer, read, 4, 6);
                    Assert.Equal(data, read);
                    Assert.Equal(0, queue.Length);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }

        [Fact]
        public void IPtoString_MakesAddressesSortAsText()
        {
            // Each octet is padded to three digits so that text order matches numeric order:
            // ".009" sorts before ".010".
            Assert.Equal("192.168.001.020", ToolsClass.IPtoString("192.168.1.20"));
            Assert.True(string.Compare(ToolsClass.IPtoString("10.0.0.9"), ToolsClass.IPtoString("10.0.0.10")) < 0);
            // A host name that is not an address comes back unchanged.
            Assert.Equal("camera.local", ToolsClass.IPtoString("camera.local"));
        }

        [Fact]
        public void IntToIP_TakesTheFirstOctetFromTheLowByte()
        {
            // Octets are read from the low byte up: 0xC0 = 192, 0xA8 = 168, 0x00 = 0, 0x01 = 1.
            Assert.Equal("192.168.0.1", ToolsClass.IntToIP(0x0100A8C0));
        }

        [Fact]
        public void Compare_ChecksThePatternAtTheOffset()
        {
            byte[] startCode = { 0, 0, 0, 1 };

            Assert.True(ToolsClass.Compare(new byte[] { 0, 0, 0, 1, 0x67 }, startCode, 0));
            Assert.True(ToolsClass.Compare(new byte[] { 9, 0, 0, 0, 1 }, startCode, 1));
            // The pattern must sit exactly at the offset, and at offset 0 this array starts with
            // 0x67.
            Assert.False(ToolsClass.Compare(new byte[] { 0x67, 0, 0, 0, 1 }, startCode, 0));
            // A source shorter than the pattern gives false rather than reading past its end.
            Assert.False(ToolsClass.Compare(new byte[] { 0, 0, 0 }, startCode, 0));
        }

        [Fact]
        public void CompareMac_ComparesBytesAndNulls()
        {
            Assert.True(ToolsClass.CompareMac(new byte[] { 1, 2, 3, 4, 5, 6 }, new byte[] { 1, 2, 3, 4, 5, 6 }));
            Assert.False(ToolsClass.CompareMac(new byte[] { 1, 2, 3, 4, 5, 6 }, new byte[] { 1, 2, 3, 4, 5, 7 }));
            // One null gives false, while two nulls count as equal.
            Assert.False(ToolsClass.CompareMac(null, new byte[6]));
            Assert.True(ToolsClass.CompareMac(null, null));
        }

        [Fact]
        public void StrToByte_PadsOrCutsToTheFieldLength()
        {
            // Device structures hold names in fixed fields (17 bytes for a user name).
            Assert.Equal(new byte[] { (byte)'a', (byte)'d', 0, 0 }, ToolsClass.StrToByte("ad", 4));
            // A string longer than the field is cut to the field length.
            Assert.Equal(new byte[] { (byte)'a', (byte)'d' }, ToolsClass.StrToByte("admin", 2));
            // The round trip keeps at most 3 bytes, giving "adm".
            Assert.Equal("adm", ToolsClass.ByteToStr(ToolsClass.StrToByte("admin"), null, 3));
        }

        [Fact]
        public void String2CamType_ReadsStoredNamesAndFallsBackToUnknown()
        {
            Assert.Equal(CamType.BSSeries, ToolsClass.String2CamType(CamType.BSSeries.ToString()));
            // Both an empty name and an unknown name give CamType.Unknown instead of throwing.
            Assert.Equal(CamType.Unknown, ToolsClass.String2CamType(""));
            Assert.Equal(CamType.Unknown, ToolsClass.String2CamType("NoSuchSeries"));
        }

        [Fact]
        public void PathFileExists_AcceptsFilesAndFolders()
        {
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(ToolsClass.PathFileExists(file));
                // A folder path counts as existing too.
                Assert.True(ToolsClass.PathFileExists(Path.GetDirectoryName(file)));
                Assert.False(ToolsClass.PathFileExists(file + ".missing"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    public class ScheduleElementTests
    {
        // Peldatro.BSeries BSeriesInputPin.Clone deep-clones the sensor's daily schedule, element by element
        [Fact]
        public void Clone_KeepsTimesBelowTheSecond()
        {
            var element = new ScheduleElement(new DateTime(2024, 5, 6, 8, 0, 0, 250), new DateTime(2024, 5, 6, 17, 30, 0, 500), true);

            // The times carry 250 ms and 500 ms, so equality after Clone shows that the
            // milliseconds are copied.
            Assert.True(element == (ScheduleElement)element.Clone());
        }
    }

    public class RatioTimeStampStatisticTests
    {
        // RTSPStream: the camera's clock ratio moves to a new steady value; one outlier is not taken, the repeated
        // value is.
        [Fact]
        public void NewValue_IsTakenOnceItRepeats()
        {
            var statistic = new RatioTimeStampStatistic();

            // The first value is taken as it is.
            Assert.Equal(40f, statistic.UpdateRatioTimeStamp(40f));
            // A single 20 is not taken yet, so 40 is still returned.
            Assert.Equal(40f, statistic.UpdateRatioTimeStamp(20f));
            // The second 20 in a row is taken, and it stays on the next call.
            Assert.Equal(20f, statistic.UpdateRatioTimeStamp(20f));
            Assert.Equal(20f, statistic.UpdateRatioTimeStamp(20f));
        }
    }

    public class HttpAuthenticationTests
    {
        // A camera whose digest realm holds a comma.
        [Fact]
        public void DigestChallenge_QuotedRealmWithAComma_IsKeptWhole()
        {
            // The comma inside the quotes must not split the realm, and each value is looked up by
            // parameter name with its quotes removed.
            var p = HttpAuthentication.ParseWWWAuthenticateHead("WWW-Authenticate: Digest realm=\"Cam, Hall 2\", qop=\"auth\", nonce=\"abc\"");

            Assert.Equal("Cam, Hall 2", p["realm"]);
            Assert.Equal("auth", p["qop"]);
            Assert.Equal("abc", p["nonce"]);
        }
    }
}
