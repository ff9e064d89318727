/*
 * Runs MediaConverter end to end against real clips from the shared fixture and checks its events,
 * progress reports and output files. Each test queues one file through Add, then calls RunAndWait,
 * which blocks until the Stop handler sets the stopped signal. Only after that does the test
 * assert on the collected lists and read the result back with MediaReveal. The constructor wires
 * the three event handlers, which append under locks, and gives each test its own output folder.
 */
namespace VideoBooster.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using Ralbevel.Util;
    using Xunit;

    public class MediaConverterTests : IClassFixture<MediaFixture>
    {
        private readonly MediaFixture fixture;
        private readonly string sOutFolder;
        private readonly string sProfile;

        private readonly MediaConverter cEncoder = new MediaConverter();
        private readonly List<MediaConverterProgressEventArgs> lProgress = new List<MediaConverterProgressEventArgs>();
        private readonly List<string> lEvents = new List<string>();
        private readonly ManualResetEventSlim stopped = new ManualResetEventSlim();

        public MediaConverterTests(MediaFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds one instance per test, so each test writes into a fresh GUID-named
            // subfolder, and the existing-target and numbered-name checks never see another test's
            // files.
            sOutFolder = Path.Combine(fixture.sFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sOutFolder);

            // the shipped MP4 profile, read as ctrlConvertVideo.SetSingleProfile does
            XmlDocument doc = new XmlDocument();
            // The profile comes from the test output directory, and its InnerXml string is passed
            // unchanged to every AddVideoFile call.
            doc.Load(Path.Combine(AppContext.BaseDirectory, "Profiles", "Video", "mp4.xml"));
            sProfile = doc.InnerXml;

            cEncoder.OnMediaConverterProgress += (sender, e) => { lock (lProgress) lProgress.Add(e); };
            cEncoder.OnMediaConverterError += (sender, e) => { lock (lEvents) lEvents.Add("Error " + e.ErrorText); };
            // The Stop handler records "Stop" before it sets the signal, so when Wait returns that
            // entry is already in lEvents.
            cEncoder.OnMediaConverterStop += (sender, e) => { lock (lEvents) lEvents.Add("Stop"); stopped.Set(); };
        }

        private void Add(string sSource, string sName, double dCutStart, double dCutStop, int iAngle)
        {
            // Only source, name, cut start, cut stop and angle vary between tests; the fixed
            // literal arguments after the profile are never asserted on.
            cEncoder.AddVideoFile(sSource, sName, sOutFolder, "mp4", sProfile, dCutStart, dCutStop, true, 80, true, iAngle,
                                  false, 0, false, 0, 0, 0, false);
        }

        private void RunAndWait()
        {
            cEncoder.Run();
            // The 60 s limit bounds a hung conversion; a false result fails with "no Stop event"
            // instead of blocking the test run.
            Assert.True(stopped.Wait(TimeSpan.FromSeconds(60)), "no Stop event");
        }

        [Fact]
        public void Convert_WithAngle90AndCut_GivesATurnedShorterFile()
        {
            // The fixture clip is 4 s at 320 x 240, so cutting from 1 s to 3 s should give
            // 00:00:02, and the 90 degree angle should swap the size to 240 x 320.
            Add(fixture.sClip, "turned", 1, 3, 90);

            RunAndWait();

            string sTarget = Path.Combine(sOutFolder, "turned.mp4");
            Assert.Equal(new[] { "Stop" }, lEvents);
            Assert.NotEmpty(lProgress);
            Assert.All(lProgress, e => Assert.Equal(sTarget, e.OutputFile));
            // A finished file's final progress report is expected to carry 1000.
            Assert.Equal(1000, lProgress[lProgress.Count - 1].Progress);
            MediaReveal cMedia = new MediaReveal();
            cMedia.AnalyzeFile(sTarget);
            Assert.Equal("240 x 320", cMedia.sScreenSize);
            Assert.Equal("00:00:02", cMedia.sFileDuration);
        }

        [Fact]
        public void Convert_CutStopZeroToAnExistingTarget_RunsToTheEndUnderANumberedName()
        {
            string sExisting = Path.Combine(sOutFolder, "clip.mp4");
            // A file already named clip.mp4 must force the numbered name clip_1.mp4 and keep its
            // text.
            File.WriteAllText(sExisting, "keep me");
            // A cut stop of 0 runs to the end, so starting at 1 s of the 4 s clip gives 3 s; 180
            // degrees keeps 320 x 240.
            Add(fixture.sClip, "clip", 1, 0, 180);

            RunAndWait();

            string sTarget = Path.Combine(sOutFolder, "clip_1.mp4");
            Assert.Equal("keep me", File.ReadAllText(sExisting));
            Assert.Equal(sTarget, lProgress[0].OutputFile);
            MediaReveal cMedia = new MediaReveal();
            cMedia.AnalyzeFile(sTarget);
            Assert.Equal("00:00:03", cMedia.sFileDuration);
            Assert.Equal("320 x 240", cMedia.sScreenSize);
        }

        [Fact]
        public void Abort_DuringARun_EndsWithStopAndNoError()
        {
            // A 60 s clip keeps the conversion running long enough for a progress report to arrive
            // before it finishes.
            string sLong = fixture.MakeClip("long.avi", "-f lavfi -i testsrc=duration=60:size=640x480:rate=25 -c:v mpeg4");
            Add(sLong, "long", 0, 0, 0);
            // This handler is added after the constructor's, so each report is recorded before
            // Abort is called. An abort must end with Stop alone and no Error.
            cEncoder.OnMediaConverterProgress += (sender, e) => cEncoder.Abort();

            RunAndWait();

            Assert.Equal(new[] { "Stop" }, lEvents);
            // A first report below 1000 shows that the run ended before completion.
            Assert.True(lProgress[0].Progress < 1000);
        }

        [Fact]
        public void Convert_MissingSource_RaisesErrorThenStop()
        {
            // This path is never created in the fixture folder.
            Add(Path.Combine(fixture.sFolder, "missing.mp4"), "missing", 0, 0, 0);

            RunAndWait();

            // Exactly two events, in the order Error then Stop.
            Assert.Equal(2, lEvents.Count);
            Assert.StartsWith("Error ", lEvents[0]);
            Assert.Equal("Stop", lEvents[1]);
            Assert.False(File.Exists(Path.Combine(sOutFolder, "missing.mp4")));
        }
    }
}
