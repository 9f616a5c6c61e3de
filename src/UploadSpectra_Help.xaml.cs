/*
 * WPF help page whose back button switches the host window back to the spectra upload view through
 * its sitenavigation property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for UploadSpectra_Help.xaml
    /// </summary>
    public partial class UploadSpectra_Help : Page
    {
        public UploadSpectra_Help()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tag must hold the MainWindow, or the as-cast yields null and this handler throws.
        /// </summary>
        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadSpectra;
        }

    }
}
