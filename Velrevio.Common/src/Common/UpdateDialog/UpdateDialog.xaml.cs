/*
 * Code-behind for the update prompt window. The window opens with its checkbox set from
 * UserSettings.DisablePromptUpdate. Either answer button can switch the setting on, and the button
 * that returns true also sets LockOnUpdateHelper.IsLocked before closing. A third button opens the
 * change log.
 */
using Velrevio.Common.Utils;
using System.Diagnostics;
using System.Windows;

namespace Velrevio.Common.UpdateDialog
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            this.InitializeComponent();
            disablePrompt.IsChecked = UserSettings.DisablePromptUpdate; 
        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both checks are needed. Leaving the box unchecked
            // never sets the setting back to false.
            if (disablePrompt.IsChecked.HasValue && disablePrompt.IsChecked.Value)
                UserSettings.DisablePromptUpdate = true;
            // The lock is set before DialogResult, so it is already in place when ShowDialog
            // returns true.
            LockOnUpdateHelper.IsLocked = true;
            this.DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        { 
            if (disablePrompt.IsChecked.HasValue && disablePrompt.IsChecked.Value)
                UserSettings.DisablePromptUpdate = true;
            // Setting DialogResult closes a WPF window that was shown with ShowDialog.
            this.DialogResult = false;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the address to the system's default handler.
            Process.Start("https://www.vendor.example/Data/ChangeLog.txt");
        }
    }
}
