/*
 * Checks FirmwareVersion through DottedFirmware, a subclass that fills Levels from dot-separated
 * numbers. It covers whether parsing succeeds, how two parsed versions order, and how plain
 * unparsed texts compare and equal each other. The base class keeps the raw text in String and
 * leaves parsing to OnParseString, so ordering works only once a subclass has set Levels.
 */
using System;
using System.Linq;
using Peldatro.Camera;
using Xunit;

namespace Peldatro.Tests.Camera
{
    public class FirmwareVersionTests
    {
        // As the series plug-ins derive from it (SMFirmwareVersion, RKFirmwareVersion): dotted numbers are the Levels
        private class DottedFirmware : FirmwareVersion
        {
            public DottedFirmware(string firmwareVersionString) : base(firmwareVersionString) { }

            protected override bool OnParseString(string firmwareVersionString)
            {
                // An empty string splits into one empty piece, and uint.Parse throws on it; the
                // empty-string case in the first test expects the constructor to report
                // IsParseSuccess false instead of letting that escape.
                Levels = firmwareVersionString.Split('.').Select(uint.Parse).ToArray();
                return true;
            }
        }

        [Fact]
        public void Parse_BaseClassParsesNothing_EmptyStringIsNotParsed()
        {
            FirmwareVersion firmware;
            // TryParse on the base class fails but still hands back a version that holds the
            // original text.
            Assert.False(FirmwareVersion.TryParse("2.1.3", out firmware));
            Assert.Equal("2.1.3", firmware.String);

            Assert.False(new DottedFirmware("").IsParseSuccess);
            Assert.True(new DottedFirmware("2.1.3").IsParseSuccess);
        }

        // ElbeTo/Peldatro.CamSearch: a device's firmware against a required one
        [Theory]
        [InlineData("1.2.3", "1.2.4", -1)]
        [InlineData("2.0.0", "1.9.9", 1)]
        [InlineData("1.2.3", "1.2.3", 0)]
        [InlineData("1.2.3", "1.2", 1)]
        [InlineData("1.2", "1.2.3", -1)]
        public void Compare_OrdersByLevelsThenByLength(string left, string right, int expected)
        {
            FirmwareVersion a = new DottedFirmware(left), b = new DottedFirmware(right);

            // Only the sign is checked, since CompareTo may return any negative or positive value.
            // With "1.2.3" against "1.2" the first two levels tie, so the longer version counts as
            // greater and the result is 1.
            Assert.Equal(expected, Math.Sign(a.CompareTo(b)));
            // All five operators must agree with CompareTo: for an expected -1 the array is {true,
            // true, false, false, false}.
            Assert.Equal(new[] { expected < 0, expected <= 0, expected == 0, expected >= 0, expected > 0 },
                new[] { a < b, a <= b, a == b, a >= b, a > b });
        }

        [Fact]
        public void Compare_UnparsedVersionsThrowNotComparable()
        {
            FirmwareVersion raw = new FirmwareVersion("V2.1.3 build 200101");

            Assert.Throws<FirmwareIsNotComparableException>(() => raw < new FirmwareVersion("V2.1.4"));
            Assert.Throws<FirmwareIsNotComparableException>(() => new DottedFirmware("2.1.4") > raw);
            // A string argument is not a FirmwareVersion, and CompareTo answers -1 for it rather
            // than throwing.
            Assert.Equal(-1, new DottedFirmware("2.1.4").CompareTo((object)"2.1.4"));
        }

        [Fact]
        public void Equality_HandlesNullAndSameInstance()
        {
            FirmwareVersion raw = new FirmwareVersion("V2.1.3");
            FirmwareVersion none = null;

            // The equality operator is called here with a null left operand and must still return
            // true.
            Assert.True(none == null);
            Assert.False(raw == null);
            Assert.False(raw.Equals((object)null));
            Assert.True(raw == raw);
        }

        // The BDR, RK and N series keep the device's text in a plain FirmwareVersion, which never parses: compared
        // with null, a parsed version or another text it is unequal, and equal to the same text.
        [Fact]
        public void Equals_NullOrUnparsed_IsFalseUnlessSameText()
        {
            FirmwareVersion raw = new FirmwareVersion("V2.1.3 build 200101");

            Assert.False(raw.Equals((FirmwareVersion)null));
            Assert.False(raw == new DottedFirmware("2.1.3"));
            Assert.False(new DottedFirmware("2.1.3") == raw);
            Assert.False(raw == new FirmwareVersion("V2.1.4 build 200101"));
            Assert.True(raw == new FirmwareVersion("V2.1.3 build 200101"));
        }
    }
}
