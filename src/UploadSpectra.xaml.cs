/*
 * Lets the user supply a white and a black reference spectrum as .spc files, either by dropping
 * them on the canvas or through a file dialog. Each file is classified by its values and stored on
 * the main window's reference check. Both paths go through Readfile, which sets one of two flags
 * for each kind of reference. Once both flags are set, the page hides the picker, shows a success
 * panel and starts a one-second countdown that moves the main window to the result frame. A
 * rejected file triggers the ErrorColor object, whose events recolor the drop canvas and open the
 * error popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using System.IO;

namespace ZendeRia
{
    /// <summary>
    /// Interaktionslogik für UploadSpectra.xaml
    /// </summary>
    public partial class UploadSpectra : Page
    {
        /// <summary>
        /// Ticks once per second after it is started; TimerforCountdown_Tick walks through the
        /// sequence.
        /// </summary>
        DispatcherTimer TimerforCountdown = new DispatcherTimer();
        /// <summary>
        /// Ticks left before navigation; it goes back to 2 when the countdown ends, so a later
        /// start begins from the same value.
        /// </summary>
        int Countdown = 2;
        /// <summary>
        /// Each flag becomes true once a file of that kind is accepted, and this page never resets
        /// it, so a later rejected file does not undo an earlier success.
        /// </summary>
        private bool upload_white_ok = false;
        private bool upload_black_ok = false;
        /// <summary>
        /// Built with a 500 ms time span and two colors; this page only reacts to the two events it
        /// raises.
        /// </summary>
        private ErrorColor ErrorCol = new ErrorColor(TimeSpan.FromMilliseconds(500),
                    (Color)ColorConverter.ConvertFromString("#FFCC7E96"),
                    (Color)ColorConverter.ConvertFromString("#FFF4F4F4"));

        public UploadSpectra()
        {
            InitializeComponent();
            // The interval is set and the tick handler and both ErrorColor handlers are wired once
            // here, so each page instance reacts once per event.
            TimerforCountdown.Interval = new TimeSpan(0, 0, 1);
            TimerforCountdown.Tick += new EventHandler(TimerforCountdown_Tick);
            ErrorCol.ChangeBackgroundColor += new ErrorColor.ChangeBackgroundColorHandler(ErrorCol_ChangeBackgroundColor);
            ErrorCol.BackgroundColorChanged += new ErrorColor.BackgroundColorChangedHandler(ErrorCol_BackgroundColorChanged);

        }

        /// <summary>
        /// Opens the error popup after ErrorColor reports a background change.
        /// </summary>
        void ErrorCol_BackgroundColorChanged()
        {
            popup.IsOpen = true;
        }

        /// <summary>
        /// Applies the color carried by the event to the drop canvas.
        /// </summary>
        void ErrorCol_ChangeBackgroundColor(ChangeBackgroundColorEventArgs e)
        {
            this.Canvas_DropSPC.Background = new SolidColorBrush(e.color);
        }

        /// <summary>
        /// With Countdown at 2, the first tick sets it to 1 and the second to 0, each shown in the
        /// label. The third tick resets it, sends the main window to the result frame, allows
        /// dropping again and stops the timer, so navigation follows about three seconds after
        /// Start.
        /// </summary>
        private void TimerforCountdown_Tick(object sender, EventArgs e)
        {
            if (Countdown == 0)
            {
                Countdown = 2;
                (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.DisplayResult;
                (this.Tag as MainWindow).AllowDrop = true;
                popup.IsOpen = false;
                TimerforCountdown.Stop();
            }
            else
            {
                --Countdown;
                Label_Countdown.Text = Countdown.ToString();
                popup.IsOpen = false;
            }
            
        }

        /// <summary>
        /// Every dropped file is read on its own, so one wrong file raises the error while the
        /// others can still be accepted.
        /// </summary>
        private void Canvas_DropSPC_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                for (int i = 0; i < files.Length; i++)
                {
                    Readfile(files[i]);
                }
            }
        }

        private void Readfile(string filename)
        {
            FileInfo thisFile = new FileInfo(filename);
            // The extension test ignores case, so .spc and .SPC both pass; any other file raises
            // the error without being opened.
            if (thisFile.Extension.ToUpper() == ".SPC")
            {
                SPC s = new SPC();
                try
                {
                    s.Read(filename);
                    // A spectrum whose lowest value is above 85 counts as white, and one whose
                    // highest value is below 15 counts as black. For example, values from 88 to 97
                    // give white, 2 to 9 give black, and 10 to 90 match neither and raise the
                    // error. A later file of the same kind replaces the stored spectrum and file
                    // name.
                    if (s.YVals.Min() > 85)
                    {
                        Label_FileName_White.Text = thisFile.Name;
                        Stackpanel_File_White.Visibility = Visibility.Visible;
                        upload_white_ok = true;
                        popup.IsOpen = false;
                        (this.Tag as MainWindow).RefCheck.WhiteReferenceSpectra = s;
                    }
                    else if (s.YVals.Max() < 15)
                    {
                        Label_FileName_Black.Text = thisFile.Name;
                        Stackpanel_File_Black.Visibility = Visibility.Visible;
                        upload_black_ok = true;
                        popup.IsOpen = false;
                        (this.Tag as MainWindow).RefCheck.BlackReferenceSpectra = s;
                    }
                    else
                    {
                        ErrorCol.ErrorCommanded();
                    }
                }
                catch 
                {
                    // Any exception from reading or evaluating the file is shown as the same
                    // error.
                    ErrorCol.ErrorCommanded();
                }
                finally
                {
                    // Runs after every .spc file, accepted or not, so the success panel and
                    // countdown start as soon as both flags are true. Dropping on the main window
                    // is turned off while the countdown runs.
                    if (upload_white_ok && upload_black_ok)
                    {
                        Button_SelectFile.Visibility = Visibility.Hidden;   
                        StackPanel_UploadOK.Visibility = Visibility.Visible;
                        popup.IsOpen = false;
                        TimerforCountdown.Start();
                        (this.Tag as MainWindow).AllowDrop = false;   
                    }
                }
            }
            else
            {
                ErrorCol.ErrorCommanded();
            }
        }

        /// <summary>
        /// Closes a visible error popup, then shows a dialog that allows several .spc files; each
        /// chosen file goes through Readfile just as a dropped one does.
        /// </summary>
        private void Button_SelectFile_Click(object sender, RoutedEventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.DefaultExt = ".spc"; // Default file extension
            openFileDialog.Filter = "Spectra file (.spc)|*.spc"; // Filter files by extension 
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                {
                    Readfile(openFileDialog.FileNames[i]); 
                }
            }
        }

        /// <summary>
        /// Opens the help frame with sections chosen by state. When the error popup is showing, it
        /// closes the popup and expands only the loading-error section. Otherwise it expands the
        /// download section and the measuring section that matches the reference type: onDesk gives
        /// the DESK section and any other type the SPFH one.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_DownloadSpectra.IsExpanded = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureDESK.IsExpanded = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureSPFH.IsExpanded = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_RowError.IsExpanded = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_ErrorLoadingspectra.IsExpanded = true;
                
            }
            else
            {
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_DownloadSpectra.IsExpanded = true;
                if ((this.Tag as MainWindow).RefCheck.RefType == ReferenceCheck.ReferenceType.onDesk)
                {
                    (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureDESK.IsExpanded = true;
                    (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureSPFH.IsExpanded = false;
                }
                else
                {
                    (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureDESK.IsExpanded = false;
                    (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_MeasureSPFH.IsExpanded = true;  
                }
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_RowError.IsExpanded = false;
                (this.Tag as MainWindow).UploadSpectraHelpFrame.Expander_ErrorLoadingspectra.IsExpanded = false;
            }
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadSpectraHelp;
        }

        private void Button_ClosePopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = false;
        }

    }
}
