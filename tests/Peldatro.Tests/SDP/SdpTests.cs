/*
 * Parses SDP texts of the kind cameras send in answer to DESCRIBE and checks what SDPMessage,
 * VideoMedia and AudioMedia read from them. Parse turns LF-only texts into CRLF before parsing.
 * Each test then picks a media section by type with FindMedia and wraps it in a video or audio
 * reader. Those readers take their values from the section's rtpmap, fmtp, framerate and bandwidth
 * lines.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.SDP;
using Xunit;

namespace Peldatro.Tests.SDP
{
    public class SdpTests
    {
        /// <summary>
        /// Test texts are written with LF alone; replacing each "\n" with "\r\n" gives the parser
        /// CRLF line ends.
        /// </summary>
        private static SDPMessage Parse(string text)
        {
            var message = new SDPMessage();
            message.Parse(text.Replace("\n", "\r\n"));
            return message;
        }

        // A camera's DESCRIBE answer, read the way the RTSP session reads it.
        [Fact]
        public void Describe_H264AndPcmu_GivesFormatsExtraDataAndControlUrls()
        {
            SDPMessage sdp = Parse(
                "v=0\n" +
                "o=- 1234 1 IN IP4 192.168.1.10\n" +
                "s=Media Presentation\n" +
                "t=0 0\n" +
                "a=control:*\n" +
                "m=video 0 RTP/AVP 96\n" +
                "b=AS:2000\n" +
                "a=rtpmap:96 H264/90000\n" +
                "a=fmtp:96 packetization-mode=1;profile-level-id=42001f;sprop-parameter-sets=Z0IAH5WoFAFuQA==,aM48gA==\n" +
                "a=framerate:25\n" +
                "a=control:trackID=1\n" +
                "m=audio 0 RTP/AVP 0\n" +
                "a=rtpmap:0 PCMU/8000/1\n" +
                "a=control:trackID=2\n");

            Assert.Equal("Media Presentation", sdp.FindSession().Name);

            // Per the asserts, "H264/90000" in rtpmap gives the format and a ClockRate of 90000,
            // "b=AS:2000" gives Bandwidth 2000 and "a=framerate:25" gives FrameRate 25.
            var video = new VideoMedia(sdp.FindMedia("video"));
            Assert.Equal(StreamFormat.H264, video.Format);
            Assert.Equal(1, video.PacketizationMode);
            // ExtraData holds the two sprop-parameter-sets entries in order, each preceded by a 0,
            // 0, 0, 1 start code.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1f, 0x95, 0xa8, 0x14, 0x01, 0x6e, 0x40, 0, 0, 0, 1, 0x68, 0xce, 0x3c, 0x80 }, video.ExtraData);
            Assert.Equal(25, video.FrameRate);
            Assert.Equal(2000, video.Bandwidth);
            Assert.Equal(90000, video.ClockRate);
            // Each media section keeps its own control attribute, apart from the session-level
            // "a=control:*".
            Assert.Equal("trackID=1", video.SDP.FindAttribute("control").KeyValue.Value);

            var audio = new AudioMedia(sdp.FindMedia("audio"));
            Assert.Equal(StreamFormat.PCMU, audio.Format);
            // PCMU gives 64000, which is 8000 samples a second at 8 bits each; "PCMU/8000/1"
            // supplies the rate and the single channel.
            Assert.Equal(64000, audio.Bitrate);
            Assert.Equal(8000, audio.SamplesPerSec);
            Assert.Equal(1, audio.Channels);
            Assert.Equal("trackID=2", audio.SDP.FindAttribute("control").KeyValue.Value);
        }

        // A camera that sends its PPS with a start code already in front and its SPS without one.
        [Fact]
        public void SpropParameterSets_PpsWithStartCode_GetsNoSecondStartCode()
        {
            var video = new VideoMedia(Parse(
                "m=video 0 RTP/AVP 96\n" +
                "a=rtpmap:96 H264/90000\n" +
                "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=Z0IAH5WoFAFuQA==,AAAAAWjOPIA=\n").FindMedia("video"));

            // The expected bytes are the same as in the DESCRIBE test, so a set that already
            // begins with a start code gets none added.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1f, 0x95, 0xa8, 0x14, 0x01, 0x6e, 0x40, 0, 0, 0, 1, 0x68, 0xce, 0x3c, 0x80 }, video.ExtraData);
        }

        [Fact]
        public void AudioRtpmap_AacConfigFromFmtp_G726BitrateScaledBySampleRate()
        {
            var aac = new AudioMedia(Parse(
                "m=audio 0 RTP/AVP 97\n" +
                "a=rtpmap:97 mpeg4-generic/16000/1\n" +
                "a=fmtp:97 streamtype=5;profile-level-id=15;mode=AAC-hbr;config=1408;sizelength=13\n").FindMedia("audio"));
            Assert.Equal(StreamFormat.AAC, aac.Format);
            Assert.Equal("AAC-hbr", aac.Mode);
            // The config value is read as hex, two characters per byte, so "1408" gives 0x14 and
            // 0x08.
            Assert.Equal(new byte[] { 0x14, 0x08 }, aac.Config);
            Assert.Equal(16000, aac.SamplesPerSec);

            var g726 = new AudioMedia(Parse("m=audio 0 RTP/AVP 98\na=rtpmap:98 G726-32/16000\n").FindMedia("audio"));
            Assert.Equal(StreamFormat.G726, g726.Format);
            // The mode "G726LE" is given even though this section has no fmtp line.
            Assert.Equal("G726LE", g726.Mode);
            // "G726-32" at 16000 samples a second gives 64000, twice what the 32 in the name would
            // give at 8000.
            Assert.Equal(64000, g726.Bitrate);
        }

        // A camera whose fmtp line carries one parameter and so no semicolon.
        [Fact]
        public void FmtpWithOneParameter_GivesThePacketizationMode()
        {
            var video = new VideoMedia(Parse(
                "m=video 0 RTP/AVP 96\n" +
                "a=rtpmap:96 H264/90000\n" +
                "a=fmtp:96 packetization-mode=1\n").FindMedia("video"));

            Assert.Equal(1, video.PacketizationMode);
        }

        // A camera that ends some lines with a CR alone: the line after each comes with it, as lines are split on LF.
        [Fact]
        public void LineEndedByCarriageReturnOnly_LeavesTheTerminatorOutOfItsValue()
        {
            var sdp = new SDPMessage();
            sdp.Parse("v=0\r\ns=Media Presentation\rt=0 0\r\nm=video 0 RTP/AVP 96\r\na=control:trackID=1\ri=video\r\n");

            // The session name stops at the bare CR, so the "t=" text carried on the same LF-split
            // line stays out of it.
            Assert.Equal("Media Presentation", sdp.FindSession().Name);
            // The control value likewise ends at the CR in front of "i=video".
            Assert.Equal("trackID=1", sdp.FindMedia("video").FindAttribute("control").KeyValue.Value);
        }

        [Fact]
        public void BrokenSpropParameterSets_ThrowsParsingException_AndDefaultsPacketizationMode()
        {
            var video = new VideoMedia(Parse(
                "m=video 0 RTP/AVP 96\n" +
                "a=rtpmap:96 H264/90000\n" +
                "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=#not-base64#\n").FindMedia("video"));

            // The first read of the SPS throws and a second read gives null. PacketizationMode
            // stays at 0 although fmtp says 1, so the failed parse leaves it at its default.
            Assert.Throws<SdpParamParsingException>(() => video.Sps_Nal_Unit_Content);
            Assert.Null(video.Sps_Nal_Unit_Content);
            Assert.Equal(0, video.PacketizationMode);
        }
    }
}
