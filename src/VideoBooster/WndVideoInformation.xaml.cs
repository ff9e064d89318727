/*
 * Shows a read-only detail dialog for one video list item, copying its string fields into text
 * blocks when the window is constructed. The open-folder button launches Explorer on the folder
 * part of the source path shown, while close and cancel both end the dialog with a false result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoBooster
{
    /// <summary>
    /// Interaction logic for WndVideoInformation.xaml
    /// </summary>
    public partial class wndVideoInformation : Window
    {
        public wndVideoInformation(VideoFileListData.VideoFileListItem pitem)
        {
            InitializeComponent();

            txtInfoTitle.Text = pitem.FileName;
            txtInfoFormat.Text = pitem.FileFormat;
            txtInfoFilesize.Text = pitem.FileSize;
            txtInfoLastModified.Text = pitem.FileDateLastChanged;
            txtInfoBitrate.Text = pitem.FileBitrate;
            txtInfoResolution.Text = pitem.FileScreensize;
            txtInfoFPS.Text = pitem.FileFramerate;
            txtInfoChannels.Text = pitem.FileChannels;
            txtInfoSamplerate.Text = pitem.FileSamplerate;
            // The open-folder handler reads the path back from this text block, not from the item.
            txtSourcePath.Text = pitem.FileLink;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #region fancy window coding to get this window moved by the mouse but without the default Title-Bar
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // As in the About window, a failed drag is ignored.
            try { DragMove(); }
            catch { }
        }
        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // The path is cut at its last backslash to leave only the folder, so
            // C:\Videos\clip.mp4 becomes C:\Videos, and it is quoted so a folder name with spaces
            // reaches Explorer as one argument.
            System.Diagnostics.Process.Start(
                    "explorer", "\"" + txtSourcePath.Text.Remove(txtSourcePath.Text.LastIndexOf(@"\")) + "\"");
        }
    }
}
