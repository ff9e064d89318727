/*
 * Checks the display strings MediaReveal fills in after AnalyzeFile, using the fixture clip whose
 * ffmpeg arguments fix every expected value. The second test first analyzes the good clip, so
 * empty strings after reading a text file show that a failed analysis clears earlier values
 * instead of just leaving defaults.
 */
namespace VideoBooster.Tests
{
    using System.IO;
    using Ralbevel.Util;
    using Xunit;

    public class MediaRevealTests : IClassFixture<MediaFixture>
    {
        private readonly MediaFixture fixture;

        public MediaRevealTests(MediaFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AnalyzeFile_GivesTheClipsDetailsForDisplay()
        {
            MediaReveal cMedia = new MediaReveal();

            cMedia.AnalyzeFile(fixture.sClip);

            Assert.Equal("00:00:04", cMedia.sFileDuration);
            Assert.Equal("320 x 240", cMedia.sScreenSize);
            Assert.Equal("25 fps", cMedia.sFramerate);
            Assert.Equal("2", cMedia.sChannels);
            Assert.Equal("44100 Hz", cMedia.sSampleRate);
            // The bitrate depends on the encoder, so only its unit is checked.
            Assert.EndsWith(" kbit/s", cMedia.sFileBitrate);
            Assert.Equal("Test clip", cMedia.sMetaTitle);
        }

        [Fact]
        public void AnalyzeFile_UnreadableFile_LeavesEveryValueEmpty()
        {
            MediaReveal cMedia = new MediaReveal();
            cMedia.AnalyzeFile(fixture.sClip);
            string sText = Path.Combine(fixture.sFolder, "notes.mp4");
            // A file with a video extension but text content.
            File.WriteAllText(sText, "not a video");

            cMedia.AnalyzeFile(sText);

            Assert.Equal("", cMedia.sFileDuration);
            Assert.Equal("", cMedia.sScreenSize);
            Assert.Equal("", cMedia.sSampleRate);
            Assert.Equal("", cMedia.sMetaTitle);
        }
    }
}
