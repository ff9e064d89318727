/*
 * Reads a video file's duration, bitrates, picture size, frame rate, audio channels, sample rate
 * and four metadata tags through one HDX4MediaRevealClass and turns them into display strings kept
 * in public fields. The constructor creates the component once. Each AnalyzeFile call first clears
 * all twelve fields and then refills them from the opened file, so values from an earlier file
 * never survive a failed open.
 */
namespace Ralbevel.Util
{
    using System;
    using System.Globalization;
    using HDX4MediaRevealLib;

    /// <summary>
    /// Reads the details of a video file with the HD-X reveal component, formatted for display.
    /// </summary>
    public class MediaReveal
    {
        #region Variables

        /// <summary>
        /// Ready-to-show text filled by AnalyzeFile; the bitrate, size, frame rate, channel and
        /// sample rate fields stay empty when the component reports zero or less.
        /// </summary>
        public string sFileDuration;
        public string sFileBitrate;
        public string sScreenSize;
        public string sFramerate;
        public string sChannels;
        public string sSampleRate;
        public string sVideoBitrate;
        public string sAudioBitrate;
        public string sMetaArtist;
        public string sMetaTitle;
        public string sMetaAlbum;
        public string sMetaComment;

        private HDX4MediaRevealClass oReveal;

        #endregion Variables

        /// <summary>
        /// Creates the HD-X reveal component; throws when it is missing.
        /// </summary>
        public MediaReveal()
        {
            oReveal = new HDX4MediaRevealClass();
        }

        #region Public Methods

        /// <summary>
        /// Fills the details of the file; a file that can't be read leaves them empty.
        /// </summary>
        public void AnalyzeFile(string sInputFile)
        {
            // Cleared before Open so that a file that can't be opened shows nothing rather than
            // the previous file's values.
            sFileDuration = sFileBitrate = sScreenSize = sFramerate = sChannels = sSampleRate = "";
            sVideoBitrate = sAudioBitrate = sMetaArtist = sMetaTitle = sMetaAlbum = sMetaComment = "";

            if (!oReveal.Open(sInputFile))
                return;

            double dDuration;
            oReveal.GetDuration(out dDuration);
            // hh:mm:ss as in ctrlConvertVideo.CalculateValues, e.g. 3725.8 gives 01:02:05
            int iSeconds = (int)dDuration;
            int iMinutes = iSeconds / 60;
            iSeconds = iSeconds % 60;
            int iHours = iMinutes / 60;
            iMinutes = iMinutes % 60;
            sFileDuration = String.Format("{0:D2}:{1:D2}:{2:D2}", iHours, iMinutes, iSeconds);

            int iBitrate, iWidth, iHeight, iChannels, iSampleRate;
            oReveal.GetBitrate(out iBitrate);
            sFileBitrate = FormatBitrate(iBitrate);
            // iBitrate is reused for all three reads, so each value is formatted before the next
            // call overwrites it.
            oReveal.GetVideoBitrate(out iBitrate);
            sVideoBitrate = FormatBitrate(iBitrate);
            oReveal.GetAudioBitrate(out iBitrate);
            sAudioBitrate = FormatBitrate(iBitrate);

            oReveal.GetVideoSize(out iWidth, out iHeight);
            // A zero width or height leaves the size empty; 1920 and 1080 give "1920 x 1080".
            if (iWidth > 0 && iHeight > 0)
                sScreenSize = iWidth + " x " + iHeight;

            double dFramerate;
            oReveal.GetFrameRate(out dFramerate);
            if (dFramerate > 0)
                sFramerate = dFramerate.ToString("0.##", CultureInfo.CurrentCulture) + " fps";

            oReveal.GetAudioChannels(out iChannels);
            if (iChannels > 0)
                sChannels = iChannels.ToString();
            oReveal.GetSampleRate(out iSampleRate);
            if (iSampleRate > 0)
                sSampleRate = iSampleRate + " Hz";

            // The tag fields take whatever the component returns, replacing the empty strings set
            // above.
            oReveal.GetTag("artist", out sMetaArtist);
            oReveal.GetTag("title", out sMetaTitle);
            oReveal.GetTag("album", out sMetaAlbum);
            oReveal.GetTag("comment", out sMetaComment);
        }

        #endregion Public Methods

        #region Private Methods

        private static string FormatBitrate(int iBitrate)
        {
            // Zero or negative means an unknown rate and shows nothing; integer division drops the
            // remainder, e.g. 1499999 gives "1499 kbit/s".
            if (iBitrate <= 0)
                return "";
            return (iBitrate / 1000) + " kbit/s";
        }

        #endregion Private Methods
    }
}
