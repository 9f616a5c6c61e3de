using System.Windows;
using System.Windows.Controls;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for Welcome_Help.xaml
    /// </summary>
    public partial class Welcome_Help : Page
    {
        public Welcome_Help()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Back goes to the welcome screen.
        /// </summary>
        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.Welcome;
        }

    }
}
