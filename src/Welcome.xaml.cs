using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : Page
    {
        public Welcome()
        {
            InitializeComponent();
        }

        private void Button_OnDesk_Click(object sender, RoutedEventArgs e)
        {
            Start(ReferenceCheck.ReferenceType.onDesk);
        }

        private void Button_OnSPFH_Click(object sender, RoutedEventArgs e)
        {
            Start(ReferenceCheck.ReferenceType.onSPFH);
        }

        /// <summary>
        /// Keeps where the sensor stands, hides the language selection (Restart shows it again)
        /// and goes on to the zip page.
        /// </summary>
        private void Start(ReferenceCheck.ReferenceType reftype)
        {
            (this.Tag as MainWindow).RefCheck.RefType = reftype;
            (this.Tag as MainWindow).hide_Languageselection();
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadZipFile;
        }

        private void Image_Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.WelcomeHelp;
        }
    }
}
