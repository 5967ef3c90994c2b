/*
 * Holds the report, the continue flag and the four commands the feedback window binds to;
 * FeedbackController assigns all of them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common;

namespace Velrevio.Ribbon.FeedBack
{
    public class FeedbackWindowViewModel
    {
        public FeedbackReport Report { get; set; }
        /// <summary>
        /// Reads Report, so Report must be set before this is read; true only for non-empty
        /// ExceptionText.
        /// </summary>
        public bool HasException { get { return !String.IsNullOrEmpty(Report.ExceptionText); } }
        public bool TryToContinue { get; set; }

        public ICommand SaveCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand EmailCommand { get; set; }
        public ICommand CloseCommand { get; set; }
    }
}
