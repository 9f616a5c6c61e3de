/*
 * Hosts every page of the wizard in one navigation frame and moves between them through the
 * sitenavigation property, whose setter stores the chosen page and then navigates. When started
 * with a result file path, the constructor deserializes a ReferenceCheck from it, rewrites its
 * spectra into a Result folder beside the program and opens the result view. With an empty path it
 * sets a localized title and opens the welcome page. After each load the hosted page gets this
 * window as its Tag, which is how pages call back to change the page. Language flags relaunch the
 * program with a language argument, and Restart rebuilds the working pages for a new check.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Globalization;
using System.Diagnostics;
using System.Threading;

namespace ZendeRia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each page has its own value, and each ...Help value pairs with the page it explains; the
        /// constructor selects Resultview only when a result file was opened.
        /// </summary>
        public enum ShowFrame
        {
            Welcome,WelcomeHelp,
            UploadZipFile, UploadZipFileHelp,
            UploadSpectra, UploadSpectraHelp,
            DisplayResult, DisplayResultHelp,Resultview
        }

        /// <summary>
        /// Backing field of sitenavigation; Frame_Nav_LoadCompleted reads it to know which page
        /// type has just loaded.
        /// </summary>
        private ShowFrame _sitenavigation;

        /// <summary>
        /// Check read from an opened result file; it stays null when the window starts with an
        /// empty path.
        /// </summary>
        public ReferenceCheck result;

        // The spectra of an opened result file go to this folder of the program's own.
        private static readonly string ResultFolder = Path.Combine(AppContext.BaseDirectory, "Result");

        /// <summary>
        /// Working check for a new run; navigating to DisplayResult evaluates it, and Restart_App
        /// replaces it with a fresh instance.
        /// </summary>
        public ReferenceCheck RefCheck = new ReferenceCheck();
        /// <summary>
        /// Pages are created once and reused on every navigation, so their state survives moving
        /// back and forth; Restart_App recreates only the upload and display pages.
        /// </summary>
        public Welcome WelcomeFrame = new Welcome();
        public UploadZip UploadZipFileFrame = new UploadZip();
        public UploadSpectra UploadSpectraFrame = new UploadSpectra();
        public DisplayResult DisplayResultFrame = new DisplayResult();
        public Resultview ResultViewFrame = new Resultview();
        public Welcome_Help WelcomeHelpFrame = new Welcome_Help();
        public UploadZip_Help UploadZipFileHelpFrame = new UploadZip_Help();
        public UploadSpectra_Help UploadSpectraHelpFrame = new UploadSpectra_Help();
        public DisplayResult_Help DisplayResultHelpFrame = new DisplayResult_Help();

        /// <summary>
        /// An empty string means a normal start, and any other value is treated as the path of a
        /// saved result file.
        /// </summary>
        public MainWindow(string file)
        {
            InitializeComponent();
            if (file != "")
            {
                // The file is opened read-only and closed before any spectra are written;
                // ReferenceCheck.ResultFileBinder is given type resolution while the formatter
                // reads the stream.
                using (Stream stream = File.Open(file, FileMode.Open, FileAccess.Read))
                {
                    var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bin.Binder = new ReferenceCheck.ResultFileBinder();

                    result = (ReferenceCheck)bin.Deserialize(stream);
                }
                // Deleting the folder first ensures only the spectra of this file remain, since
                // Writefiles skips spectra without data and would otherwise leave older files
                // beside the new ones.
                if (Directory.Exists(ResultFolder))
                {
                    Directory.Delete(ResultFolder, true);
                }
                Directory.CreateDirectory(ResultFolder);
                // Writefiles needs result to be set and the folder to exist, so it must follow
                // both steps above.
                Writefiles();
                // Any RefType other than onDesk is labeled as SPFH.
                if (result.RefType == ReferenceCheck.ReferenceType.onDesk)
                {
                    ResultViewFrame.Label_Location.Content = "On Desk";
                }
                else
                {
                    ResultViewFrame.Label_Location.Content = "On SPFH";
                }
                // Set through the property so the page switch happens immediately; the window
                // title is not changed on this path.
                this.sitenavigation = ShowFrame.Resultview;
            }
            else
            {
                // Only these four exact tags set a title; any other UI culture tag keeps the
                // window's existing title.
                switch (Thread.CurrentThread.CurrentUICulture.IetfLanguageTag)
                {
                    case "en-EN":
                        this.Title = "RalsaRo™ Reference Check";
                        break;
                    case "de-DE":
                        this.Title = "RalsaRo™ Reference Überprüfung";
                        break;
                    case "es-ES":
                        this.Title = "RalsaRo™ Comprobación de referencia";
                        break;
                    case "fr-FR":
                        this.Title = "RalsaRo™ Vérification référence";
                        break;
                }
                this.sitenavigation = ShowFrame.Welcome;
            }
        }

        /// <summary>
        /// Writes each spectrum of result as a fixed-name .spc file in ResultFolder, skipping any
        /// whose XVals is null, so the files present afterwards depend on the opened result; for
        /// example, a result holding only Sapphire data yields no Turnstep files.
        /// </summary>
        private void Writefiles()
        {
            if (result.BlackReferenceSpectra.XVals != null)
            {
                result.BlackReferenceSpectra.Write(Path.Combine(ResultFolder, "BlackReferenceSpetra.spc"));
            }
            if (result.Sapphire_InternalDark.XVals != null)
            {
                result.Sapphire_InternalDark.Write(Path.Combine(ResultFolder, "Sapphire_InternalDark.spc"));
            }
            if (result.Sapphire_InternalWhite.XVals != null)
            {
                result.Sapphire_InternalWhite.Write(Path.Combine(ResultFolder, "Sapphire_InternalWhite.spc"));
            }
            if (result.Sapphire_ReflectanceBlack.XVals != null)
            {
                result.Sapphire_ReflectanceBlack.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceBlack.spc"));
            }
            if (result.Sapphire_ReflectanceBlackManure.XVals != null)
            {
                result.Sapphire_ReflectanceBlackManure.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceBlackManure.spc"));
            }
            if (result.Sapphire_ReflectanceDark.XVals != null)
            {
                result.Sapphire_ReflectanceDark.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceDark.spc"));
            }
            if (result.Sapphire_ReflectanceDarkManure.XVals != null)
            {
                result.Sapphire_ReflectanceDarkManure.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceDarkManure.spc"));
            }
            if (result.Sapphire_ReflectanceGrey.XVals != null)
            {
                result.Sapphire_ReflectanceGrey.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceGrey.spc"));
            }
            if (result.Sapphire_ReflectanceWhite.XVals != null)
            {
                result.Sapphire_ReflectanceWhite.Write(Path.Combine(ResultFolder, "Sapphire_ReflectanceWhite.spc"));
            }
            if (result.Sapphire_WLStandard.XVals != null)
            {
                result.Sapphire_WLStandard.Write(Path.Combine(ResultFolder, "Sapphire_WLStandard.spc"));
            }
            if (result.Turnstep_InternalDark.XVals != null)
            {
                result.Turnstep_InternalDark.Write(Path.Combine(ResultFolder, "Turnstep_InternalDark.spc"));
            }
            if (result.Turnstep_InternalWhite.XVals != null)
            {
                result.Turnstep_InternalWhite.Write(Path.Combine(ResultFolder, "Turnstep_InternalWhite.spc"));
            }
            if (result.Turnstep_ReflectanceBlack.XVals != null)
            {
                result.Turnstep_ReflectanceBlack.Write(Path.Combine(ResultFolder, "Turnstep_ReflectanceBlack.spc"));
            }
            if (result.Turnstep_ReflectanceDark.XVals != null)
            {
                result.Turnstep_ReflectanceDark.Write(Path.Combine(ResultFolder, "Turnstep_ReflectanceDark.spc"));
            }
            if (result.Turnstep_ReflectanceWhite.XVals != null)
            {
                result.Turnstep_ReflectanceWhite.Write(Path.Combine(ResultFolder, "Turnstep_ReflectanceWhite.spc"));
            }
            if (result.Turnstep_WLStandard.XVals != null)
            {
                result.Turnstep_WLStandard.Write(Path.Combine(ResultFolder, "Turnstep_WLStandard.spc"));
            }
            if (result.WhiteReferenceSpectra.XVals != null)
            {
                result.WhiteReferenceSpectra.Write(Path.Combine(ResultFolder, "WhiteReferenceSpectra.spc"));
            }
        }

        /// <summary>
        /// The setter stores the value before navigating because Frame_Nav_LoadCompleted reads it
        /// to cast the loaded page; assigning the same value again still navigates again, which for
        /// DisplayResult reruns the check.
        /// </summary>
        public ShowFrame sitenavigation
        {
            get
            {
                return this._sitenavigation;
            }
            set
            {
                this._sitenavigation = value;
                navigateTo(value);
            }
        }

        /// <summary>
        /// Shows the stored page instance for frame in Frame_Nav; any value outside the enum does
        /// nothing.
        /// </summary>
        public void navigateTo(ShowFrame frame) // Frame to navigate
        {
            
            switch (frame) // test desired case
            {
                case ShowFrame.Welcome:
                    this.Frame_Nav.Navigate(WelcomeFrame);
                   break;

                case ShowFrame.WelcomeHelp:
                    this.Frame_Nav.Navigate(this.WelcomeHelpFrame);
                    break;
                case ShowFrame.UploadZipFile:
                    this.Frame_Nav.Navigate(this.UploadZipFileFrame);
                    break;
                case ShowFrame.UploadZipFileHelp:
                    this.Frame_Nav.Navigate(this.UploadZipFileHelpFrame);
                    break;
                case ShowFrame.UploadSpectra:
                    this.Frame_Nav.Navigate(this.UploadSpectraFrame);
                    break;
                case ShowFrame.UploadSpectraHelp:
                    this.Frame_Nav.Navigate(this.UploadSpectraHelpFrame);
                    break;
                // The check runs on every navigation to this page, and its outcome is handed to
                // the page before the page is shown.
                case ShowFrame.DisplayResult:
                    this.DisplayResultFrame.process_result(RefCheck.DoReferenceCheck());
                    this.Frame_Nav.Navigate(this.DisplayResultFrame);
                    break;
                case ShowFrame.DisplayResultHelp:
                    this.Frame_Nav.Navigate(this.DisplayResultHelpFrame);
                    break;
                case ShowFrame.Resultview:
                    this.Frame_Nav.Navigate(this.ResultViewFrame);
                    break;
                default:
                    break;
            }
        }
         

        /// <summary>
        /// Hides the language flags; Restart_Click shows them again.
        /// </summary>
        public void hide_Languageselection()
        {
            this.StackPanel_LanguageSelection.Visibility = Visibility.Hidden;
        }

     
        private void Button_CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Relaunches the running executable through Environment.ProcessPath with the argument /de
        /// and then shuts this instance down, so any unfinished check in this window is discarded.
        /// </summary>
        private void Image_GermanFlag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");

            Process process = new Process();
            process.StartInfo.FileName = Environment.ProcessPath;
            process.StartInfo.Arguments = "/de";
            process.Start();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Same relaunch as the German flag, with argument /en; this handler sets the neutral
        /// culture en, whereas the German one sets the specific de-DE.
        /// </summary>
        private void Image_EnglishFlag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");

            Process process = new Process();
            process.StartInfo.FileName = Environment.ProcessPath;
            process.StartInfo.Arguments = "/en";
            process.Start();
            Application.Current.Shutdown();           
        }

        /// <summary>
        /// Same relaunch pattern with the neutral culture fr and argument /fr.
        /// </summary>
        private void Image_FrenchFlag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");

            Process process = new Process();
            process.StartInfo.FileName = Environment.ProcessPath;
            process.StartInfo.Arguments = "/fr";
            process.Start();
            Application.Current.Shutdown(); 
        }

        /// <summary>
        /// Same relaunch pattern with the neutral culture es and argument /es.
        /// </summary>
        private void Image_SpanishFlag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("es");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");

            Process process = new Process();
            process.StartInfo.FileName = Environment.ProcessPath;
            process.StartInfo.Arguments = "/es";
            process.Start();
            Application.Current.Shutdown(); 
        }

        /// <summary>
        /// Runs after each page load and hands the page a reference to this window through its Tag,
        /// choosing the cast from sitenavigation rather than from the content; Resultview has no
        /// case, so that page gets no Tag here.
        /// </summary>
        private void Frame_Nav_LoadCompleted(object sender, NavigationEventArgs e)
        {
            switch (this.sitenavigation)
            {
                case ShowFrame.Welcome:
                    (e.Content as Welcome).Tag = this; // make the mainwindow accessible for Welcome Frame as "parent"
                    break;
                case ShowFrame.WelcomeHelp:
                    (e.Content as Welcome_Help).Tag = this; // make the mainwindow accessible for Welcome Help Frame as "parent"
                    break;
                case ShowFrame.UploadZipFile:
                    (e.Content as UploadZip).Tag = this;
                    break;
                case ShowFrame.UploadZipFileHelp:
                    (e.Content as UploadZip_Help).Tag = this;
                    break;
                case ShowFrame.UploadSpectra:
                    (e.Content as UploadSpectra).Tag = this;
                    break;
                case ShowFrame.UploadSpectraHelp:
                    (e.Content as UploadSpectra_Help).Tag = this;
                    break;
                // Reaching the result page is the point where the Exit and Restart buttons become
                // visible.
                case ShowFrame.DisplayResult:
                    (e.Content as DisplayResult).Tag = this;
                    this.Exit.Visibility = System.Windows.Visibility.Visible;
                    this.Restart.Visibility = System.Windows.Visibility.Visible;
                    break;
                case ShowFrame.DisplayResultHelp:
                    (e.Content as DisplayResult_Help).Tag = this;
                    break;
            }
        }


        /// <summary>
        /// Lets the window be dragged by this panel; DragMove requires the left button to be down,
        /// which this MouseLeftButtonDown event ensures.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Absolutely placed popups do not follow the window on their own, so each move re-anchors
        /// them at fixed offsets from the window's top-left corner; for example, with Left 100 and
        /// Top 50 the zip upload popup sits at 601, 341.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            this.UploadZipFileFrame.popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            this.UploadZipFileFrame.popup.HorizontalOffset = this.Left + 501;
            this.UploadZipFileFrame.popup.VerticalOffset = this.Top + 291;
            this.UploadSpectraFrame.popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            this.UploadSpectraFrame.popup.HorizontalOffset = this.Left + 380;
            this.UploadSpectraFrame.popup.VerticalOffset = this.Top + 138;
            this.DisplayResultFrame.popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            this.DisplayResultFrame.popup.HorizontalOffset = this.Left + 489;
            this.DisplayResultFrame.popup.VerticalOffset = this.Top + 309;
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

      

        /// <summary>
        /// Resets the pages first, then hides the result-only buttons and shows the language flags
        /// again, undoing what the result page and hide_Languageselection changed.
        /// </summary>
        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            Restart_App();
            this.Exit.Visibility = System.Windows.Visibility.Hidden;
            this.Restart.Visibility = System.Windows.Visibility.Hidden;
            StackPanel_LanguageSelection.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// A fresh check and fresh upload and display pages drop all data of the previous run,
        /// while WelcomeFrame and the help pages are kept; navigation is set last so the new
        /// instances are the ones shown.
        /// </summary>
        private void Restart_App()
        {
            this.RefCheck = new ReferenceCheck();
            this.UploadZipFileFrame = new UploadZip();
            this.UploadSpectraFrame = new UploadSpectra();
            this.DisplayResultFrame = new DisplayResult();
            this.sitenavigation = ShowFrame.Welcome;
        }
    }
}
