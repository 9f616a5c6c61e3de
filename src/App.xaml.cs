using System.Globalization;
using System.Threading;
using System.Windows;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// /de, /en, /fr and /es are passed by the flags of MainWindow when they restart the
        /// program; any other argument is a result file (HLRefCheckResult.bin) to show.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string file = "";
            foreach (string arg in e.Args)
            {
                switch (arg)
                {
                    case "/de":
                        SetCulture("de-DE");
                        break;
                    case "/en":
                        SetCulture("en-EN");
                        break;
                    case "/fr":
                        SetCulture("fr-FR");
                        break;
                    case "/es":
                        SetCulture("es-ES");
                        break;
                    default:
                        file = arg;
                        break;
                }
            }
            MainWindow window = new MainWindow(file);
            window.Show();
        }

        private void SetCulture(string name)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
        }
    }
}
