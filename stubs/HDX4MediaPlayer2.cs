// Stand-in for the HD-X media player COM component (HDX4MediaPlayer2), which can't be had here.
// A player is a renderer: this one draws nothing. It keeps the state and the position, and takes
// the duration of the job's source from the HDX4MediaRevealLib stand-in.
namespace HDX4MediaPlayer2
{
    using System;
    using System.Diagnostics;
    using System.Xml.Linq;
    using HDX4MediaRevealLib;

    public class HDX4MediaPlayer2Impl
    {
        #region Variables

        private double dDuration;
        private int iVideoWidth;
        private int iVideoHeight;

        /// <summary>
        /// The position at the last play, pause or seek; playTime runs while playing.
        /// </summary>
        private double dPosition;
        private readonly Stopwatch playTime = new Stopwatch();

        #endregion Variables

        #region Public Methods

        /// <summary>
        /// The window to draw into; nothing is drawn.
        /// </summary>
        public void SetVideoWindow(IntPtr hWnd)
        {
        }

        /// <summary>
        /// Opens a job as CHDX4MediaConverterJob2Impl.Get gives it; throws when its source can't be read.
        /// </summary>
        public void Open(string sJobXml)
        {
            HDX4MediaRevealClass oReveal = new HDX4MediaRevealClass();
            if (!oReveal.Open((string)XElement.Parse(sJobXml).Element("Source")))
                throw new InvalidOperationException("The job's source can't be played.");
            oReveal.GetDuration(out dDuration);
            oReveal.GetVideoSize(out iVideoWidth, out iVideoHeight);
            Stop();
        }

        public void Play()
        {
            playTime.Start();
        }

        public void Pause()
        {
            dPosition = Position();
            playTime.Reset();
        }

        public void Stop()
        {
            dPosition = 0;
            playTime.Reset();
        }

        public void Close()
        {
            Stop();
            dDuration = 0;
        }

        public void GetPlayDuration(out double dDuration)
        {
            dDuration = this.dDuration;
        }

        public void GetPlayPosition(out double dPos)
        {
            dPos = Position();
        }

        public void SetPlayPosition(double dPos)
        {
            dPosition = Math.Max(0, Math.Min(dDuration, dPos));
            if (playTime.IsRunning)
                playTime.Restart();
            else
                playTime.Reset();
        }

        public void SetWindowSize(int iWidth, int iHeight)
        {
        }

        public void SetVolume(int iVolume)
        {
        }

        public void SetMute(int iMute)
        {
        }

        /// <summary>
        /// A 32 bit frame of the video's size.
        /// </summary>
        public void GetSnapshotInfo(out int iBufferLength, out int iWidth, out int iHeight, out int iStride, out int iDepth, out int iBmp)
        {
            iWidth = iVideoWidth;
            iHeight = iVideoHeight;
            iDepth = 32;
            iStride = iWidth * 4;
            iBufferLength = iStride * iHeight;
            iBmp = 0;
        }

        /// <summary>
        /// Nothing is drawn, so the buffer stays as it is.
        /// </summary>
        public void GetSnapshot(int pBuffer, int iWidth, int iHeight, int iStride)
        {
        }

        #endregion Public Methods

        #region Private Methods

        private double Position()
        {
            return Math.Min(dDuration, dPosition + playTime.Elapsed.TotalSeconds);
        }

        #endregion Private Methods
    }
}
