using System.Windows;
using System.Windows.Controls;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for Resultview.xaml
    /// </summary>
    public partial class Resultview : Page
    {
        public Resultview()
        {
            // Label_Location stays null until this call loads the XAML.
            InitializeComponent();
        }
    }
}
