/*
 * Shows a message in a window that can be dragged with the left mouse button and closes through
 * either button, setting DialogResult to false or true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Ralbevel.ApplicationUtils;

namespace VideoBooster
{
    /// <summary>
    /// Interaction logic for wndMessage.xaml
    /// </summary>
    public partial class wndMessage : Window
    {
        public wndMessage(string message)
        {
            InitializeComponent();

            txtMessage.Text = message;
        }  

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult can only be set on a window opened with ShowDialog; otherwise it
                // throws and the catch closes the window directly.
                this.DialogResult = false;
            }
            catch
            {
                this.Close();
            }
        }    

        private void btnAboutOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// Hidden keeps the OK button's layout space, and only the close button remains.
        /// </summary>
        public void HideButtons()
        {
            btnAboutOK.Visibility = Visibility.Hidden;
        }       
    }
}
