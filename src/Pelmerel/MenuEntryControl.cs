/*
 * Shows one menu entry's text and keeps its menu ID. On a mouse click it passes the main window's
 * native handle and that ID to ainet_ProcessMenuItem, then closes the main window if the result
 * asks to close or restart.
 */
namespace Pelmerel
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using Brivelin.CyUtil.Win32;

    /// <summary>
    /// Interaction logic for MenuEntryControl.xaml
    /// </summary>
    public partial class MenuEntryControl : UserControl
    {
        #region Variables

        /// <summary>
        /// Sent with each click; stays zero until SetMenuID is called.
        /// </summary>
        private int menuID;

        #endregion Variables

        public MenuEntryControl()
        {
            this.InitializeComponent();
        }

        #region Public Properties

        public int ContextID { get; set; }

        #endregion Public Properties

        #region Public Methods

        public void SetText(string sText)
        {
            this.label_MenuItem.Content = sText;
        }

        public void SetMenuID(int nID)
        {
            this.menuID = nID;
        }

        public int GetMenuID()
        {
            return this.menuID;
        }

        #endregion Public Methods

        #region Private Methods

        private void MenuItem_Clicked(object sender, MouseButtonEventArgs e)
        {
            // The main window's handle is read at click time, and the int result is cast to
            // AinetResult.
            AshInet2Api.AinetResult result = (AshInet2Api.AinetResult)AshInet2Api.ainet_ProcessMenuItem(
                new WindowInteropHelper(Application.Current.MainWindow).Handle,
                this.menuID);

            // CloseApp and RestartApplication both close the main window; any other result leaves
            // it open.
            if (result == AshInet2Api.AinetResult.CloseApp)
            {
                Application.Current.MainWindow.Close();
            }

            if (result == AshInet2Api.AinetResult.RestartApplication)
            {
                Application.Current.MainWindow.Close();
            }
        }

        #endregion Private Methods
    }
}
