/*
 * Shows modal WPF message boxes owned by the application's main window. The three Safe methods
 * queue the box on the UI dispatcher and return at once, so any thread can call them, while
 * DisplayMessageYesNo shows its box synchronously and returns the answer.
 */
using System.Windows;

namespace Velrevio.Common.Utils
{
    public static class MessageBoxService
    {
        public static void DisplayMessageOKWarningSafe(string caption, string body)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, body, caption,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }));
        }
        public static void DisplayMessageOKErrorSafe(string caption, string body)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, body, caption,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }));
        }
        public static void DisplayMessageOKInfoSafe(string caption, string body)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, body, caption,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }));
        }

        /// <summary>
        /// Runs on the calling thread and waits for the user; body is a format string filled from
        /// args, so "Delete {0}?" with "Report" shows "Delete Report?", and only Yes returns true.
        /// </summary>
        public static bool DisplayMessageYesNo(string caption, string body, params string[] args)
        {
            {
                return MessageBox.Show(Application.Current.MainWindow, string.Format(body, args), caption,
                   MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            }
        }
    }
}
