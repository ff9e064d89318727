/*
 * Builds the batch-conversion panel: it fills a format list from XML profile files, copies the
 * settings panel's current choices into its own controls, and passes add, clear and start requests
 * on to the main window's converter control, so the batch list is the converter's list.
 * InitControl loads the profiles before syncing, so the copied format index lands in a filled
 * list. Only the recurse-subfolders flag has its own storage: it is read from the registry key
 * named by the main window plus "\\Settings" when the panel syncs, and written back by
 * CloseControl.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using Ralbevel.ApplicationUtils;
using Ralbevel.Exceptions;

using System.Xml;
using Microsoft.Win32;

namespace VideoBooster
{
    public partial class ctrlBatchProcessing : UserControl
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow with an "as" cast, so it is null when the main
        /// window is not a Window1, and any handler that reaches through it then throws.
        /// </summary>
        private Window1 mainWindow;

        #region setup 
        public ctrlBatchProcessing()
        {
            this.InitializeComponent();

            mainWindow = (Application.Current.MainWindow as Window1);
        }
        public void InitControl()
        {
            // If the order were reversed, the sync would be undone, because loading clears the
            // list and reselects the default profile.
            LoadIn2OutProfiles();

            syncFromSettings();
        }
        public void CloseControl()
        {
            // Only the recurse flag is persisted here; the other controls are not written back to
            // the settings panel.
            syncToSettings();
        }

        #endregion

        #region profiles

        // loads the profile definition files
        private void LoadIn2OutProfiles()
        {
            // Clearing first lets the method run again without duplicating entries.
            comboFormat.Items.Clear();

            // find profiles
            string profileFolder = AppHelper.Instance.GetCommonProgramDataFolder("Profiles\\Video", false);

            // index follows the files in enumeration order and equals each item's position in the
            // combo box, so defaultIndex can be used directly as SelectedIndex.
            int index = 0;
            int defaultIndex = 0;

            DirectoryInfo info = new DirectoryInfo(profileFolder);
            if (!info.Exists)
            {
                // A missing folder stops loading with MissingComponentException, and so does a
                // folder with no XML files below.
                throw new MissingComponentException(profileFolder);
            }

            // get profiles
            FileInfo[] files = info.GetFiles("*.xml");
            if (files.Length == 0)
            {
                throw new MissingComponentException(profileFolder + "*.xml");
            }

            //foreach file in profiles folder
            foreach (FileInfo file in files)
            {
                //open xml file
                XmlDocument doc = new XmlDocument();
                // A file that cannot be read or parsed throws here and aborts the whole list.
                doc.Load(file.FullName);

                //navigate to top level node
                XmlElement root = doc.DocumentElement;

                //find child node
                XmlNode name = root.SelectSingleNode("@sName");
                // SelectSingleNode returns null when the root lacks the attribute, and reading
                // Value then throws; the same holds for m_dwDefaultProfile below.
                string nameValue = name.Value;

                XmlNode child = root.SelectSingleNode("@m_dwDefaultProfile");
                string value = child.Value;

                // If several profiles carry "1", the last one wins: flags at positions 0 and 2
                // give defaultIndex 2. If none does, the first file is selected.
                if (value == "1")
                {
                    defaultIndex = index;
                }
                index++;

                ComboBoxItem item = new ComboBoxItem();
                item.Content = nameValue;
                // The full path in Tag lets code that reads the selected item find the profile
                // file.
                item.Tag = file.FullName;

                comboFormat.Items.Add(item);
            }         

            comboFormat.SelectedIndex = defaultIndex;
        }

        private void comboFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion

        #region add file and folder
        /// <summary>
        /// The converter's own handlers are reused with a null sender and null args, so files are
        /// added to its list.
        /// </summary>
        private void button_AddFiles_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ucConvertVideo.btnAddVideos_Click(null, null);
        }
        private void button_AddFolder_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ucConvertVideo.btnOpenFolder_Click(null, null);
        }

        private void button_ClearBatch_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ucConvertVideo.ClearList();
        }

        #endregion    

        #region starting and cancel
        private void btn_StartBatchProcessing_Click(object sender, RoutedEventArgs e)
        {
            //start list conversion
            mainWindow.ucConvertVideo.btnStartListConvert_Click(null, null);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //cancel and back to converter
            mainWindow.fadeInBatchMode(false);
        }
        #endregion

        //sync specific settings
        #region sync

        //cmd for browse target folder
        public void btnTargetPath_Click(object sender, RoutedEventArgs e)
        {
            //new dialog
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            //if there is a previous selection then show it as default
            if (Directory.Exists(TextboxConvertPath.Text))
            {
                // Only an existing folder is preselected; otherwise the dialog opens at its own
                // default.
                dialog.SelectedPath = TextboxConvertPath.Text;
            }

            //show the dialog and check if user clicked ok
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            //use result to set text
            string pathName = dialog.SelectedPath;

            //make sure the path ends with a backslash
            string lastLetter = pathName.Remove(0, pathName.Length - 1);
            // Remove(0, Length - 1) keeps only the last character: "C:\Videos" yields "s" and
            // becomes "C:\Videos\", while "C:\" is left as is.
            if (lastLetter != "\\")
                pathName += "\\";

            //show selection in the path display
            mainWindow.ucBatchProcessing.TextboxConvertPath.Text = pathName;
            // The path is written through mainWindow.ucBatchProcessing, which is this control only
            // when the main window holds this instance.
            mainWindow.ucBatchProcessing.TextboxConvertPath.ToolTip = pathName;
        }

        //sync from and to settings tabs
        public void syncFromSettings()
        {
            // The index is copied, not the profile, so it only means the same format because both
            // panels fill their lists from the same folder.
            comboFormat.SelectedIndex = mainWindow.ucSettings.comboFormat.SelectedIndex;
            checkBoxAudioSignal.IsChecked = mainWindow.ucSettings.checkBoxAudioSignal.IsChecked;
            checkBoxKeepDate.IsChecked = mainWindow.ucSettings.checkBoxKeepDate.IsChecked;

            radioAddNumber.IsChecked = mainWindow.ucSettings.radioAddNumber.IsChecked;
            radioAddCustom.IsChecked = mainWindow.ucSettings.radioAddCustom.IsChecked;
            radioKeepName.IsChecked = mainWindow.ucSettings.radioKeepName.IsChecked;
            txtCustomString.Text = mainWindow.ucSettings.txtCustomString.Text;

            TextboxConvertPath.Text = mainWindow.ucSettings.TextboxConvertPath.Text;

            // Quality comes from the converter panel and auto-colour from the main window's menu
            // checkbox, not from the settings panel.
            qualitySlider.Value = mainWindow.ucConvertVideo.qualitySlider.Value;
            checkAutoColor.IsChecked = mainWindow.checkBox_MenuAutoColor.IsChecked;

            //get last recursive setting
            try
            {
                string appKey = mainWindow.g_sAppRegKey + "\\Settings";
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(appKey))
                {
                    // A missing key makes regKey null and a missing value makes the int cast fail;
                    // both land in the catch, which unchecks the box.
                    int value = (int)regKey.GetValue("UseSubfolder");
                    checkBox_RecurseSubdirectories.IsChecked = mainWindow.IntToBool(value);
                }
            }
            catch
            {
                checkBox_RecurseSubdirectories.IsChecked = false;
            }
        }
        public void syncToSettings()
        {
            //save last recursive setting
            try
            {
                string appKey = mainWindow.g_sAppRegKey + "\\Settings";
                // CreateSubKey opens the key or creates it, so saving also works on a first run.
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(appKey))
                {
                    // Casting IsChecked to bool throws when the box is indeterminate; the catch
                    // swallows that and any registry error, so the flag is then not saved.
                    regKey.SetValue("UseSubfolder", mainWindow.BoolToInt( (bool)checkBox_RecurseSubdirectories.IsChecked), RegistryValueKind.DWord);
                }
            }
            catch
            {

            }
        }

        #endregion

        #region event handlers

        private void checkBox_UseSourceFolder_Checked(object sender, RoutedEventArgs e)
        {
           
        }

        private void checkBox_UseSourceFolder_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
