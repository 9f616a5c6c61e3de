/*
 * Loads a zip archive of reference spectra, dropped on the canvas or picked in a file dialog, and
 * stores each recognized .spc entry in the matching field of the main window's reference check.
 * Readfile decides from the entry names which of two naming layouts the archive uses and reads
 * every known entry through readspectra. It succeeds only when the count of entries read matches
 * that layout. On success the page shows the file name, disables dropping on the main window and
 * starts a countdown that moves it to the spectra upload frame. On failure the ErrorColor object
 * recolors the drop canvas and opens the error popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Ionic.Zip;
using Ionic.Crc;
using System.IO;
using System.Windows.Threading;

namespace ZendeRia
{
    /// <summary>
    /// Interaktionslogik für UploadZip.xaml
    /// </summary>
    public partial class UploadZip : Page
    {
        /// <summary>
        /// Starts after a successful load and ticks once per second.
        /// </summary>
        DispatcherTimer TimerforCountdown = new DispatcherTimer();
        /// <summary>
        /// Ticks left before navigation; it goes back to 2 when the countdown finishes.
        /// </summary>
        int Countdown = 2;
        /// <summary>
        /// Uses the same 500 ms span and two colors as the spectra upload page; its events drive
        /// the canvas background and the popup.
        /// </summary>
        private ErrorColor ErrorCol = new ErrorColor(TimeSpan.FromMilliseconds(500),
            (Color)ColorConverter.ConvertFromString("#FFCC7E96"),
            (Color)ColorConverter.ConvertFromString("#FFF4F4F4"));
        
        /// <summary>
        /// The one-second interval, the tick handler and both ErrorColor handlers are wired once
        /// per page instance.
        /// </summary>
        public UploadZip()
        {
            InitializeComponent();
            TimerforCountdown.Interval = new TimeSpan(0, 0, 1);
            TimerforCountdown.Tick += new EventHandler(TimerforCountdown_Tick);
            ErrorCol.ChangeBackgroundColor += new ErrorColor.ChangeBackgroundColorHandler(ErrorCol_ChangeBackgroundColor);
            ErrorCol.BackgroundColorChanged += new ErrorColor.BackgroundColorChangedHandler(ErrorCol_BackgroundColorChanged);

        }

        /// <summary>
        /// Opens the error popup once ErrorColor reports its background change.
        /// </summary>
        void ErrorCol_BackgroundColorChanged()
        {
            popup.IsOpen = true;
        }

        /// <summary>
        /// Applies the color carried by each ErrorColor event to the drop canvas.
        /// </summary>
        void ErrorCol_ChangeBackgroundColor(ChangeBackgroundColorEventArgs e)
        {
            this.Canvas_DropZip.Background = new SolidColorBrush(e.color);
        }

        /// <summary>
        /// From 2, the first tick shows 1 and the second shows 0. The third tick resets the
        /// counter, sends the main window to the spectra upload frame, allows dropping again and
        /// stops the timer, about three seconds after Start. Unlike the spectra page, these ticks
        /// leave the popup alone.
        /// </summary>
        private void TimerforCountdown_Tick(object sender, EventArgs e)
        {
            if (Countdown == 0)
            {
                Countdown = 2;
                (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadSpectra;
                (this.Tag as MainWindow).AllowDrop = true;
                TimerforCountdown.Stop();
            }
            else
            {
                --Countdown;
                Label_Countdown.Text = Countdown.ToString();
            }
        }

        /// <summary>
        /// Tries the dropped files in order and stops at the first archive that loads, so at most
        /// one archive is taken per drop and its name is the one shown.
        /// </summary>
        private void Canvas_DropZip_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                bool readzipfileok = false;
                for (int i = 0; i < files.Length; i++)
                {
                    // Stays false when Readfile throws, so an exception counts as a rejected file
                    // and the loop moves on to the next one.
                    bool result = false;
                    try
                    {
                        result = Readfile(files[i]);
                    }
                    catch
                    {
                        // A damaged archive, or a spectrum in it that cannot be read, is rejected
                        // like any other wrong file.
                    }
                    if (result)
                    {
                        readzipfileok = true;
                        FileInfo f = new FileInfo(files[i]);
                        Label_FileName.Content = f.Name;
                        break;
                    }
                }
                // The error is raised only once per drop, after every dropped file has been
                // rejected.
                if (readzipfileok)
                {
                    TextBlock_DragNDrop.Visibility = Visibility.Hidden;
                    Stackpanel_File.Visibility = Visibility.Visible;
                    Button_SelectFile.Visibility = Visibility.Hidden;
                    popup.IsOpen = false;
                    TimerforCountdown.Start();
                    (this.Tag as MainWindow).AllowDrop = false;
                }
                else
                {
                    TextBlock_DragNDrop.Visibility = Visibility.Visible;
                    Button_SelectFile.Visibility = Visibility.Visible;
                    ErrorCol.ErrorCommanded();
                }
            }
        }

        /// <summary>
        /// Returns true only for a .zip file, compared without case, whose recognized entries reach
        /// the expected count; other extensions return false without opening anything. Opening or
        /// reading the archive can throw, and both callers catch that. Fields of the reference
        /// check are set as each entry is read, before the count is known.
        /// </summary>
        private bool Readfile(string file)
        {
            bool success = false;
            ReferenceCheck refcheck = (this.Tag as MainWindow).RefCheck;
            FileInfo thisFile = new FileInfo(file);
            if (thisFile.Extension.ToLower() == ".zip")
            {
                using ZipFile zip = new ZipFile(file);
                int counter = 0;
                bool sapphire = false;
                // A single entry whose name contains Sapphire, anywhere and with that exact case,
                // switches the whole archive to the prefixed layout.
                if (zip.Entries.Any(X => X.FileName.Contains("Sapphire")))
                    sapphire = true;
                foreach (ZipEntry e in zip)
                {
                    if (sapphire)
                    {
                        // Entry names must match exactly, case included, and unknown entries are
                        // skipped without counting. The prefixed layout has nine Sapphire names
                        // and six Turnstep names, fifteen in all.
                        switch (e.FileName)
                        {
                            case "Sapphire_InternalDark.spc":
                                refcheck.Sapphire_InternalDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_InternalWhite.spc":
                                refcheck.Sapphire_InternalWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceBlack.spc":
                                refcheck.Sapphire_ReflectanceBlack = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceBlackManure.spc":
                                refcheck.Sapphire_ReflectanceBlackManure = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceDark.spc":
                                refcheck.Sapphire_ReflectanceDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceDarkManure.spc":
                                refcheck.Sapphire_ReflectanceDarkManure = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceGrey.spc":
                                refcheck.Sapphire_ReflectanceGrey = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_ReflectanceWhite.spc":
                                refcheck.Sapphire_ReflectanceWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "Sapphire_WLStandard.spc":
                                refcheck.Sapphire_WLStandard = readspectra(e, zip);
                                counter++;
                                break;

                            case "Turnstep_InternalDark.spc":
                                refcheck.Turnstep_InternalDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "Turnstep_InternalWhite.spc":
                                refcheck.Turnstep_InternalWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "Turnstep_ReflectanceBlack.spc":
                                refcheck.Turnstep_ReflectanceBlack = readspectra(e, zip);
                                counter++;
                                break;
                            case "Turnstep_ReflectanceDark.spc":
                                refcheck.Turnstep_ReflectanceDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "Turnstep_ReflectanceWhite.spc":
                                refcheck.Turnstep_ReflectanceWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "Turnstep_WLStandard.spc":
                                refcheck.Turnstep_WLStandard = readspectra(e, zip);
                                counter++;
                                break;

                        }
                    }
                    else
                    {
                        // The lowercase layout has ten names: names ending in _turnstep fill
                        // Turnstep fields and the rest fill Sapphire fields.
                        switch (e.FileName)
                        {
                            case "wlstandard_turnstep.spc":
                                refcheck.Turnstep_WLStandard= readspectra(e, zip);
                                counter++;
                                break;
                            case "wlstandard.spc":
                                refcheck.Sapphire_WLStandard = readspectra(e, zip);
                                counter++;
                                break;
                            case "internalwhite_turnstep.spc":
                                refcheck.Turnstep_InternalWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "internalwhite.spc":
                                refcheck.Sapphire_InternalWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "internaldark_turnstep.spc":
                                refcheck.Turnstep_InternalDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "internaldark.spc":
                                refcheck.Sapphire_InternalDark = readspectra(e, zip);
                                counter++;
                                break;
                            case "externalwhite_turnstep.spc":
                                refcheck.Turnstep_ReflectanceWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "externalwhite.spc":
                                refcheck.Sapphire_ReflectanceWhite = readspectra(e, zip);
                                counter++;
                                break;
                            case "externaldark_turnstep.spc":
                                refcheck.Turnstep_ReflectanceDark = readspectra(e, zip);
                                // This layout has no separate black reflectance entry, so the dark
                                // spectrum is stored as the black one too.
                                refcheck.Turnstep_ReflectanceBlack = refcheck.Turnstep_ReflectanceDark;
                                counter++;
                                break;
                            case "externaldark.spc":
                                refcheck.Sapphire_ReflectanceDark = readspectra(e, zip);
                                refcheck.Sapphire_ReflectanceBlack = refcheck.Sapphire_ReflectanceDark;
                                counter++;
                                break;
                        }
                    }
                }
                // Because && binds before ||, this reads as fifteen entries with the prefixed
                // layout or ten with the lowercase one, and the count must match exactly. For
                // example, a prefixed archive with fourteen known entries fails.
                if (counter == 15 && sapphire != false || counter == 10 && sapphire == false)
                {
                    // Only on success is the reference check written back to the main window.
                    success = true;
                    (this.Tag as MainWindow).RefCheck = refcheck;
                }
            }
            return success;
        }

        /// <summary>
        /// Reads one entry fully into memory and parses it with ReadSpectraFromBytes. The entry is
        /// looked up again by name in the archive before its reader is opened.
        /// </summary>
        private SPC readspectra(ZipEntry e, ZipFile zip)
        {
            SPC tempSPC = new SPC();
            byte[] spcbytes = new byte[] { };
            ZipEntry ent = zip[e.FileName];
            CrcCalculatorStream stream = ent.OpenReader();
            try
            {
                // Read may return fewer bytes than asked for, so the loop keeps reading into the
                // rest of the array. For a 2000-byte entry, reads of 1024 and then 976 fill it;
                // the next call asks for zero bytes and returns 0, which ends the loop.
                Int64 length = stream.Length;
                spcbytes = new byte[length];
                int size;
                int buffsize = 0;
                while ((size = stream.Read(spcbytes, buffsize, (int)(length - buffsize))) > 0)
                {
                    buffsize += size;
                }
            }
            catch (Exception ex)
            {
                // Logs the entry name and message to the console, then rethrows so that Readfile
                // fails for the whole archive.
                Console.WriteLine("Error while loading file " + e.FileName);
                Console.WriteLine("Errormessage: " + ex.Message);
                // A spectrum that could not be read whole rejects the archive.
                throw;
            }
            finally
            {
                // Closes the entry reader whether or not the read succeeded.
                stream.Close();
            }
            // Parsing happens only after the reader is closed; a parse error also propagates to
            // Readfile's callers.
            tempSPC.ReadSpectraFromBytes(spcbytes);
            return tempSPC;
        }

        /// <summary>
        /// Closes a visible error popup, then lets the user pick a single .zip file and handles the
        /// result like a drop that succeeded or failed. Cancelling the dialog changes nothing.
        /// </summary>
        private void Button_SelectFile_Click(object sender, RoutedEventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".zip"; // Default file extension
            openFileDialog.Filter = "Zip file (.zip)|*.zip"; // Filter files by extension 
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                bool readzipfileok = false;
                try
                {
                    readzipfileok = Readfile(openFileDialog.FileName);
                }
                catch
                {
                    // A damaged archive is rejected like the drop rejects it.
                }
                if (readzipfileok)
                {
                    TextBlock_DragNDrop.Visibility = Visibility.Hidden;
                    Stackpanel_File.Visibility = Visibility.Visible;
                    Button_SelectFile.Visibility = Visibility.Hidden;
                    popup.IsOpen = false;
                    FileInfo f = new FileInfo(openFileDialog.FileName);
                    Label_FileName.Content = f.Name;
                    TimerforCountdown.Start();
                    (this.Tag as MainWindow).AllowDrop = false;
                }
                else
                {
                    TextBlock_DragNDrop.Visibility = Visibility.Visible;
                    Button_SelectFile.Visibility = Visibility.Visible;
                    ErrorCol.ErrorCommanded();
                }
            }
        }

        /// <summary>
        /// Opens the zip help frame. With the error popup showing, it expands only the error
        /// section and closes the popup; otherwise it expands the download and service settings
        /// sections.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (popup.IsOpen)
            {
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_DownloadZip.IsExpanded = false;
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_Servicesettingspage.IsExpanded = false;
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_Error.IsExpanded = true;
                popup.IsOpen = false;
            }
            else
            {
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_DownloadZip.IsExpanded = true;
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_Servicesettingspage.IsExpanded = true;
                (this.Tag as MainWindow).UploadZipFileHelpFrame.Expander_Error.IsExpanded = false;

            }
            (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.UploadZipFileHelp;
        }

        private void Button_ClosePopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = false;
        }


    }
}
