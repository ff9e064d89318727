/*
 * Builds a temporary folder of ffmpeg-generated clips that a test class shares through
 * IClassFixture. The constructor creates the folder and the standard 4 s clip, MakeClip adds
 * further clips on demand, and Dispose deletes the folder with everything in it. ffmpeg must be on
 * the PATH.
 */
namespace VideoBooster.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// A folder with a 4 s clip (320 x 240, 25 fps, stereo 44100 Hz, titled) made with ffmpeg.
    /// </summary>
    public class MediaFixture : IDisposable
    {
        public readonly string sFolder = Path.Combine(Path.GetTempPath(), "vb-tests-" + Guid.NewGuid().ToString("N"));

        public readonly string sClip;

        public MediaFixture()
        {
            Directory.CreateDirectory(sFolder);
            sClip = MakeClip("clip.mp4", "-f lavfi -i testsrc=duration=4:size=320x240:rate=25 -f lavfi -i sine=frequency=440:sample_rate=44100:duration=4 -ac 2 -metadata title=\"Test clip\"");
        }

        public string MakeClip(string sName, string sArguments)
        {
            string sFile = Path.Combine(sFolder, sName);
            // -nostdin stops ffmpeg reading the console, -v error limits output to errors, and -y
            // overwrites an existing file. The output path is quoted so folders with spaces work.
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", "-nostdin -v error -y " + sArguments + " \"" + sFile + "\"");
            startInfo.UseShellExecute = false;
            using (Process oProcess = Process.Start(startInfo))
            {
                oProcess.WaitForExit();
                // A nonzero exit throws, so a broken ffmpeg setup fails during setup rather than
                // as a missing-file assertion.
                if (oProcess.ExitCode != 0)
                    throw new InvalidOperationException("ffmpeg could not make " + sName);
            }
            return sFile;
        }

        public void Dispose()
        {
            // The recursive delete also removes the per-test output subfolders created under
            // sFolder.
            Directory.Delete(sFolder, true);
        }
    }
}
