using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace VideoBooster
{
    /// <summary>
    /// Interaction logic for wndAbout.xaml
    /// </summary>
    public partial class wndAbout : Window
    {
        // Class-level reference to the main window to access its settings later.
        private Window1 mainWindow;

        public wndAbout()
        {
            InitializeComponent();
            // The main window is kept so that its install version can replace the assembly version
            // below.
            mainWindow = System.Windows.Application.Current.MainWindow as Window1;

            // Get Assembly Infos
            System.Reflection.AssemblyTrademarkAttribute trademarkAttribute = (System.Reflection.AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTrademarkAttribute));
            // This text is both the visible link and the exact string that GoToWebPage launches on
            // click.
            this.txtLink.Text = trademarkAttribute.Trademark;

            System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute));
            this.txtProduct.Text = titleAttribute.Title;

            // The assembly version is only a default here, overwritten on the next lines when the
            // main window carries an install version.
            txtVersionNr.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (mainWindow.sAPPINSTALL_VERSION != null)
            {
                txtVersionNr.Text = mainWindow.sAPPINSTALL_VERSION;
            }

            System.Reflection.AssemblyCopyrightAttribute copyrightAttribute = (System.Reflection.AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCopyrightAttribute));
            this.txtCopyright.Text = copyrightAttribute.Copyright;
        }

        public void SetProductVersion(string sProductVersion)
        {
            // An empty string restores the assembly version, so callers can clear an earlier
            // override.
            if (sProductVersion.Length > 0)
            {
                txtVersionNr.Text = sProductVersion;
            }
            else
            {
                txtVersionNr.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        #region fancy window coding to get this window moved by the mouse but without the default Title-Bar
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer down, and the exception is
            // swallowed so the window simply stays put.
            try { DragMove(); }
            catch { }
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult closes it; Close reports
            // false and OK reports true.
            this.DialogResult = false;
        }

        private void btnAboutOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void txtLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GoToWebPage(txtLink.Text);
        }

        private void GoToWebPage(string WebUrl)
        {
            Process NewProcess = new Process();
            // The link text goes in unchanged as the file name, and any failure to start it is
            // ignored before the process object is disposed.
            NewProcess.StartInfo.FileName = WebUrl;
            try
            {
                NewProcess.Start();
            }
            catch { }
            NewProcess.Dispose();
        }
    }
}
