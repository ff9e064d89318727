/*
 * Keeps application options in the registry under the main window's key plus "\\Settings": start
 * maximized, auto update, output format, audio signal, keep date, naming mode, custom string and
 * target folder. InitControl fills the format list from profile XML files and then reads the
 * values in three groups; if a group fails to read, its defaults are written to the registry
 * instead. Save writes every control back and closes the panel, while cancel closes it without
 * writing. The batch panel copies these controls' values, including the format index, when it
 * syncs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Ralbevel.ApplicationUtils;
using Ralbevel.Exceptions;
using System.Xml;
using Ralbevel.Localization;
using Microsoft.Win32;

namespace VideoBooster
{
    public partial class ctrlSettings : UserControl
    {
        /// <summary>
        /// Obtained by an "as" cast, so it is null if the main window is not a Window1.
        /// </summary>
        private Window1 mainWindow;

        #region setup 
        public ctrlSettings()
        {
            this.InitializeComponent();

            mainWindow = (Application.Current.MainWindow as Window1);

            this.DataContext = new LanguageViewModel();
        }
        public void InitControl()
        {
            //pick out the xml files in the video profiles folder
            LoadIn2OutProfiles();

            //retrieve settings
            string appKey = mainWindow.g_sAppRegKey + "\\Settings";
            // CreateSubKey opens or creates the key, so on a first run the key exists but holds no
            // values, and each GetValue below returns null.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(appKey);

            // A missing value makes the int cast throw. The catch then writes AutoMaximize 0 and
            // AutoUpdate 1 but leaves the checkboxes as the markup set them; if AutoMaximize was
            // read and AutoUpdate failed, the box shows the stored value while the registry is
            // reset to 0.
            try
            {
                int autoMaximize = (int)regKey.GetValue("AutoMaximize");
                checkBoxStartMaximized.IsChecked = mainWindow.IntToBool(autoMaximize);

                int autoUpdate = (int)regKey.GetValue("AutoUpdate");
                checkBoxAutoUpdate.IsChecked = mainWindow.IntToBool(autoUpdate);
            }
            catch
            {
                regKey.SetValue("AutoMaximize", 0, RegistryValueKind.DWord);
                regKey.SetValue("AutoUpdate", 1, RegistryValueKind.DWord);
            }

            // One missing value in this group resets all seven to defaults in the registry, while
            // controls set before the failure keep the values already applied.
            try
            {
                comboFormat.SelectedIndex = (int)regKey.GetValue("Format");

                int audioSignal = (int)regKey.GetValue("AudioSignal");
                checkBoxAudioSignal.IsChecked = mainWindow.IntToBool(audioSignal);

                int keepDate = (int)regKey.GetValue("KeepDate");
                checkBoxKeepDate.IsChecked = mainWindow.IntToBool(keepDate);

                int addNumber = (int)regKey.GetValue("AddNumber");
                radioAddNumber.IsChecked = mainWindow.IntToBool(addNumber);

                int addCustom = (int)regKey.GetValue("AddCustom");
                radioAddCustom.IsChecked = mainWindow.IntToBool(addCustom);

                int keepName = (int)regKey.GetValue("KeepName");
                radioKeepName.IsChecked = mainWindow.IntToBool(keepName);

                txtCustomString.Text = (string)regKey.GetValue("CustomString");

            }
            catch
            {
                // The format written is the current selection, which is the flagged default
                // profile, or the first one, chosen by LoadIn2OutProfiles just before.
                regKey.SetValue("Format", comboFormat.SelectedIndex, RegistryValueKind.DWord);
                regKey.SetValue("AudioSignal", 0, RegistryValueKind.DWord);
                regKey.SetValue("KeepDate", 0, RegistryValueKind.DWord);

                // The naming defaults select "add number"; custom string and keep name are off.
                regKey.SetValue("AddNumber", 1, RegistryValueKind.DWord);
                regKey.SetValue("AddCustom", 0, RegistryValueKind.DWord);
                regKey.SetValue("KeepName", 0, RegistryValueKind.DWord);

                // Without a kind argument, a string value is stored as a registry string.
                regKey.SetValue("CustomString", txtCustomString.Text);
            }

            try
            {
                // A missing value gives null, which the empty check below also catches.
                TextboxConvertPath.Text = (string)regKey.GetValue("TargetPath");
            }
            catch
            {

            }
            // The key is closed before the path check, so the fallback folder is not stored until
            // the user saves.
            regKey.Close();
            // An empty or no longer existing target folder falls back to the user's Documents
            // folder.
            if ((String.IsNullOrEmpty(TextboxConvertPath.Text)) || (!Directory.Exists(TextboxConvertPath.Text)))
            {
                TextboxConvertPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Nothing to release, because InitControl and saveSettings close their own registry keys.
        /// </summary>
        public void CloseControl()
        {
        }
        #endregion

        #region settings



        #endregion

        #region profiles

        // loads the profile definition files
        private void LoadIn2OutProfiles()
        {
            
            // This is the same loading code as the batch panel's; because that panel copies this
            // list's SelectedIndex, both must list the same files in the same order.
            comboFormat.Items.Clear();

            // find profiles
            string profileFolder = AppHelper.Instance.GetCommonProgramDataFolder("Profiles\\Video", false);

            int index = 0;
            int defaultIndex = 0;

            DirectoryInfo info = new DirectoryInfo(profileFolder);
            if (!info.Exists)
            {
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
                doc.Load(file.FullName);

                //navigate to top level node
                XmlElement root = doc.DocumentElement;

                //find child node
                XmlNode name = root.SelectSingleNode("@sName");
                string nameValue = name.Value;

                XmlNode child = root.SelectSingleNode("@m_dwDefaultProfile");
                string value = child.Value;

                // Last flagged profile wins, and none flagged means index 0.
                if (value == "1")
                {
                    defaultIndex = index;
                }
                index++;

                ComboBoxItem item = new ComboBoxItem();
                item.Content = nameValue;
                item.Tag = file.FullName;

                comboFormat.Items.Add(item);
            }

            // The format value read from the registry in InitControl replaces this default when
            // one is stored.
            comboFormat.SelectedIndex = defaultIndex;
        }

        #endregion

        #region cmd

        //cmd for cancel
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //cancel
            mainWindow.fadeInSettings(false);
        }

        //cmd for save
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving runs first and has no catch, so a registry error leaves the panel open
            // instead of closing it.
            saveSettings();

            //cancel
            mainWindow.fadeInSettings(false);
        }       

        //cmd for browse target folder
        private void btnTargetPath_Click(object sender, RoutedEventArgs e)
        {
            //new dialog
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            //if there is a previous selection then show it as default
            if (TextboxConvertPath.Text != null)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(TextboxConvertPath.Text);
                if (dirInfo.Exists)
                {
                    // Only a folder that exists is preselected in the dialog.
                    dialog.SelectedPath = TextboxConvertPath.Text;
                }
            }

            //show the dialog and check if user clicked ok
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            //use result to set text
            string pathName = dialog.SelectedPath;

            //make sure the path ends with a backslash
            string lastLetter = pathName.Remove(0, pathName.Length - 1);
            // Same trailing-backslash rule: only the last character is checked.
            if (lastLetter != "\\")
                pathName += "\\";      

            //show selection in the path display
            mainWindow.ucSettings.TextboxConvertPath.Text = pathName;
            // Set through mainWindow.ucSettings, which is this control only when the main window
            // holds this instance.
            mainWindow.ucSettings.TextboxConvertPath.ToolTip = pathName;
        }

        #endregion

        #region save and load settings
        //save current settings to registry
        private void saveSettings()
        {
            string appKey = mainWindow.g_sAppRegKey + "\\Settings";
            // Not wrapped in try, so registry failures propagate to btnSave_Click.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(appKey);

            // IsChecked.Value throws InvalidOperationException if a checkbox is indeterminate.
            regKey.SetValue("AutoMaximize", mainWindow.BoolToInt(checkBoxStartMaximized.IsChecked.Value), RegistryValueKind.DWord);
            regKey.SetValue("AutoUpdate", mainWindow.BoolToInt(checkBoxAutoUpdate.IsChecked.Value), RegistryValueKind.DWord);

            regKey.SetValue("Format", comboFormat.SelectedIndex, RegistryValueKind.DWord);
            regKey.SetValue("AudioSignal", mainWindow.BoolToInt(checkBoxAudioSignal.IsChecked.Value), RegistryValueKind.DWord);
            regKey.SetValue("KeepDate", mainWindow.BoolToInt(checkBoxKeepDate.IsChecked.Value), RegistryValueKind.DWord);

            // The three naming radios are stored as separate flags; "== true" treats null as
            // unchecked, so all three can be saved as 0.
            if (radioAddNumber.IsChecked == true)
            {
                regKey.SetValue("AddNumber", 1, RegistryValueKind.DWord);
            }
            else
                regKey.SetValue("AddNumber", 0, RegistryValueKind.DWord);

            if (radioAddCustom.IsChecked == true)
            {
                regKey.SetValue("AddCustom", 1, RegistryValueKind.DWord);
            }
            else
                regKey.SetValue("AddCustom", 0, RegistryValueKind.DWord);

            if (radioKeepName.IsChecked == true)
            {
                regKey.SetValue("KeepName", 1, RegistryValueKind.DWord);
            }
            else
                regKey.SetValue("KeepName", 0, RegistryValueKind.DWord);

            // Both strings are stored as entered; TargetPath has a trailing backslash only when it
            // was chosen through the dialog.
            regKey.SetValue("CustomString", txtCustomString.Text);

            regKey.SetValue("TargetPath", TextboxConvertPath.Text);
            regKey.Close();
        }
        #endregion

        #region event handlers

        #endregion
    }
}
