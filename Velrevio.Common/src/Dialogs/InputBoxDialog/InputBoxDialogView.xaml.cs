/*
 * Code-behind for the text input dialog that focuses the input box and selects its text when the
 * control becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Velrevio.Dialogs.InputBoxDialog
{
    public partial class InputBoxDialogView : UserControl
    {
        public InputBoxDialogView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(Visibility == System.Windows.Visibility.Visible)
            {
                // Queued at Render priority so focus and selection run after the visibility change
                // is processed; selecting all lets typing replace the default value.
                Dispatcher.BeginInvoke((Action)(()=>
                {
                    Keyboard.Focus(txtInput);
                    txtInput.SelectAll();
                }), DispatcherPriority.Render);
            }
        }
    }
}
