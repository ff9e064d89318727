/*
 * Provides the video conversion screen: one opened file is shown in two players, one enhanced and
 * one original, with quality, auto color, rotation and cut settings, and a separate list collects
 * files for batch conversion. Files from dialogs, drops or OpenCmdFile pass through getVideoItem,
 * which fills a list item from the media analyzer and file system data, and LoadPreview or the
 * list then use that item. A conversion hands one file at a time to the converter. Its stop event
 * runs OnConvertStop, which advances iCurConvertIndex and calls ConvertFileList to start the next
 * selected item or end the run. The flags bConverting, bConvertCanceled and bConvertSingle are
 * shared by the start, cancel and stop paths and decide which branch ConvertFileList takes.
 * InitControl must run first, because it creates the analyzer and converter objects that the other
 * methods use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml;
using Microsoft.Win32;

namespace VideoBooster
{
    /// <summary>
    /// Control 'Convert Video'
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor. Settings panels, the auto
        /// color menu check box, the registry key and the menu and fade helpers are all reached
        /// through it.
        /// </summary>
        Window1 mainWindow;
        /// <summary>
        /// The HD-X Media Library. Global object that can be used for all operations concerning video files.
        /// </summary>
        private Ralbevel.Util.MediaReveal cMedia;
        /// <summary>
        /// The Media Library. Global object that can be used for all operations concerning video converting.
        /// </summary>
        private Ralbevel.Util.MediaConverter cEncoder;

        /// <summary>
        /// Standard file filter for opening files.
        /// </summary>
        public string stdFileFilter = "*.avi, *.asf, *.flv, *.divx, *.wmv, *.mkv, *.mov, *.mpg, *.mpeg, *.m1v, *.m2v, *.ts, *.mts, *.m2ts, *.mp4, *.3gp, *.3g2, *.dvr, *.pvr, *.tp0, *.tod, *.vro, *.mod|*.avi;*.asf;*.flv;*.divx;*.wmv;*.mkv;*.mov;*.mpg;*.mpeg;*.m1v;*.m2v;*.ts;*.mts;*.m2ts;*.mp4;*.3gp;*.3g2;*.dvr;*.pvr;*.tp0;*.tod;*.vro;*.mod|*.*|*.*";
        /// <summary>
        /// Output file extension read from the selected profile's sFileExt defValue by
        /// SetSingleProfile or SetBatchProfile, then passed to AddVideoFile together with
        /// g_sProfile.
        /// </summary>
        string g_sExtension = "";
        /// <summary>
        /// the current loaded profile
        /// </summary>
        string g_sProfile = "";
        /// <summary>
        /// TRUE if a file is currently converting
        /// </summary>
        private bool bConverting = false;
        /// <summary>
        /// if TRUE: the converting process has been canceled
        /// </summary>
        private bool bConvertCanceled = false;
        /// <summary>
        /// the converting file patch
        /// </summary>
        private string sCurConvertPath = null;
        /// <summary>
        /// the converting file folder
        /// </summary>
        private string sCurConvertFolder = null;
        /// <summary>
        /// the index of the current converting file
        /// </summary>
        private int iCurConvertIndex = 0;
        /// <summary>
        /// the number of files that are listed for converting
        /// </summary>
        private int iListFileCount = 0;

        /// <summary>
        /// the number of selected files for converting
        /// </summary>
        private int iSelectedAll = 0;
        /// <summary>
        /// the index of the current converting file
        /// </summary>
        private int iSelectedCur = 0;

        /// <summary>
        /// The file loaded for preview and single conversion. Most handlers return early while it
        /// is null, but the rotation and cut handlers read it directly, so they expect a file to be
        /// loaded.
        /// </summary>
        private VideoFileListData.VideoFileListItem singleConvertItem = null;

        /// <summary>
        /// set this to TRUE if you only want to convert a single file in the single files preview mode
        /// </summary>
        private bool bConvertSingle = false;
        /// <summary>
        /// the folder of the last added file, saved for using in the opendialog (so not the complete initial drive has to be searched)
        /// </summary>
        private string sLastFileDir = null;
        /// <summary>
        /// the folder of the last added folder, saved for using in the folderbrowserdialog (so not the complete initial drive has to be searched)
        /// </summary>
        private string sLastFolderDir = null;
        /// <summary>
        /// TRUE if the trackbar position has been changed by the user (mouse_downdown)
        /// </summary>
        public bool bPositionChanged = false;

        /// <summary>
        /// Cut start mark, taken from the preview player's current position. Zero means no start
        /// has been set.
        /// </summary>
        double dStartPosition = 0;
        /// <summary>
        /// Cut stop mark, in the same units as dStartPosition. Zero means no stop has been set.
        /// </summary>
        double dStopPosition = 0;
        /// <summary>
        /// Stop minus start, worked out in CalculateValues. Cut markers are shown only while it is
        /// positive.
        /// </summary>
        double dDuration = 0;

        /// <summary>
        /// Initializes a new instance of the ctrlConvertVideo class.
        /// </summary>
        public ctrlConvertVideo()
        {
            // Must run before anything touches named elements such as listViewVideoFiles or the
            // players.
            InitializeComponent();
            // The "as" cast yields null if the main window is not a Window1 or has not been set
            // yet. Every later use of mainWindow depends on this.
            mainWindow = System.Windows.Application.Current.MainWindow as Window1;
            // Later code casts ItemsSource back to this ObservableCollection type to add, index
            // and clear items, so the list must keep this collection as its source.
            listViewVideoFiles.ItemsSource = new ObservableCollection<VideoFileListData.VideoFileListItem>();
        }

        /// <summary>
        /// Initilizes this control. Creates and initilizes importend parts of the UI.
        /// </summary>
        public void InitControl()
        {
            // create Player COM control
            // NOTE: This creates an uninitialized instance of the control, thats means:
            //		 Not until this control gets visible it finishes the loading process
            //		 and THEN it is really initialized.
            //		 This is important for the property settings: set all settings that should
            //		 NOT make the control visible. 
            try
            {
                // If either player fails to initialize, the method shows a message and returns
                // before the analyzer and converter are created, so cMedia and cEncoder stay null.
                ctrlPreviewPlayer.InitMiniPlayer();
                ctrlOriginalPlayer.InitMiniPlayer();
            }
            catch (System.Exception e)
            {
                System.Windows.MessageBox.Show("Error: HDX4MediaPlayer2 is missing!");
                return;
            }

            // create Reveal COM control
            try
            {
                // The analyzer fills the s... properties that getVideoItem reads after
                // AnalyzeFile. A failure here stops initialization before the converter is
                // created.
                cMedia = new Ralbevel.Util.MediaReveal();
            }
            catch (System.Exception e)
            {
                System.Windows.MessageBox.Show("Error: HDX4MediaReveal is missing!");
                return;
            }

            // create Converter COM component
            try
            {
                // The converter object receives one file per AddVideoFile and Run pair. Its events
                // drive the rest of a conversion run.
                cEncoder = new Ralbevel.Util.MediaConverter();
            }
            catch (System.Exception e)
            {
                System.Windows.MessageBox.Show("Error: HDX4MediaConverter2 is missing!");
                return;
            }
            // The handlers are subscribed once here. Each handler checks CheckAccess and re-posts
            // itself to the UI dispatcher when it is raised on another thread.
            cEncoder.OnMediaConverterProgress += new Ralbevel.Util.MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress);
            cEncoder.OnMediaConverterStop += new Ralbevel.Util.MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop);
            cEncoder.OnMediaConverterError += new Ralbevel.Util.MediaConverterErrorEventHandler(cEncoder_OnMediaConverterError);

            // load registry settings
            try
            {
                // The same subkey under the application key is written back by CloseControl, so
                // both methods read and write the same "Enhance" and "AutoColor" values.
                String sUser_regpath = mainWindow.g_sAppRegKey + "\\Settings";

                // OpenSubKey returns null when the key is missing. The GetValue call then throws,
                // and so does an (int) cast of a missing or non-DWORD value; every one of these
                // cases lands in the catch below.
                using (RegistryKey rkUserSettings = Registry.CurrentUser.OpenSubKey(sUser_regpath))
                {
                    int iQuality = (int)rkUserSettings.GetValue("Enhance");
                    qualitySlider.Value = iQuality;
                    int iAutoColor = (int)rkUserSettings.GetValue("AutoColor");
                    mainWindow.checkBox_MenuAutoColor.IsChecked = mainWindow.IntToBool(iAutoColor);
                }
            }
            catch
            {
                // Defaults are quality 100 with auto color on. If "Enhance" was read but
                // "AutoColor" fails, the slider is still reset to 100 here, so the values fall
                // back together.
                qualitySlider.Value = 100;
                mainWindow.checkBox_MenuAutoColor.IsChecked = true;
            }

            // Start state: the background grid is visible and both players, their control bar and
            // labels stay hidden until a file is loaded and HidePlayerWindow(false) runs.
            gridBack.Visibility = System.Windows.Visibility.Visible;
            ctrlPreviewPlayer.Visibility = System.Windows.Visibility.Hidden;
            ctrlOriginalPlayer.Visibility = System.Windows.Visibility.Hidden;
            gridPlayerControl.Visibility = System.Windows.Visibility.Hidden;
            txtPlayerOriginal.Visibility = System.Windows.Visibility.Hidden;
            txtPlayerPreview.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Closes this control. Clean up all stuff and saves user settings.
        /// </summary>
        public void CloseControl()
        {
            // Kill COM controls
            try
            {
                // The flags are set before Abort. If a stop event later reaches ConvertFileList,
                // it takes the clean-up branch and does not start another file.
                bConverting = false;
                bConvertCanceled = true;
                cEncoder.Abort();
            }
            catch
            {
            }
            // save user registry settings
            try
            {
                String sUser_regpath = mainWindow.g_sAppRegKey + "\\Settings";

                // CreateSubKey opens the key for writing, or creates it if it does not exist.
                // InitControl reads these values back on the next start.
                using (RegistryKey rkUserSettings = Registry.CurrentUser.CreateSubKey(sUser_regpath))
                {
                    // The slider value is truncated to an int and stored as a DWORD.
                    rkUserSettings.SetValue("Enhance", (int)qualitySlider.Value, RegistryValueKind.DWord);

                    // IsChecked.Value throws when the check box holds no value. Any such failure
                    // is caught below, and then no settings are saved.
                    bool bAutoColor = mainWindow.checkBox_MenuAutoColor.IsChecked.Value;
                    rkUserSettings.SetValue("AutoColor", mainWindow.BoolToInt(bAutoColor), RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills all details of a video to a VideoFileListItem object.
        /// </summary>
        public VideoFileListData.VideoFileListItem getVideoItem(string sInputFile)
        {
            // Builds a list item for one path. Name and format come from string cuts of the path,
            // media details come from the analyzer, and size and times come from FileInfo. The
            // item starts selected, unrotated and uncut.
            VideoFileListData.VideoFileListItem new_VIDEOITEM = new VideoFileListData.VideoFileListItem();

            // Removes everything up to the last backslash, then the extension. For example,
            // "C:\v\clip.final.mp4" becomes "clip.final.mp4" and then "clip.final". A name without
            // a dot makes LastIndexOf return -1, and Remove(-1) throws.
            string sFileName = sInputFile.Remove(0, sInputFile.LastIndexOf("\\") + 1);
            sFileName = sFileName.Remove(sFileName.LastIndexOf("."));
            new_VIDEOITEM.FileName = sFileName;

            // Text after the last dot, in upper case. For example, "clip.final.mp4" gives "MP4".
            string sFormat = sInputFile.Remove(0, sInputFile.LastIndexOf(".") + 1);
            new_VIDEOITEM.FileFormat = sFormat.ToUpper();


            new_VIDEOITEM.FileLink = sInputFile;
            // New items start selected, so btnStartListConvert_Click counts them and
            // ConvertFileList converts them unless the user clears the selection.
            new_VIDEOITEM.IsSelected = true;

            // fills file information to 'cMedia'
            cMedia.AnalyzeFile(sInputFile);

            // These properties are read after AnalyzeFile on the shared cMedia, so they describe
            // the file just analyzed. The order matters.
            new_VIDEOITEM.FileDuration = cMedia.sFileDuration;
            new_VIDEOITEM.FileBitrate = cMedia.sFileBitrate;

            new_VIDEOITEM.FileScreensize = cMedia.sScreenSize;
            new_VIDEOITEM.FileFramerate = cMedia.sFramerate;

            new_VIDEOITEM.FileChannels = cMedia.sChannels;
            new_VIDEOITEM.FileSamplerate = cMedia.sSampleRate;

            new_VIDEOITEM.VideoRate = cMedia.sVideoBitrate;
            new_VIDEOITEM.AudioRate = cMedia.sAudioBitrate;

            new_VIDEOITEM.MetaArtist = cMedia.sMetaArtist;
            new_VIDEOITEM.MetaTitle = cMedia.sMetaTitle;
            new_VIDEOITEM.MetaAlbum = cMedia.sMetaAlbum;
            new_VIDEOITEM.MetaComment = cMedia.sMetaComment;

            // Items start out of single-select mode.
            new_VIDEOITEM.IsSingleSelect = false;

            // get information from windows
            System.IO.FileInfo finfo = new System.IO.FileInfo(sInputFile);

            // FileInfo.Length throws if the file does not exist. The exception goes back to the
            // caller of getVideoItem.
            long lfilesize = finfo.Length;

            // Whole kilobytes by integer division. For example, 500,000 bytes gives "488 KB".
            long kb = lfilesize / 1024;
            string skb = kb.ToString() + " KB";

            double mb = lfilesize / 1024.0 / 1024.0;
            string smb = String.Format("{0:0.##}", mb) + " MB";

            double gb = lfilesize / 1024.0 / 1024.0 / 1024.0;
            string sgb = String.Format("{0:0.##}", gb) + " GB";

            // The thresholds are 1,024,000 and 1,024,000,000 bytes, while the values divide by
            // powers of 1024. So 1,030,000 bytes shows as "0.98 MB" and 1,500,000 bytes as "1.43
            // MB".
            string sFileSizeSum = skb;
            if (lfilesize > 1024000)
                sFileSizeSum = smb;
            if (lfilesize > 1024000000)
                sFileSizeSum = sgb;


            new_VIDEOITEM.FileSize = sFileSizeSum;

            // Short date in the current culture.
            new_VIDEOITEM.FileDateLastChanged = finfo.LastWriteTime.ToShortDateString();

            new_VIDEOITEM.CreateTime = finfo.CreationTime;
            new_VIDEOITEM.WriteTime = finfo.LastWriteTime;
            new_VIDEOITEM.AccessTime = finfo.LastAccessTime;

            // Each new item starts at 0° with "-" as its cut label. The rotation buttons and the
            // cut handlers change these later.
            new_VIDEOITEM.Angle = 0;
            new_VIDEOITEM.AngleString = "0°";
            new_VIDEOITEM.CutString = "-";
            try
            {
                // Relative path of a placeholder cover image.
                new_VIDEOITEM.CoverLink = "Images\\Main\\no_preview.png";
            }
            catch
            {
            }

            return new_VIDEOITEM;
        }

        /// <summary>
        /// True when an extension such as ".mp4" is not empty and its lower case is one of the
        /// patterns in stdFileFilter ("*.mp4"); a part such as ".m" or ".mp" does not match.
        /// </summary>
        public bool IsVideoExtension(string sExt)
        {
            // Split('|')[1] takes the second filter segment, the semicolon-separated pattern list.
            // Only the input is lowered, so ".MKV" becomes "*.mkv" and is found. A null argument
            // passes the empty check and then throws at ToLower.
            return sExt != "" && Array.IndexOf(stdFileFilter.Split('|')[1].Split(';'), "*" + sExt.ToLower()) >= 0;
        }

        /// <summary>
        /// Opens a video file with default settings (e.g. for context-menu flyout).
        /// </summary>
        public void OpenCmdFile(string path)
        {
            // Unlike the dialog and drop paths, this path does not hide gridBack before loading.
            singleConvertItem = getVideoItem(path);
            LoadPreview();
        }

        /// <summary>
        /// Opens a video file.
        /// </summary>
        public void btnOpenPhoto_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms dialog is used from WPF. The filter's first pair lists the video
            // patterns and the second pair shows all files.
            System.Windows.Forms.OpenFileDialog fdlgOpenFiles = new System.Windows.Forms.OpenFileDialog();
            fdlgOpenFiles.Filter = stdFileFilter;
            fdlgOpenFiles.Multiselect = false;
            
            // The last folder is reused only while it still exists. sLastFileDir is set by
            // btnAddVideos_Click, not by this handler.
            if (sLastFileDir != null)
            {
                System.IO.DirectoryInfo myDirInfo = new System.IO.DirectoryInfo(sLastFileDir);
                if (myDirInfo.Exists)
                {
                    fdlgOpenFiles.InitialDirectory = sLastFileDir;
                }
            }
            
            // Cancelling the dialog leaves the current item and preview unchanged.
            if (fdlgOpenFiles.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            string newFilename = fdlgOpenFiles.FileName;
            // The background grid is hidden before the new item is built and previewed.
            gridBack.Visibility = System.Windows.Visibility.Hidden;
            singleConvertItem = getVideoItem(newFilename);

            LoadPreview();
        }

        private void imgSplitOriginal_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are handled. Any other data is ignored.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                var filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                // Only the first path of a multi-file drop is used.
                string newFilename = filenames[0];
                string sExt = newFilename;
                // The extension is taken after the last dot of the whole path. A path like
                // "C:\my.dir\clip" yields "dir\clip" and is rejected. With no dot at all, i is -1
                // and the whole path is checked.
                int i = sExt.LastIndexOf(".");

                sExt = sExt.Remove(0, i + 1);
                // A dropped file is accepted when its extension is one of the filter's patterns.
                // Only the first dropped file is used.
                if (!IsVideoExtension("." + sExt))
                {
                    return;
                }
                // The background grid is hidden before the item is loaded, as in
                // btnOpenPhoto_Click.
                gridBack.Visibility = System.Windows.Visibility.Hidden;
                singleConvertItem = getVideoItem(newFilename);

                LoadPreview();
            }
        }
        /// <summary>
        /// Opens one or multiple videos and add's them to the batch list.
        /// </summary>
        public void btnAddVideos_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets several files be added to the batch list in one pass.
            System.Windows.Forms.OpenFileDialog fdlgOpenFiles = new System.Windows.Forms.OpenFileDialog();
            fdlgOpenFiles.Filter = stdFileFilter;
            fdlgOpenFiles.Multiselect = true;

            if (sLastFileDir != null)
            {
                System.IO.DirectoryInfo myDirInfo = new System.IO.DirectoryInfo(sLastFileDir);
                if (myDirInfo.Exists)
                {
                    fdlgOpenFiles.InitialDirectory = sLastFileDir;
                }
            }

            if (fdlgOpenFiles.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // A non-modal busy window with its buttons hidden stays up while each file is
            // analyzed. It is closed after the loop.
            wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_ADDFILESINPROGRESS"));
            new_msg.HideButtons();
            new_msg.Show();

            // The folder of the first selected file becomes the starting folder for the next open
            // dialog.
            string sLastFile = fdlgOpenFiles.FileNames[0];

            System.IO.FileInfo finfo = new System.IO.FileInfo(sLastFile);
            sLastFileDir = finfo.DirectoryName;

            // Files are analyzed and appended in the order the dialog returns them. Duplicates are
            // added again.
            for (int i = 0; i < fdlgOpenFiles.FileNames.Length; i++)
            {
                string new_filename = fdlgOpenFiles.FileNames[i];

                VideoFileListData.VideoFileListItem new_videoitem = getVideoItem(new_filename);
                if (new_videoitem != null)
                {
                    (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(new_videoitem);
                }

            }

            new_msg.Close();
            // Updates the batch panel's file counter after adding.
            CountItems();
        }

        /// <summary>
        /// Opens a folder and adds all supported files in the folder to the batch list.
        /// </summary>
        public void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // The starting folder is reused only while it still exists.
            System.Windows.Forms.FolderBrowserDialog fdlgOpenFolder = new System.Windows.Forms.FolderBrowserDialog();

            if (sLastFolderDir != null)
            {
                System.IO.DirectoryInfo myDirInfo = new System.IO.DirectoryInfo(sLastFolderDir);
                if (myDirInfo.Exists)
                {
                    fdlgOpenFolder.SelectedPath = sLastFolderDir;
                }
            }

            if (fdlgOpenFolder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // A busy notice stays open during the scan. Each return path below closes it.
            wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_ADDFILESINPROGRESS"));
            new_msg.HideButtons();
            new_msg.Show();

            // Remembers the chosen folder for the next browse.
            sLastFolderDir = fdlgOpenFolder.SelectedPath;
            string sPath = fdlgOpenFolder.SelectedPath;
            // Takes the last character so a trailing backslash can be added when missing.
            // "D:\Videos" becomes "D:\Videos\", and "D:\" stays as it is.
            string strLast = sPath.Remove(0, sPath.Length - 1);
            if (strLast != @"\")
                sPath += "\\";

            // The batch panel's check box decides whether subfolders are included.
            bool bRecursive = mainWindow.ucBatchProcessing.checkBox_RecurseSubdirectories.IsChecked.Value;

            System.IO.DirectoryInfo selFolderDir = new System.IO.DirectoryInfo(sPath);
            if (!selFolderDir.Exists)
            {
                new_msg.Close();
                return;
            }

            // If the listing throws, for example on a folder that cannot be read, allFileInfos
            // stays null and the method ends below without adding anything.
            System.IO.FileInfo[] allFileInfos = null;
            if (bRecursive == true)
            {
                try
                {
                    allFileInfos = selFolderDir.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
                }
                catch { }
            }
            else
            {
                try
                {
                    allFileInfos = selFolderDir.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
                }
                catch { }
            }

            if (allFileInfos == null)
            {
                new_msg.Close();
                return;
            }

            // Each listed file is filtered by extension and then analyzed and appended in the
            // order GetFiles returned.
            foreach (System.IO.FileInfo fileInfoItem in allFileInfos)
            {
                string sExt = fileInfoItem.Extension;
                // FileInfo.Extension includes the dot, for example ".mp4", and must be one of the
                // filter's patterns. A file without an extension is skipped.
                if (IsVideoExtension(sExt))
                {
                    VideoFileListData.VideoFileListItem new_videoitem = getVideoItem(fileInfoItem.FullName);
                    if (new_videoitem != null)
                    {
                        (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(new_videoitem);
                    }
                }
            }

            new_msg.Close();
            CountItems();
        }

        /// <summary>
        /// Recounts all files in the list and update's the counter.
        /// </summary>
        private void CountItems()
        {
            // Writes the list count to the batch panel's counter text.
            if (listViewVideoFiles.Items.Count < 0)
                return;

            mainWindow.ucBatchProcessing.txt_NumPhotosAdded.Text = listViewVideoFiles.Items.Count.ToString();
        }

        /// <summary>
        /// Clears the complete video list.
        /// </summary>
        public void ClearList()
        {

            // An empty list returns at once and leaves the counter unchanged.
            int iFiles = listViewVideoFiles.Items.Count;
            if (iFiles == 0)
                return;

            (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear();

            CountItems();
        }

        /// <summary>
        /// Opens the video information window.
        /// </summary>
        public void menuVideoInformation_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until a file has been loaded for preview.
            if (singleConvertItem == null)
                return;

            // The information window receives the loaded item itself and is owned by the main
            // window.
            wndVideoInformation new_window = new wndVideoInformation(singleConvertItem);
            new_window.Owner = mainWindow;
            new_window.Closed += new EventHandler(videoinfo_Closed);

            // The main window is faded while the modal information dialog is open, and
            // videoinfo_Closed restores it.
            mainWindow.fadeOutMain(true);
            new_window.ShowDialog();
        }
        /// <summary>
        /// Restores the main window after the information window closes.
        /// </summary>
        private void videoinfo_Closed(object sender, EventArgs e)
        {
            mainWindow.fadeOutMain(false);
        }


        /// <summary>
        /// Called when the user stops with moving the slider.
        /// </summary>
        private void qualitySlider_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Reloads the preview at the current position so the new quality value is shown.
            EnhancePreview(false);
        }
        /// <summary>
        /// Called when the user stops with moving the slider.
        /// </summary>
        private void qualitySlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs the same reload when the mouse is released on the slider.
            EnhancePreview(false);
        }

        /// <summary>
        /// Called when the button 'Rotate left' is clicked.
        /// </summary>
        public void btnEditRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            // Steps the angle by -90 and wraps below zero, so it cycles 0, 270, 180, 90, 0. For
            // example, 0 - 90 = -90 becomes 270.
            int iAngle = singleConvertItem.Angle;
            iAngle = iAngle - 90;
            if (iAngle < 0)
                iAngle = 360 + iAngle;

            singleConvertItem.Angle = iAngle;

            // Label mapping: 90 shows "+90", 270 shows "-90", and 0 or 180 show the number. So
            // rotating left from 0 gives "-90°".
            string sLabel = "";
            if (iAngle == 90)
                sLabel = "+90";
            else if (iAngle == 270)
                sLabel = "-90";
            else
                sLabel = iAngle.ToString();

            singleConvertItem.AngleString = sLabel + "°";

            // Reloads both players at the kept position so the rotation shows.
            EnhancePreview(false);
        }
        /// <summary>
        /// Called when the button 'Rotate right' is clicked.
        /// </summary>
        public void btnEditRotateRight_Click(object sender, RoutedEventArgs e)
        {
            // Steps the angle by +90 and resets 360 to 0. For example, 270 + 90 = 360 becomes 0,
            // and 90 becomes 180 with the label "180°".
            int iAngle = singleConvertItem.Angle;
            iAngle = iAngle + 90;
            if (iAngle >= 360)
                iAngle = 0;

            singleConvertItem.Angle = iAngle;

            string sLabel = "";
            if (iAngle == 90)
                sLabel = "+90";
            else if (iAngle == 270)
                sLabel = "-90";
            else
                sLabel = iAngle.ToString();

            singleConvertItem.AngleString = sLabel + "°";

            // Reloads the preview so the new angle shows, without jumping to the start.
            EnhancePreview(false);
        }

        /// <summary>
        /// Enables the menu items and loads the preview of the current file.
        /// </summary>
        private void LoadPreview()
        {
            // Shared by OpenCmdFile, the open dialog and the drop handler after they set
            // singleConvertItem.
            if (singleConvertItem == null)
                return;

            // Enables the main window's menu items once a file is present.
            mainWindow.EnableMenuItems(true);
            // A new file starts without the cut of the file before
            btnResetCut_Click(null, null);
            // Passing true makes EnhancePreview reset the position slider to 0 instead of
            // restoring the old position.
            EnhancePreview(true);
        }

        /// <summary>
        /// Loads the complete video as preview including enhancement and rotation.
        /// </summary>
        public void EnhancePreview(bool bNewFile)
        {
            if (singleConvertItem == null)
                return;

            // The preview player always opens with enhancement. The original player below gets
            // false, 0 and false, so only the angle applies to both.
            bool bEnhance = true;
            int iQuality = (int)qualitySlider.Value;
            
            bool bAutoColor = mainWindow.checkBox_MenuAutoColor.IsChecked.Value;

            // get values
            ctrlPreviewPlayer.GetState();
            // The position is read before the files are reopened, so it can be restored when the
            // same file is reloaded.
            double dCurPosition = ctrlPreviewPlayer.GetCurrentPosistion();

            // load preview
            string sPreview = Ralbevel.ApplicationUtils.AppHelper.Instance.GetCommonProgramDataFolder("Profiles\\Video", false);
            // Both players need the preview.xml profile from the common program data
            // "Profiles\Video" folder. If it is missing, the exception goes to the calling
            // handler.
            sPreview = System.IO.Path.Combine(sPreview, "preview.xml");
            if (!System.IO.File.Exists(sPreview))
                throw new Ralbevel.Exceptions.MissingComponentException(sPreview);

            // The preview side uses the slider quality, the auto color check box and the item's
            // angle.
            ctrlPreviewPlayer.miniPlayer_OpenFile(singleConvertItem.FileName, singleConvertItem.FileLink, bEnhance, iQuality, bAutoColor, singleConvertItem.Angle, sPreview);
            // The original side shows the same file with the same rotation and no enhancement, for
            // side-by-side comparison.
            ctrlOriginalPlayer.miniPlayer_OpenFile(singleConvertItem.FileName, singleConvertItem.FileLink, false, 0, false, singleConvertItem.Angle, sPreview);

            // set old position
            if (!bNewFile)
            {
                // Both players are moved back to the position read before reloading, so a quality
                // or rotation change keeps playback in place.
                ctrlPreviewPlayer.SetCurrentPosistion(dCurPosition);
                ctrlOriginalPlayer.SetCurrentPosistion(dCurPosition);
            }

            // if 'new file' start at position 0
            if (bNewFile)
            {
                // A new file starts with the position slider at 0.
                slider.Value = 0;
            }
            else
            {
                slider.Value = dCurPosition;
            }
        }

        /// <summary>
        /// Loads the XML profile whose path is stored in the Tag of the format chosen on the
        /// settings panel. It keeps the profile's full text and the defValue of m_CmFile/sFileExt.
        /// A selection must exist and the profile must hold that attribute, or this throws.
        /// </summary>
        private void SetSingleProfile()
        {
            g_sProfile = "";
            XmlDocument new_doc = new XmlDocument();

            ComboBoxItem oFormat = mainWindow.ucSettings.comboFormat.Items[mainWindow.ucSettings.comboFormat.SelectedIndex] as ComboBoxItem;
            string sPath = (string)oFormat.Tag;
            new_doc.Load(sPath);
            System.Xml.XmlElement root = new_doc.DocumentElement;

            XmlNode node = root.SelectSingleNode(@"m_CmFile/sFileExt/@defValue");
            string sExt = node.Value;

            // The whole profile document is kept as text and passed to AddVideoFile with the
            // extension.
            g_sProfile = new_doc.InnerXml;
            g_sExtension = sExt;
        }

        /// <summary>
        /// Same as SetSingleProfile, but reads the format chosen on the batch panel.
        /// </summary>
        private void SetBatchProfile()
        {
            g_sProfile = "";
            XmlDocument new_doc = new XmlDocument();

            ComboBoxItem oFormat = mainWindow.ucBatchProcessing.comboFormat.Items[mainWindow.ucBatchProcessing.comboFormat.SelectedIndex] as ComboBoxItem;
            string sPath = (string)oFormat.Tag;
            new_doc.Load(sPath);
            System.Xml.XmlElement root = new_doc.DocumentElement;
            
            // The extension attribute must exist in the batch profile as well, or node is null and
            // the next line throws.
            XmlNode node = root.SelectSingleNode(@"m_CmFile/sFileExt/@defValue");
            string sExt = node.Value;

            g_sProfile = new_doc.InnerXml;
            g_sExtension = sExt;
        }
        /// <summary>
        /// Start converting process for the current video file.
        /// </summary>
        public void btnStartCurrentConvert_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while any conversion is running.
            if (bConverting)
                return;

            if (singleConvertItem == null)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRYS"));
                new_msg.ShowDialog();
                return;
            }

            // The output folder typed on the settings panel must exist before anything changes.
            System.IO.DirectoryInfo selFolderDir = new System.IO.DirectoryInfo(mainWindow.ucSettings.TextboxConvertPath.Text);
            if (!selFolderDir.Exists)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_INVALID_PATH"));
                new_msg.ShowDialog();
                return;
            }

            // During the run only the cancel button is shown. ConvertFileList brings back the done
            // button when the run ends.
            btnConvertDone.Visibility = System.Windows.Visibility.Hidden;
            btnCancelConvert.Visibility = System.Windows.Visibility.Visible;

            txtInfoFile.Text = "";
            txtInfoOutput.Text = mainWindow.ucSettings.TextboxConvertPath.Text;
            txtInfoFormat.Text = mainWindow.ucSettings.comboFormat.Text;

            // Builds the info line. For example, quality 80 with auto color on and a 90° angle
            // shows "80 % " followed by the auto color text and "+90°". A zero angle and auto
            // color off leave only "80 %" and spaces.
            string strAngle = singleConvertItem.AngleString;
            string strCut = singleConvertItem.CutString;
            if (singleConvertItem.Angle == 0)
                strAngle = "";
            string strAutoColor = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_AUTO_COLOR");
            if (mainWindow.checkBox_MenuAutoColor.IsChecked.Value == false)
                strAutoColor = "";
            string strQuality = ((int)qualitySlider.Value).ToString() + " % " + strAutoColor + " " + strAngle;
            txtInfoQuality.Text = strQuality;

            progConvertCurrent.Value = 0;
            progConvertAll.Value = 0;
            txtConvertAll.Text = "0" + "%";

            txtConvertStatus.Text = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_INFO_WORKING");

            // A single run counts as file 1 of 1, so OnConvertProgress maps the current percent
            // straight to the overall bar.
            iSelectedAll = 1;
            iSelectedCur = 1;
            // Stays null until the first progress event reports the output path.
            sCurConvertPath = null;
            iCurConvertIndex = 0;

            // Stops and hides both players before the progress border is shown.
            HidePlayerWindow(true);
            showProgress(true);

            // Remembered for btnOpenOutputPath_Click.
            sCurConvertFolder = mainWindow.ucSettings.TextboxConvertPath.Text;
            ConvertCurrentFile();
        }

        /// <summary>
        /// Converts the current file by starting the converter component. Sets all settings before the conversion is started.
        /// </summary>
        private void ConvertCurrentFile()
        {
            // Guards against a second start and against a missing file.
            if (bConverting)
                return;

            if (singleConvertItem == null)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRYS"));
                new_msg.ShowDialog();
                return;
            }

            // bConvertSingle makes the next ConvertFileList call, reached through OnConvertStop,
            // take the clean-up branch after this one file.
            bConverting = true;
            bConvertCanceled = false;
            bConvertSingle = true;

            // Loads the settings panel profile into g_sProfile and g_sExtension, which
            // AddVideoFile uses below.
            SetSingleProfile();

            // Auto correction is always requested. Quality and auto color come from this control's
            // slider and the main menu check box.
            bool bAutoCorrect = true;
            int iQuality = (int)qualitySlider.Value;
            bool bAutoColor = mainWindow.checkBox_MenuAutoColor.IsChecked.Value;

            string sLabel = null;
            // Removes the characters \ / : * ? " < > | that Windows forbids in file names from the
            // custom suffix. For example, "_v2?" becomes "_v2".
            if (mainWindow.ucSettings.radioAddCustom.IsChecked == true)
            {
                sLabel = mainWindow.ucSettings.txtCustomString.Text;
                sLabel = sLabel.Replace(@"\", "");
                sLabel = sLabel.Replace(@"/", "");
                sLabel = sLabel.Replace(@":", "");
                sLabel = sLabel.Replace(@"*", "");
                sLabel = sLabel.Replace(@"?", "");
                sLabel = sLabel.Replace(@"""", "");
                sLabel = sLabel.Replace(@"<", "");
                sLabel = sLabel.Replace(@">", "");
                sLabel = sLabel.Replace(@"|", "");
            }

            // The suffix is appended to the base name, for example "clip" + "_v2" gives "clip_v2".
            // The extension comes from the profile.
            string sTargetFileName = singleConvertItem.FileName;
            if (sLabel != null)
                sTargetFileName = singleConvertItem.FileName + sLabel;

            string sPath = mainWindow.ucSettings.TextboxConvertPath.Text;
            // The cut marks are passed as they were saved, with 0 and 0 when no cut is set. The
            // trailing arguments are fixed values.
            cEncoder.AddVideoFile(singleConvertItem.FileLink,
                           sTargetFileName,
                           sPath,
                           g_sExtension, g_sProfile,
                           singleConvertItem.dCutStartPosition, singleConvertItem.dCutStopPosition,
                           bAutoCorrect,
                           iQuality, bAutoColor,
                           singleConvertItem.Angle,
                           false, 0, false, 0, 0, 0, false);
            try
            {
                // If Run throws, no stop event follows, so OnConvertStop is called directly to end
                // the run the same way.
                cEncoder.Run();
            }
            catch
            {
                // No stop event follows a failed start, so the run ends here as it would on stop
                OnConvertStop();
            }
        }

        /// <summary>
        /// Called when the user starts 'convert all' (Batch Processing).
        /// Starts processing the first file of the list with all details.
        /// </summary>
        public void btnStartListConvert_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while any conversion is running.
            if (bConverting)
                return;

            // An empty list or a missing batch output folder ends the method with a message.
            int iFiles = listViewVideoFiles.Items.Count;
            if (iFiles <= 0)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRYS"));
                new_msg.ShowDialog();
                return;
            }

            System.IO.DirectoryInfo selFolderDir = new System.IO.DirectoryInfo(mainWindow.ucBatchProcessing.TextboxConvertPath.Text);
            if (!selFolderDir.Exists)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_INVALID_PATH"));
                new_msg.ShowDialog();
                return;
            }

            btnConvertDone.Visibility = System.Windows.Visibility.Hidden;
            btnCancelConvert.Visibility = System.Windows.Visibility.Visible;

            txtInfoFile.Text = "";
            txtInfoOutput.Text = mainWindow.ucBatchProcessing.TextboxConvertPath.Text;
            txtInfoFormat.Text = mainWindow.ucBatchProcessing.comboFormat.Text;

            // The batch info line uses the batch panel's quality and auto color and has no angle
            // part.
            string strAutoColor = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_AUTO_COLOR");
            if (mainWindow.ucBatchProcessing.checkAutoColor.IsChecked.Value == false)
                strAutoColor = "";
            string strQuality = ((int)mainWindow.ucBatchProcessing.qualitySlider.Value).ToString() + " % " + strAutoColor;
            txtInfoQuality.Text = strQuality;

            progConvertCurrent.Value = 0;
            progConvertAll.Value = 0;
            txtConvertAll.Text = "0" + "%";

            txtConvertStatus.Text = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_INFO_WORKING");

            // Resets the counters and counts the selected items. iSelectedAll is the total used in
            // the progress math.
            iSelectedAll = 0;
            iSelectedCur = 0;
            sCurConvertPath = null;
            iListFileCount = iFiles;
            iCurConvertIndex = 0;
            for (int i = 0; i < listViewVideoFiles.Items.Count; i++)
            {
                if ((listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[i].IsSelected == true)
                {
                    iSelectedAll++;
                }
            }

            // Nothing selected means a message and return. The conversion flags have not been set
            // yet at this point.
            if (iSelectedAll <= 0)
            {
                wndMessage new_msg = new wndMessage(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRYS_SEL"));
                new_msg.ShowDialog();
                return;
            }

            // Set only after all checks have passed, so a rejected start leaves the control idle.
            bConverting = true;
            bConvertCanceled = false;

            // Batch mode is faded out here. btnCancelConvert_Click calls fadeInBatchMode(true) to
            // restore it.
            mainWindow.fadeInBatchMode(false);
            showProgress(true);

            // Remembered for btnOpenOutputPath_Click.
            sCurConvertFolder = mainWindow.ucBatchProcessing.TextboxConvertPath.Text;
            ConvertFileList();
        }

        /// <summary>
        /// Converting the complete list. Called from @btnStartListConvert_Click and @OnConvertStop.
        /// </summary>
        private void ConvertFileList()
        {
            // search next index
            bool bFound = false;
            // Moves iCurConvertIndex forward to the next selected item, or past the end. For
            // example, with selections [no, yes, no, yes], it stops at 1, then at 3 after the next
            // stop event, and after that the end is reached.
            while (bFound == false)
            {
                
                if (listViewVideoFiles.Items.Count <= iCurConvertIndex)
                    break;
               
                if ((listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[iCurConvertIndex].IsSelected == true)
                {
                    break;
                }
                iCurConvertIndex++;
            }

            // Another file starts only if an item was found, nothing was cancelled, and this is
            // not a single-file run. Otherwise the run is finished.
            if ((listViewVideoFiles.Items.Count > iCurConvertIndex) && (bConvertCanceled == false) && (bConvertSingle == false))
            {

                VideoFileListData.VideoFileListItem new_videoitem = (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>)[iCurConvertIndex];

                
                // The profile and the batch settings are read again for each file, so each file
                // uses the panel values at the time it starts.
                SetBatchProfile();

                // start converting
                bConvertCanceled = false;
                bool bAutoCorrect = true;
                int iQuality = (int)mainWindow.ucBatchProcessing.qualitySlider.Value;
                bool bAutoColor = mainWindow.ucBatchProcessing.checkAutoColor.IsChecked.Value;

                // Same suffix rules as the single conversion, using the batch panel's custom text.
                string sLabel = null;
                if (mainWindow.ucBatchProcessing.radioAddCustom.IsChecked == true)
                {
                    sLabel = mainWindow.ucBatchProcessing.txtCustomString.Text;
                    sLabel = sLabel.Replace(@"\", "");
                    sLabel = sLabel.Replace(@"/", "");
                    sLabel = sLabel.Replace(@":", "");
                    sLabel = sLabel.Replace(@"*", "");
                    sLabel = sLabel.Replace(@"?", "");
                    sLabel = sLabel.Replace(@"""", "");
                    sLabel = sLabel.Replace(@"<", "");
                    sLabel = sLabel.Replace(@">", "");
                    sLabel = sLabel.Replace(@"|", "");
                }

                string sTargetFileName = new_videoitem.FileName;

                if (sLabel != null)
                    sTargetFileName = new_videoitem.FileName + sLabel;

                string sPath = mainWindow.ucBatchProcessing.TextboxConvertPath.Text;

                // Queues this item with its own cut marks and angle.
                cEncoder.AddVideoFile(new_videoitem.FileLink,
                               sTargetFileName,
                               sPath,
                               g_sExtension, g_sProfile,
                               new_videoitem.dCutStartPosition, new_videoitem.dCutStopPosition,
                               bAutoCorrect,
                               iQuality, bAutoColor,
                               new_videoitem.Angle,
                               false, 0, false, 0, 0, 0, false);

                // Counted before Run so the first file's progress reads "1 / N".
                iSelectedCur++;

                try
                {
                    // A failed start goes straight to OnConvertStop, which skips to the next
                    // selected file.
                    cEncoder.Run();
                }
                catch
                {
                    // No stop event follows a failed start, so the batch goes on with the next file
                    OnConvertStop();
                }
            }
            else
            {
                // clean up gui
                iCurConvertIndex = 0;

                // Resets the counters and the progress display, and swaps the cancel button back
                // to done.
                iSelectedAll = 0;
                iSelectedCur = 0;

                progConvertCurrent.Value = 0;
                progConvertAll.Value = 0;

                txtConvertStatus.Text = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_INFO_DONE");

                txtInfoFile.Text = "";
                txtInfoOutput.Text = "";
                txtInfoFormat.Text = "";
                txtInfoQuality.Text = "";
                txtConvertAll.Text = "100" + "%";

                btnConvertDone.Visibility = System.Windows.Visibility.Visible;
                btnCancelConvert.Visibility = System.Windows.Visibility.Hidden;

                // On cancel, the last output path reported by progress is deleted. If no progress
                // event arrived, the path is null and the delete throws into the empty catch.
                if (bConvertCanceled)
                {
                    // remove unfinished file
                    try
                    {
                        System.IO.File.Delete(sCurConvertPath);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // done
                    bool bPlaySound = mainWindow.ucSettings.checkBoxAudioSignal.IsChecked == true;
                    // Plays a beep when the settings panel's audio signal box is checked.
                    if ((bPlaySound == true) && (bConvertCanceled == false))
                        System.Media.SystemSounds.Beep.Play();

                    bool bShutdown = checkBoxShutdown.IsChecked == true;
                    // "-s -f -t 0" makes Windows shut down at once and force programs to close.
                    // This runs only after a run that was not cancelled.
                    if ((bShutdown == true) && (bConvertCanceled == false))
                        System.Diagnostics.Process.Start("Shutdown", "-s -f -t 0");
                }

                // Clears all run state so the next start passes the bConverting guards.
                sCurConvertPath = null;

                bConverting = false;
                bConvertSingle = false;
                bConvertCanceled = false;
            }
        }

        /// <summary>
        /// Show/Hide the progress bar.
        /// </summary>
        private void showProgress(bool bShowProgressBorder)
        {
            // True hides the edit areas, shows the progress border, disables the main menus and
            // hides the players. False restores them.
            if (bShowProgressBorder)
            {
                grid_PreviewAndList.Visibility = System.Windows.Visibility.Hidden;
                grid_OptimizationSlider.Visibility = System.Windows.Visibility.Hidden;
                grid_RotateButtons.Visibility = System.Windows.Visibility.Hidden;
                button_GlobalSaveFile.Visibility = System.Windows.Visibility.Hidden;
                button_GlobalOpenFile.Visibility = System.Windows.Visibility.Hidden;
                border_Convert.Visibility = System.Windows.Visibility.Visible;
                mainWindow.stack_AllMenues.IsEnabled = false;

                HidePlayerWindow(true);
            }
            else
            {
                grid_PreviewAndList.Visibility = System.Windows.Visibility.Visible;
                grid_OptimizationSlider.Visibility = System.Windows.Visibility.Visible;
                border_Convert.Visibility = System.Windows.Visibility.Hidden;
                mainWindow.stack_AllMenues.IsEnabled = true;
                // Which of the open and save buttons, and whether the slider and rotate groups,
                // are shown depends on whether the main window's stack_MenuSave is enabled.
                if (mainWindow.stack_MenuSave.IsEnabled == true)
                {
                    button_GlobalOpenFile.Visibility = System.Windows.Visibility.Hidden;
                    button_GlobalSaveFile.Visibility = System.Windows.Visibility.Visible;
                    grid_OptimizationSlider.Visibility = System.Windows.Visibility.Visible;
                    grid_RotateButtons.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    button_GlobalSaveFile.Visibility = System.Windows.Visibility.Hidden;
                    button_GlobalOpenFile.Visibility = System.Windows.Visibility.Visible;
                    grid_OptimizationSlider.Visibility = System.Windows.Visibility.Hidden;
                    grid_RotateButtons.Visibility = System.Windows.Visibility.Hidden;
                }
                // Shows the players again, but only when a file is loaded, because
                // HidePlayerWindow returns early otherwise.
                HidePlayerWindow(false);
            }
        }

        void cEncoder_OnMediaConverterError(object sender, Ralbevel.Util.MediaConverterErrorEventArgs e)
        {
            // On another thread, the handler re-posts itself with the same arguments through
            // BeginInvoke. The posted call then passes CheckAccess and runs the UI code.
            if (mainWindow.ucConvertVideo.CheckAccess())
            {
                OnConvertError(e.ErrorCode, e.ErrorText);
            }
            else
            {
                mainWindow.ucConvertVideo.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Ralbevel.Util.MediaConverterErrorEventHandler(cEncoder_OnMediaConverterError), sender, e);
            }
        }

        void cEncoder_OnMediaConverterStop(object sender, Ralbevel.Util.MediaConverterStopEventArgs e)
        {
            // Stop events are marshalled the same way, so OnConvertStop and ConvertFileList always
            // run on the UI thread.
            if (mainWindow.ucConvertVideo.CheckAccess())
            {
                OnConvertStop();
            }
            else
            {
                mainWindow.ucConvertVideo.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Ralbevel.Util.MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop), sender, e);
            }
        }

        void cEncoder_OnMediaConverterProgress(object sender, Ralbevel.Util.MediaConverterProgressEventArgs e)
        {
            if (mainWindow.ucConvertVideo.CheckAccess())
            {
                // Integer division by 10. For example, a reported 655 becomes 65.
                int iCurPercent = e.Progress / 10;
                OnConvertProgress(iCurPercent, e.OutputFile);
            }
            else
            {
                mainWindow.ucConvertVideo.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Ralbevel.Util.MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress), sender, e);
            }
        }

        /// <summary>
        /// Records the output path and updates both bars. The overall bar treats each selected file
        /// as 100 units.
        /// </summary>
        public void OnConvertProgress(int iProgressValue, string outputfile)
        {
            // Kept so a cancelled run can delete this partly written file.
            sCurConvertPath = outputfile;

            // The text after the last backslash is the output file name.
            string sTargetFileName = outputfile.Remove(0, outputfile.LastIndexOf(@"\") + 1);
            txtInfoFile.Text = iSelectedCur + " / " + iSelectedAll + ", " + sTargetFileName;

            progConvertCurrent.Value = iProgressValue;

            progConvertAll.Minimum = 0;
            // For example, with 3 selected files, file 2 and progress 40, the maximum is 300, the
            // value is 140, and the text is 140 / 3 = "46%".
            progConvertAll.Maximum = iSelectedAll * 100;
            progConvertAll.Value = (iSelectedCur - 1) * 100 + iProgressValue;

            int iConvertAll = (int)(progConvertAll.Value / iSelectedAll);
            txtConvertAll.Text = iConvertAll + "%";
        }

        public void OnConvertStop()
        {
            // Steps past the file that just finished. ConvertFileList then searches from the next
            // index.
            iCurConvertIndex++;

            // convert next file (if there is one selected)
            ConvertFileList();
        }

        public void OnConvertError(int iErrorCode, string sErrorMsg)
        {
        }

        /// <summary>
        /// Called when the user clicks 'cancel' while a file is converting.
        /// </summary>
        private void btnCancelConvert_Click(object sender, RoutedEventArgs e)
        {
            // Restores the UI and sets the flags before Abort, so a later stop event goes to the
            // clean-up branch, which deletes the partial output.
            showProgress(false);
            bConverting = false;
            bConvertCanceled = true;

            cEncoder.Abort();

            // A single-file run has no batch view to fade back in.
            if (bConvertSingle == true)
                return;

            mainWindow.fadeInBatchMode(true);
        }

        /// <summary>
        /// Opens the currently used folder for saving.
        /// </summary>
        private void btnOpenOutputPath_Click(object sender, RoutedEventArgs e)
        {
            // Opens the output folder of the last started run in the Windows shell.
            System.Diagnostics.Process.Start(sCurConvertFolder);
        }

        /// <summary>
        /// Called after the file has been converted.
        /// </summary>
        private void btnConvertDone_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the progress border to the edit view.
            showProgress(false);
        }

        private void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            // Both players receive the same command so they stay in step.
            ctrlPreviewPlayer.btnPlayerPlay_Click(sender, e);
            ctrlOriginalPlayer.btnPlayerPlay_Click(sender, e);
        }

        private void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            ctrlPreviewPlayer.btnPlayerStop_Click(sender, e);
            ctrlOriginalPlayer.btnPlayerStop_Click(sender, e);
        }

        private void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            ctrlPreviewPlayer.btnPlayerPause_Click(sender, e);
            ctrlOriginalPlayer.btnPlayerPause_Click(sender, e);
        }

        /// <summary>
        /// Called when the user starts moving the slider.
        /// </summary>
        private void slider_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marks that the user is dragging the position slider.
            bPositionChanged = true;
        }
        /// <summary>
        /// Called when the user stops with moving the slider.
        /// </summary>
        private void slider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // On release, both players jump to the slider position. Exceptions are ignored and
                // the flag is cleared anyway.
                ctrlPreviewPlayer.SetCurrentPosistion(slider.Value);
                ctrlOriginalPlayer.SetCurrentPosistion(slider.Value);
            }
            catch (Exception ex)
            {
            }
            bPositionChanged = false;
        }

        /// <summary>
        /// Hides/shows the 'players'
        /// </summary>
        public void HidePlayerWindow(bool bHide)
        {
            // Does nothing until a file is loaded, so the players stay hidden at start-up.
            if (singleConvertItem == null)
                return;

            // Playback on both players is stopped before they are hidden or shown.
            btnPlayerStop_Click(null, null);

            if (bHide)
            {
                gridBack.Visibility = System.Windows.Visibility.Visible;
                ctrlPreviewPlayer.Visibility = System.Windows.Visibility.Hidden;
                ctrlOriginalPlayer.Visibility = System.Windows.Visibility.Hidden;
                gridPlayerControl.Visibility = System.Windows.Visibility.Hidden;
                txtPlayerOriginal.Visibility = System.Windows.Visibility.Hidden;
                txtPlayerPreview.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                gridBack.Visibility = System.Windows.Visibility.Hidden;
                ctrlPreviewPlayer.Visibility = System.Windows.Visibility.Visible;
                ctrlOriginalPlayer.Visibility = System.Windows.Visibility.Visible;
                gridPlayerControl.Visibility = System.Windows.Visibility.Visible;
                txtPlayerOriginal.Visibility = System.Windows.Visibility.Visible;
                txtPlayerPreview.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Cleans up the mediaplayer(s)
        /// </summary>
        public void CleanUpPlayer()
        {
            // Closes both players' windows.
            ctrlPreviewPlayer.ClosePlayerWindow();
            ctrlOriginalPlayer.ClosePlayerWindow();
        }

        private void btn_CutStart_Click(object sender, RoutedEventArgs e)
        {
            // The cut start is the preview player's current position. CalculateValues then updates
            // the markers and saves the cut to the item.
            dStartPosition = ctrlPreviewPlayer.GetCurrentPosistion();
            CalculateValues();
        }

        private void btn_CutStop_Click(object sender, RoutedEventArgs e)
        {
            // The cut stop is taken the same way from the preview player.
            dStopPosition = ctrlPreviewPlayer.GetCurrentPosistion();
            CalculateValues();
        }

        private void btnSaveCut_Click(object sender, RoutedEventArgs e)
        {
            // With no marks set, the item's cut is cleared instead of saved as 0 and 0.
            if (dStartPosition == 0 && dStopPosition == 0)
            {
                btnResetCut_Click(null, null);
                return;
            }

            // The values are stored as they are, even when start is later than stop.
            singleConvertItem.dCutStopPosition = dStopPosition;
            singleConvertItem.dCutStartPosition = dStartPosition;
        }

        private void btnCancelCut_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the marks, the item's cut and the marker. LoadPreview calls it so a new file does
        /// not inherit the old cut.
        /// </summary>
        private void btnResetCut_Click(object sender, RoutedEventArgs e)
        {
            dStartPosition = 0;
            dStopPosition = 0;
            dDuration = 0;

            singleConvertItem.dCutStopPosition = 0;
            singleConvertItem.dCutStartPosition = 0;

            CutMarkersHide();
        }

        /// <summary>
        /// Works out the cut duration, shows the marker only when stop is after start, and always
        /// saves the marks to the item at the end.
        /// </summary>
        private void CalculateValues()
        {
            if (singleConvertItem == null)
                return;

            if (dStartPosition > 0)
            {
                // Splits the seconds into hours, minutes and seconds. For example, 3725 becomes 1
                // h, 2 min and 5 s, formatted as "01:02:05".
                int iSeconds = (int)dStartPosition;

                int iMinutes = iSeconds / 60;
                iSeconds = iSeconds % 60;

                int iHours = iMinutes / 60;
                iMinutes = iMinutes % 60;

                string sHourA = String.Format("{0:D2}", iHours);
                string sMinutesA = String.Format("{0:D2}", iMinutes);
                string sSecondsA = String.Format("{0:D2}", iSeconds);
                string sTimeA = sHourA + ":" + sMinutesA + ":" + sSecondsA;
            }
            if (dStopPosition > 0)
            {
                int iSeconds = (int)dStopPosition;

                int iMinutes = iSeconds / 60;
                iSeconds = iSeconds % 60;

                int iHours = iMinutes / 60;
                iMinutes = iMinutes % 60;

                string sHour = String.Format("{0:D2}", iHours);
                string sMinutes = String.Format("{0:D2}", iMinutes);
                string sSeconds = String.Format("{0:D2}", iSeconds);
                string sTime = sHour + ":" + sMinutes + ":" + sSeconds;
            }
            if (dStartPosition > 0 || dStopPosition > 0)
            {
                // For example, start 30.5 and stop 95.2 give 64.7, so the marker is shown. With
                // stop still 0, the duration is negative and the marker stays hidden.
                dDuration = dStopPosition - dStartPosition;
                if (dDuration > 0)
                {
                    int iSeconds = (int)dDuration;

                    int iMinutes = iSeconds / 60;
                    iSeconds = iSeconds % 60;

                    int iHours = iMinutes / 60;
                    iMinutes = iMinutes % 60;

                    string sHour = String.Format("{0:D2}", iHours);
                    string sMinutes = String.Format("{0:D2}", iMinutes);
                    string sSeconds = String.Format("{0:D2}", iSeconds);
                    string sTime = sHour + ":" + sMinutes + ":" + sSeconds;

                    CutMarkersShow();
                }
                else
                {
                    CutMarkersHide();
                }
            }
            else
            {
                CutMarkersHide();
            }

            // Always saves. When only one mark is set, that mark and a 0 for the other are stored
            // on the item.
            btnSaveCut_Click(null, null);
        }

        private void CutMarkersShow()
        {
            double dLeftX = dStartPosition;
            double dRightX = dStopPosition;

            Thickness newMargin = new Thickness();
            // Maps positions to pixels. For example, with width 405, maximum 100, start 25 and
            // stop 75: iLeft = 4.05 × 25 = 101, and iRight = 400 - 4 × 75 = 100, so the margins
            // become 106 and 105.
            int iLeft = (int)((slider.ActualWidth / slider.Maximum) * dLeftX);
            int iRight = (int)(slider.ActualWidth - 5 - ((slider.ActualWidth - 5) / slider.Maximum * dRightX));

            newMargin.Left = 5 + iLeft;
            newMargin.Right = 5 + iRight;
            // A stop beyond the slider maximum makes the right margin negative. For example, stop
            // 110 gives 400 - 440 + 5 = -35, which is reset to 5.
            if (newMargin.Right < 0)
            {
                newMargin.Right = 5;
            }
            rectCutmarker.Margin = newMargin;
            rectCutmarker.Visibility = System.Windows.Visibility.Visible;
        }
        private void CutMarkersHide()
        {
            // Hides the marker. The stored cut values are not changed.
            rectCutmarker.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
