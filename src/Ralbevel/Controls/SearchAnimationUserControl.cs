namespace Ralbevel.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SearchAnimationUserControl.xaml
    /// </summary>
    public partial class SearchAnimationUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SearchAnimationUserControl class.
        /// </summary>
        public SearchAnimationUserControl()
        {
            // Loads the XAML, creating GridSearching and SearchImage before the control is shown.
            this.InitializeComponent();
        }
    }
}
