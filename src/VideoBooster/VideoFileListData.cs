namespace VideoBooster
{
    using System;

    /// <summary>
    /// The data of the video list.
    /// </summary>
    public class VideoFileListData
    {
        /// <summary>
        /// A video: the file shown in the preview or an item of the batch list. getVideoItem fills
        /// it with preformatted strings.
        /// </summary>
        public class VideoFileListItem
        {
            public string FileName { get; set; }
            public string FileFormat { get; set; }
            public string FileLink { get; set; }
            public bool IsSelected { get; set; }
            public string FileDuration { get; set; }
            public string FileBitrate { get; set; }
            public string FileScreensize { get; set; }
            public string FileFramerate { get; set; }
            public string FileChannels { get; set; }
            public string FileSamplerate { get; set; }
            public string VideoRate { get; set; }
            public string AudioRate { get; set; }
            public string MetaArtist { get; set; }
            public string MetaTitle { get; set; }
            public string MetaAlbum { get; set; }
            public string MetaComment { get; set; }
            public bool IsSingleSelect { get; set; }
            public string FileSize { get; set; }
            public string FileDateLastChanged { get; set; }
            public DateTime CreateTime { get; set; }
            public DateTime WriteTime { get; set; }
            public DateTime AccessTime { get; set; }

            /// <summary>0, 90, 180 or 270.</summary>
            public int Angle { get; set; }
            public string AngleString { get; set; }
            public string CutString { get; set; }
            public string CoverLink { get; set; }

            /// <summary>Cut positions in seconds; both 0 convert the whole file.</summary>
            public double dCutStartPosition { get; set; }
            public double dCutStopPosition { get; set; }
        }
    }
}
