/*
 * Holds one user line of a weekly time report: the user, their initials, a photo with a
 * default-photo flag, cells per day, the total of those cells, the estimation and an even-row
 * flag.
 */
using System;
using System.Collections.ObjectModel;
using Velrevio.Model;
using System.Windows.Media.Imaging;

namespace Velrevio.Reports.TimeReport.Models
{
    public class UserReport
    {
        public User User { get; set; }
        public BitmapImage UserPhoto { get; set; }
        public bool IsDefaultUserPhoto { get; set; }
        public bool IsEvenRow { get; set; }
        public ObservableCollection<ReportDay> Day { get; set; }
        public TimeSpan DaysTotal { get; set; }
        public double Estimation { get; set; }
        public string UserInitials { get; set; }
    }

   
}
