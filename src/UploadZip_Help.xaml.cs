/*
 * Help page for the zip upload step that can zoom its screenshot and return to the upload page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for UploadZip_Help.xaml
    /// </summary>
    public partial class UploadZip_Help : Page
    {
        private PictureZoom pic;

        public UploadZip_Help()
        {
            
            InitializeComponent();
            pic = new PictureZoom(Image_Servicesettingspage, 40);

        }

        /// <summary>
        /// Tag is set to the main window by its Frame_Nav_LoadCompleted, so both handlers rely on
        /// the page having loaded through that window.
        /// </summary>
        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadZipFile;
        }

        private void Image_Servicesettingspage_MouseEnter(object sender, MouseEventArgs e)
        {
            pic.MouseIn((this.Tag as MainWindow));
        }
    }
}
