/*
 * Modal window whose cancel and accept handlers set DialogResult to false or true; on a window
 * opened with ShowDialog, this closes it and returns that value to the caller.
 */
namespace Velrevio.ImportExport.Dialogs
{
    using System.Windows;
    using Microsoft.Practices.Prism.Commands;

    public partial class OutlookImportWindow : Window
    {
        public OutlookImportWindow()
        {
            this.InitializeComponent();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void AcceptClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
