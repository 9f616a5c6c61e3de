/*
 * Shows the outcome of a reference check and lets the user email it. process_result sets an OK
 * icon for each group of sub-results that passed and shows either the good or the bad overall
 * panel. The mail icon toggles a popup; its send button closes the popup and calls Sendmail with
 * the serial number and case typed in it. Sendmail and the help handlers read the MainWindow
 * stored in Tag, so Tag must hold a MainWindow before any of them runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ZendeRia
{
   public partial class DisplayResult : System.Windows.Controls.Page
   {
      #region Public methods
      public DisplayResult()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Each click flips the popup, so a second click on the icon closes it again.
      /// </summary>
      private void Image_MailTo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         if (this.popup.IsOpen == true)
         {
            this.popup.IsOpen = false;
         }
         else
         {
            this.popup.IsOpen = true;
         }
      }
      /// <summary>
      /// save a copy of the check and send it via email
      /// </summary>
      private void Sendmail(string serialnumber, string DTACCase)
      {
         // If Tag is not a MainWindow, the as cast yields null and reading RefCheck throws a
         // NullReferenceException.
         ReferenceCheck reference = (this.Tag as MainWindow).RefCheck;

         // write object to bin.file
         string BinFileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HLRefCheckResult.bin");
         // FileMode.Create replaces any earlier file at this path, so each send overwrites the
         // previous saved result.
         using (Stream stream = System.IO.File.Open(BinFileName, FileMode.Create))
         {
            BinaryFormatter bin = new BinaryFormatter();
            bin.Serialize(stream, (this.Tag as MainWindow).RefCheck);
            stream.Close();
         }

         // The subject and body are built from the popup text; empty text boxes simply leave
         // blanks in both. Each sub-result is written with its enum name from ToString.
         SendFileViaMail.SendMail(BinFileName,
            "Reference Result from Sensor " + serialnumber + " and DTAC Case " + DTACCase,
            "This is the reference result from RalsaRo Sensor with serialnumber " + serialnumber +
            "\n\nThe overall result is " + reference.RefResult.OverallResult.ToString() +
            "\n\n  Result of absolute black spectra is " + reference.RefResult.AbsoluteBlack.ToString() +
            "\n  Result of derivative black spectra is " + reference.RefResult.DerivativeBlack.ToString() +
            "\n  Result of absolute white spectra is " + reference.RefResult.AbsoluteWhite.ToString() +
            "\n  Result of derivative white spectra is " + reference.RefResult.DerivativeWhite.ToString() +
            "\n  Result of intensity external white is " + reference.RefResult.IntensityExternalWhite.ToString() +
            "\n  Result of intensity internal black is " + reference.RefResult.IntensityInternalBlack.ToString() +
            "\n  Result of integration time is " + reference.RefResult.IntegrationTime.ToString(),
            "HLabRefCheckResult@vendor.example");  
      }/// <summary>
      /// set icons on result page
      /// </summary>
      public void process_result(ReferenceCheck.ReferenceResult result)
      {
         // An icon is only ever set to OK here; when its condition fails, the icon is left
         // unchanged. For example, with both intensities passed and IntegrationTime NA, the first
         // icon is still set to OK.
         if ((result.IntensityExternalWhite == ReferenceCheck.Result.passed) &&
             (result.IntensityInternalBlack == ReferenceCheck.Result.passed))
         {
            if ((result.IntegrationTime == ReferenceCheck.Result.passed) || (result.IntegrationTime == ReferenceCheck.Result.NA))
            {
               Image_ZipResult.Source = new BitmapImage(new Uri(@"pack://application:,,,/ZendeRia;component/Resources/OK_40x40px.png"));
            }
         }
         // The black icon needs both the absolute and the derivative black results to have passed.
         if ((result.AbsoluteBlack == ReferenceCheck.Result.passed) && (result.DerivativeBlack == ReferenceCheck.Result.passed))
         {
            Image_BlackResult.Source = new BitmapImage(new Uri(@"pack://application:,,,/ZendeRia;component/Resources/OK_40x40px.png"));
         }
         if ((result.AbsoluteWhite == ReferenceCheck.Result.passed) && (result.DerivativeWhite == ReferenceCheck.Result.passed))
         {
            Image_WhiteResult.Source = new BitmapImage(new Uri(@"pack://application:,,,/ZendeRia;component/Resources/OK_40x40px.png"));
         }
         // Exactly one of the two overall panels is left visible, chosen by OverallResult alone,
         // whatever the sub-results are.
         if (result.OverallResult == ReferenceCheck.Result.passed)
         {
            Image_OverallResult.Source = new BitmapImage(new Uri(@"pack://application:,,,/ZendeRia;component/Resources/OK_40x40px.png"));
            this.StackPanel_OverallResultBad.Visibility = Visibility.Hidden;
            this.StackPanel_OverallResultGood.Visibility = Visibility.Visible;
         }
         else
         {
            this.StackPanel_OverallResultBad.Visibility = Visibility.Visible;
            this.StackPanel_OverallResultGood.Visibility = Visibility.Hidden;
         }
      }

      #endregion

      #region Private methods 

      /// <summary>
      /// Opens the help page on the negative-result section and collapses the send-mail section.
      /// The expanders are set before sitenavigation, so the frame shows the right section when it
      /// appears.
      /// </summary>
      private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {                                                  
         (this.Tag as MainWindow).DisplayResultHelpFrame.Expander_ResultNegatve.IsExpanded = true;
         (this.Tag as MainWindow).DisplayResultHelpFrame.Expander_SendMail.IsExpanded = false;
         (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.DisplayResultHelp;
      }

      private void Button_ClosePopup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         this.popup.IsOpen = false;
      }

      private void Button_SendMail_Click(object sender, RoutedEventArgs e)
      {
         // The popup is closed first, then the text box values are passed as the serial number and
         // case.
         this.popup.IsOpen = false;
         Sendmail(this.Textbox_Serialnumber.Text,this.Textbox_DTACCase.Text);
      }

      /// <summary>
      /// Mirrors the negative-result handler but opens the send-mail help section instead.
      /// </summary>
      private void Image_Help_MailIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
          (this.Tag as MainWindow).DisplayResultHelpFrame.Expander_ResultNegatve.IsExpanded = false;
          (this.Tag as MainWindow).DisplayResultHelpFrame.Expander_SendMail.IsExpanded = true;
          (this.Tag as MainWindow).sitenavigation = MainWindow.ShowFrame.DisplayResultHelp;
      }
      #endregion
   }
}
