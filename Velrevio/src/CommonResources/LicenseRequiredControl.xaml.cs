/*
 * Code-behind for a license notice that picks which of its two panels shows from the current
 * license state, and whose buttons open the vendor download page or rerun the trial and license
 * handling. Both panels are elements named in the markup, so renaming them there breaks this file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Velrevio.CommonResources
{
    /// <summary>
    /// Interaction logic for LicenseRequiredControl.xaml
    /// </summary>
    public partial class LicenseRequiredControl : UserControl
    {
        public LicenseRequiredControl()
        {
            InitializeComponent();

            // The check runs once, at construction, so a license that changes later does not
            // update the panels until a new control is built.
            if (VelrevioController.LicenseService.HasValidLicense)
                required.Visibility = Visibility.Collapsed;
            else
                expired.Visibility = Visibility.Visible;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hands the address to the shell, which opens it in the default browser.
            Process.Start("https://www.boardvendor.example/Download?utm_source=product&utm_medium=button&utm_campaign=product_licreq");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            VelrevioController.TryHandleTrialAndLicensing();
            // Both panels are hidden after the licensing step, whatever its outcome.
            required.Visibility = Visibility.Collapsed;
            expired.Visibility = Visibility.Collapsed;
        }
    }
}
