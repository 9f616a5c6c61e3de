using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace ZendeRia
{
    /// <summary>
    /// Resultview.xaml の相互作用ロジック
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
