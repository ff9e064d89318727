// Stand-in for the HD-X media reveal COM component (HDX4MediaRevealLib), which can't be had here.
// It reads a file's details with ffprobe (Debian's ffmpeg package; on Windows, ffprobe on PATH).
namespace HDX4MediaRevealLib
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    public class HDX4MediaRevealClass
    {
        #region Variables

        private XElement xFormat;
        private XElement xVideo;
        private XElement xAudio;

        #endregion Variables

        #region Public Methods

        /// <summary>
        /// Reads the file; false when ffprobe can't read it, and every value is 0 or empty then.
        /// </summary>
        public bool Open(string sFile)
        {
            xFormat = xVideo = xAudio = null;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("ffprobe", "-v error -print_format xml -show_format -show_streams \"" + sFile + "\"");
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                string sXml;
                using (Process oProcess = Process.Start(startInfo))
                {
                    sXml = oProcess.StandardOutput.ReadToEnd();
                    oProcess.WaitForExit();
                    if (oProcess.ExitCode != 0)
                        return false;
                }

                XElement xRoot = XElement.Parse(sXml);
                xFormat = xRoot.Element("format");
                xVideo = xRoot.Descendants("stream").FirstOrDefault(x => (string)x.Attribute("codec_type") == "video");
                xAudio = xRoot.Descendants("stream").FirstOrDefault(x => (string)x.Attribute("codec_type") == "audio");
            }
            catch
            {
                return false;
            }
            return xFormat != null;
        }

        /// <summary>Duration in seconds.</summary>
        public void GetDuration(out double dDuration)
        {
            dDuration = ReadNumber(xFormat, "duration");
        }

        /// <summary>Overall bitrate in bit/s.</summary>
        public void GetBitrate(out int iBitrate)
        {
            iBitrate = (int)ReadNumber(xFormat, "bit_rate");
        }

        public void GetVideoSize(out int iWidth, out int iHeight)
        {
            iWidth = (int)ReadNumber(xVideo, "width");
            iHeight = (int)ReadNumber(xVideo, "height");
        }

        /// <summary>Frames per second, from a rate such as "30000/1001".</summary>
        public void GetFrameRate(out double dFramerate)
        {
            dFramerate = ReadRate(xVideo, "avg_frame_rate");
            if (dFramerate == 0)
                dFramerate = ReadRate(xVideo, "r_frame_rate");
        }

        public void GetVideoBitrate(out int iBitrate)
        {
            iBitrate = (int)ReadNumber(xVideo, "bit_rate");
        }

        public void GetAudioChannels(out int iChannels)
        {
            iChannels = (int)ReadNumber(xAudio, "channels");
        }

        public void GetSampleRate(out int iSampleRate)
        {
            iSampleRate = (int)ReadNumber(xAudio, "sample_rate");
        }

        public void GetAudioBitrate(out int iBitrate)
        {
            iBitrate = (int)ReadNumber(xAudio, "bit_rate");
        }

        /// <summary>A tag of the file such as artist or title; empty when it has none.</summary>
        public void GetTag(string sName, out string sValue)
        {
            sValue = "";
            if (xFormat == null)
                return;
            XElement xTag = xFormat.Elements("tag").FirstOrDefault(x => string.Equals((string)x.Attribute("key"), sName, StringComparison.OrdinalIgnoreCase));
            if (xTag != null)
                sValue = (string)xTag.Attribute("value");
        }

        #endregion Public Methods

        #region Private Methods

        private static double ReadNumber(XElement xElement, string sAttribute)
        {
            double dValue;
            if (xElement == null || !double.TryParse((string)xElement.Attribute(sAttribute), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                return 0;
            return dValue;
        }

        private static double ReadRate(XElement xElement, string sAttribute)
        {
            string[] saRate = ((xElement == null ? null : (string)xElement.Attribute(sAttribute)) ?? "0/0").Split('/');
            double dNumerator, dDenominator;
            if (saRate.Length != 2
                || !double.TryParse(saRate[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dNumerator)
                || !double.TryParse(saRate[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dDenominator)
                || dDenominator == 0)
                return 0;
            return dNumerator / dDenominator;
        }

        #endregion Private Methods
    }
}
