/*
 * WPF user control whose code-behind loads its XAML and logs key presses to the console.
 */
using Velrevio.Common;
using Velrevio.BoardModule;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace Velrevio.Reports
{
    /// <summary>
    /// Interaction logic for StatisticsView.xaml
    /// </summary>
    public partial class StatisticsView : UserControl
    {
       
        public StatisticsView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Only logs; leaving e.Handled unset lets the key continue to child controls.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine("key");
        }

    }
}
